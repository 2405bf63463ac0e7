/*
 * Spins the object about z at 196° per second times a random per-object factor, after an optional
 * local start offset.
 */
using UnityEngine;

public class RotateScript : MonoBehaviour
{
    static readonly float randomRange = 0.45f;
    float speed = 196.0f;
    public float rotVar = 1.0f;

    public float startShiftY = 0;
    public float startShiftX = 0;

    // Use this for initialization
    void Start()
    {
        // `rand` lies in 0–45, so `rotVar` = 0.775 + rand / 100 falls between 0.775 and 1.225.
        float rand = Random.Range(0, 100 * randomRange);
        rotVar = 1.0f - randomRange / 2 + rand / 100;
        // Offsets move along the object's local axes.
        this.transform.Translate(this.startShiftY * Vector3.up);
        this.transform.Translate(this.startShiftX * Vector3.right);
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.Rotate(Vector3.forward * this.speed * Time.deltaTime * this.rotVar);
    }
}
