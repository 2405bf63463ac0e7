/*
 * Snaps the object's position to whole units once on start, then disables itself.
 */
using UnityEngine;

public class RounderScript : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Vector3 pos = transform.position;
        pos.x = Mathf.RoundToInt(pos.x);
        pos.y = Mathf.RoundToInt(pos.y);
        pos.z = Mathf.RoundToInt(pos.z);
        transform.position = pos;

        this.enabled = false;
    }
}
