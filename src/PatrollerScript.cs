/*
 * Moves an object in a loop through up to ten waypoints, which PatrolScript markers supply by
 * index, and waits until a marker flags it ready. Start registers it with PatrolScript and may
 * write a speed override into MainScript.patrollerSetSpeeds. Update reads that value once to
 * replace rate.
 */
using UnityEngine;

public class PatrollerScript : MonoBehaviour {
	public int id;
	public int first_point;
	public float z_pos;
	public Vector3 next_point;
	public int seq_id;
	public int max_seq_id;
	public bool ready;
	
	private Vector3 start_pos;
	/// <summary>
	/// Waypoints indexed by sequence id; AddPatrol writes pid straight into this array, so ids must
	/// stay below 10.
	/// </summary>
	public Vector2[] patrols = new Vector2[10];
	public float rate = 128;

	public int counter;

	public bool shiftLeft;
	public bool hasInit;
	public float overrideSetSpeed = -1;
	MainScript mainScript;

	void Start () {
		mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();

		PatrolScript.AddPatroller (this);
		z_pos = transform.position.z;

		if(shiftLeft){
			transform.Translate(Vector3.left*16);
		}

		if (overrideSetSpeed != -1){
			mainScript.patrollerSetSpeeds[id] = overrideSetSpeed;
		}
	}

	void Update () {
		if (!ready)
			return;
		
		if (!hasInit)
		{
			if (mainScript.patrollerSetSpeeds[id] != -1)
			{
				rate = mainScript.patrollerSetSpeeds[id];
			}

			hasInit = true;
		}

		float distanceToDestination = Vector3.Distance(transform.position, next_point);
		// If this frame's travel passes the waypoint, the leftover is spent toward the next one.
		// At rate 128 and 0.1 s, the step is 12.8 units; with 5 left, the patroller snaps to the
		// point and then moves 7.8 more.
		if (distanceToDestination < (rate*Time.deltaTime))
		{
			float remainder = (rate*Time.deltaTime)-distanceToDestination;	

			seq_id++;
			if (seq_id > max_seq_id)
				seq_id = 0;
            
			transform.position = next_point;//explicitly go directly to next point cause you dont know the remainer still
			next_point = new Vector3(patrols[seq_id].x, patrols[seq_id].y, z_pos);//grap next point						
			step(remainder);//go towards next point
        }     
		else 
			step (rate*Time.deltaTime);

		counter++;
	}

	private void step(float theRate)
	{
		// Each axis moves by the full amount on its own, so a point off both axes is approached
		// diagonally.
		if (next_point.x > transform.position.x)
			transform.position += Vector3.right*theRate;
		if (next_point.x < transform.position.x)
			transform.position += Vector3.left*theRate;
		if (next_point.y > transform.position.y)
			transform.position += Vector3.up*theRate;
		if (next_point.y < transform.position.y)
			transform.position += Vector3.down*theRate;
	}

	internal void AddPatrol(int pid, Vector2 pos)
	{
		// Records the point, tracks the highest index for wrap-around, and starts the route at
		// first_point.
		patrols [pid] = pos;
		if (pid > max_seq_id)
			max_seq_id = pid;

		if(pid == first_point)
		{
			seq_id = pid;
			next_point = new Vector3(pos.x,pos.y,z_pos);
		}
	}
}
