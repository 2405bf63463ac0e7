using System.Collections;

using UnityEngine;

public class WaypointScript : MonoBehaviour {

	/// <summary>
	/// Index into wayPoints. It is -1 until any waypoint starts.
	/// </summary>
	public static int currentWaypoint = -1;
	public static bool spawnAtWaypoint = false;
	public int waypointId;

	public static ArrayList wayPoints = new ArrayList (20);
	public static Vector3 NO_RESPAWN = new Vector3(-1000,-1000,-1000);

	// Use this for initialization
	void Start () {
		// Registration order follows Start order, which sets the cycle order. A waypoint leaves
		// the static list when it is destroyed, as on a scene load.
		wayPoints.Add (this);
		currentWaypoint = 0;
	}

	void OnDestroy () {
		wayPoints.Remove (this);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Steps to the next or previous waypoint, wrapping at either end, and returns its position.
	/// Returns NO_RESPAWN when spawning is off or the index is out of range. For example, with 3
	/// waypoints and ascend at index 2, it wraps to 0.
	/// </summary>
	public static Vector3 getWaypointRespawnLoc(bool ascend){

		if (!spawnAtWaypoint)
			return NO_RESPAWN;
		if (wayPoints.Count <= 0)
			return NO_RESPAWN;
		if (currentWaypoint >= wayPoints.Count || currentWaypoint<0)
			return NO_RESPAWN;

		spawnAtWaypoint = true;

		if (ascend) {
			if (currentWaypoint >= wayPoints.Count - 1) {
				currentWaypoint = 0;
			} else {
				currentWaypoint = currentWaypoint + 1;
			}
		} else {
			if (currentWaypoint == 0) {
				currentWaypoint = wayPoints.Count-1;
			} else {
				currentWaypoint = currentWaypoint - 1;
			}
		}

		WaypointScript next = (WaypointScript)wayPoints [currentWaypoint];
		return next.transform.position;
	}
}
