/*
 * Moves a fish back and forth between two points moveNumBlocks tiles of 32 units apart while it
 * bobs up and down. A pivot object travels the line, accelerating, cruising and then slowing, and
 * it rotates every frame. A child set orbitHeight from the pivot circles it, and the fish takes
 * the pivot's x and the child's y. On arrival the pivot snaps to the target, speed resets to 0,
 * direction and sprite flip reverse, and the cycle restarts.
 */
using UnityEngine;

public class FishScript : MonoBehaviour {
	/// <summary>
	/// Values for status: speeding up, cruising, slowing down.
	/// </summary>
	private const byte ACCEL = 0;
	private const byte DRIFT = 1;
	private const byte DECEL = 2;
	
	public float orbitPivotRotateSpeed = 85;
	public float orbitHeight = 3;
	public float accelSpeed = 15;
	public float decelSpeed = 100;
	public float maxSpeed = 25;
	public float minSpeed = 10;
	public float decelDist = 16;
	
	public byte status = ACCEL;
	
	
	//movement related
	private tk2dSprite sprite;
	
	/// <summary>
	/// Travel length in tiles; 7 gives 224 units between the end points.
	/// </summary>
	public float moveNumBlocks = 7;
	
	private GameObject orbitPivot;
	private GameObject orbit;
	
	private float accelDist;
	
	private Vector3 moveDir = Vector3.left;
	
	public float currentSpeed = 0;
	
	
	private Vector3 rightLoc;
	private Vector3 leftLoc;
	public Vector3 toLoc;
	public bool startsMovingLeft;
	
	void Start () {
		
		sprite = GetComponent<tk2dSprite>();
		
		// Pivot and orbit are separate from the fish, so setting the fish's position never moves
		// them.
		orbitPivot = new GameObject();
		orbitPivot.transform.position = transform.position;
		orbitPivot.name = "orbitPivot";
		
		orbit = new GameObject();
		orbit.transform.parent = orbitPivot.transform;
		orbit.name = "orbit";
		orbit.transform.localPosition = new Vector3(orbitHeight, 0, 2);

		if (startsMovingLeft)
		{
			rightLoc = orbitPivot.transform.position;
			leftLoc = new Vector3(rightLoc.x - 32*moveNumBlocks, rightLoc.y, rightLoc.z);
			toLoc = leftLoc;
		}
		else
		{
			leftLoc = orbitPivot.transform.position;
			rightLoc = new Vector3(leftLoc.x + 32*moveNumBlocks, leftLoc.y, leftLoc.z);
			moveDir = Vector3.right;
			toLoc = rightLoc;
		}

		// Unflipped, the sprite faces left.
		if (moveDir == Vector3.left)
		{
			sprite.FlipX = false;
		}
		else
		{
			sprite.FlipX = true;
		}
	}
	
	void Update () {
		
		if (status == ACCEL)
		{
			// With the defaults, maxSpeed 25 is reached after about 1.7 s. The pivot doesn't move
			// on the frame the cap is hit.
			currentSpeed += (Time.deltaTime*accelSpeed);
			if (currentSpeed >= maxSpeed)
			{
				currentSpeed = maxSpeed;
				status = DRIFT;
			}
			else
			{
				orbitPivot.transform.Translate((moveDir*currentSpeed*Time.deltaTime), Space.World);
			}
		}
		else if (status == DRIFT)
		{
			bool isInverted = false;
			
			// Past the target already (the speed-up carried it there), so it slows down and
			// turns at once.
			if ((moveDir == Vector3.left && orbitPivot.transform.position.x < toLoc.x) ||
				(moveDir == Vector3.right && orbitPivot.transform.position.x > toLoc.x))
			{
				isInverted = true;
			}
			
			// Cruises until it is within decelDist of the target or already past it.
			if (Vector3.Distance(orbitPivot.transform.position, toLoc) > decelDist && !isInverted)
			{
				orbitPivot.transform.Translate((moveDir*currentSpeed*Time.deltaTime), Space.World);
			}
			else
			{
				status = DECEL;
			}
		}
		else if (status == DECEL)
		{
			currentSpeed -= (Time.deltaTime*decelSpeed);
			
			// Slowing stops at minSpeed, so the pivot keeps moving until it reaches the target.
			if (currentSpeed <= minSpeed)
			{
				currentSpeed = minSpeed;
			}
			
			orbitPivot.transform.Translate((moveDir*currentSpeed*Time.deltaTime), Space.World);
			
			if (moveDir == Vector3.left)
			{
				// Snapping to toLoc keeps overshoot from building up across trips.
				if (orbitPivot.transform.position.x <= toLoc.x)
				{
					orbitPivot.transform.position = toLoc;
					currentSpeed = 0;
					toLoc = rightLoc;
					status = ACCEL;
					moveDir = Vector3.right;

					sprite.FlipX = !sprite.FlipX;
				}
			}
			else if (orbitPivot.transform.position.x >= toLoc.x)
			{
				orbitPivot.transform.position = toLoc;
				currentSpeed = 0;
				toLoc = leftLoc;
				status = ACCEL;
				moveDir = Vector3.left;

				sprite.FlipX = !sprite.FlipX;
			}
		}
		
		
		rotate();
	}
	
	/// <summary>
	/// The child sits on the pivot's local x axis, so its y is orbitHeight times the sine of the
	/// pivot's angle. The fish therefore bobs orbitHeight units each way, with a period of about
	/// 4.2 s at 85 degrees per second.
	/// </summary>
	private void rotate()
	{
		orbitPivot.transform.Rotate(Vector3.forward, Time.deltaTime*orbitPivotRotateSpeed);
		transform.position = new Vector3(orbitPivot.transform.position.x, orbit.transform.position.y, 2);
	}
}
