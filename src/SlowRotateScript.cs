using UnityEngine;

public class SlowRotateScript : MonoBehaviour {
	public float speed;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Spins about the Z axis at speed degrees per second, independent of frame rate.
		transform.Rotate(speed*Vector3.forward*Time.deltaTime);
	}
}
