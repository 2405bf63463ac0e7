/*
 * Invisible waypoint markers that, on their first frame, hand their position to each registered
 * patroller whose id matches patroller_id, at slot seq_id. They then mark every patroller ready
 * and disable themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatrolScript : MonoBehaviour {
	public int patroller_id = 0;//is created by main atat boot
	public int seq_id = 0;//is filled in by main at boot

	public static List<PatrollerScript> patrollers;
	void Awake()
	{
		GetComponent<Renderer>().enabled = false;

		// Each marker's Awake starts the shared list afresh, so patrollers must register later, in
		// their Start.
		if (patrollers != null)
			patrollers.Clear ();

		patrollers = new List<PatrollerScript>();
	}

	void Update () {
		foreach(PatrollerScript ps in patrollers){
			if (ps == null)
				continue;
			
			if(ps.id == patroller_id){
				ps.AddPatrol(seq_id,transform.position);
			}
		}

		foreach (PatrollerScript ps in patrollers) {
			if (ps == null)
				continue;
			
			ps.ready = true;
		}

		enabled = false;
	}

	internal static void AddPatroller(PatrollerScript patrollerScript)
	{
		Debug.Log (patrollerScript.name);
		if (!patrollers.Contains (patrollerScript)) {
			patrollers.Add (patrollerScript);
		}
	}
}
