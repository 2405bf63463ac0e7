using UnityEngine;

public class ScrollPointScript : MonoBehaviour {
	//This is to be a script attached to a gameObject that will define points the camera should snap to when
	//a player crosses a certain point.

	//the id of this gameObject in the scene script
	public int pointID;

	//Determines whether or not to have the point be visible by the player
	public bool hideme;

	//Defines the location of the point
	public Vector3 anchorLoc;
	
	//Allows me to move the camera's anchor within the level
	public float shiftY;

	//affects how quickly the camera should move to a position
	private Camera mainCamera;
	private CameraScript cameraScript;
	public float scrollDecelDist = 64;
	public float scroll_accel = 30;
	public float scroll_max_speed = 120;
	public float scroll_decel = 600;
	public float decelTime = 1;

	// Use this for initialization
	void Start () {
		// Points that are not checkpoints are lifted 16 units before the anchor is taken.
		if(GetComponent<CheckpointScript>() == null)
			transform.position += Vector3.up*16;

		// The anchor is captured once at start, so moving the object later does not move the
		// camera target.
		anchorLoc = new Vector3(transform.position.x,transform.position.y+shiftY,transform.position.z);
		mainCamera = CameraScript.m_instance.GetComponent<Camera>();
		cameraScript = mainCamera.GetComponent<CameraScript>();
		// The point registers itself with the camera, so CameraScript must already exist when this
		// starts.
		cameraScript.points.Add(this);
		// Hidden points turn off both drawing and collision.
		if(hideme)
		{
			this.GetComponent<Renderer>().enabled = false;
			this.GetComponent<Collider>().enabled = false;
		}
		print(anchorLoc);
	}
}
