using UnityEngine;

public class SignScript : MonoBehaviour {
	public bool tombstone;
	public string text = "Something something something something...";

	// Use this for initialization
	void Start () {
		// Disabled at start; the fields are only read as data.
		this.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
