using UnityEngine;

/// <summary>
/// Boss bullet that flies in a straight line to toLoc and is removed on arrival or on touching
/// ground.
/// </summary>
public class PurpleBossBulletScript : MonoBehaviour {
	public Vector3 toLoc;
	private float speed = 300.0f;
	private float fudgeFactor = 0.2f;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = Vector3.MoveTowards (transform.position, toLoc, speed * Time.deltaTime);
		
		// Keeps the local z at 0 so the bullet stays in the same draw plane as its parent.
		transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y, 0);
		
		// if at toLoc, destroy
		if (Vector3.Distance (transform.position, toLoc) < fudgeFactor) {
			Destroy(gameObject);
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.gameObject.layer == MainScript.LAYER_GROUND) {
			Destroy(gameObject);
		}
	}
}
