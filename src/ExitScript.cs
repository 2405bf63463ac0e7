/*
 * Spins its object about the z axis at rotation_rate degrees per second.
 */
using UnityEngine;

public class ExitScript : MonoBehaviour {
	public float rotation_rate = 30;

	void Start () {
	
	}
	
	void Update () {
		transform.Rotate(Vector3.back * rotation_rate * Time.deltaTime);
	}
}
