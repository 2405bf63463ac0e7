/*
 * A platform moves through a waypoint array, closing the x gap first and then the y gap each
 * frame, speeding up while far from the target and slowing near it. addRoute builds the waypoints
 * as offsets chained from the start position. Update does nothing until initFlag is set. On
 * arrival, updateRoute picks the next index and may start a pause. A TERMINATE waypoint halts
 * movement for good.
 */
using UnityEngine;

public class MovingPlatformScript : MonoBehaviour
{
	public float currentSpeed;
	public float maxSpeed = 100;
	public float minSpeed = 10;
	public float accelVal = 50;
	public float decelVal = 50;
	public float decelDist = 50;
	public float pauseTime;
	public float pauseStarted;
	public bool paused;
	public bool initFlag;
	private bool isTerminated;
	public bool loops;
	public static int MAX_ROUTES = 10;
	/// <summary>
	/// UNASSIGNED marks empty waypoint slots, and TERMINATE makes Update stop permanently once it
	/// becomes the target.
	/// </summary>
	public static Vector3 UNASSIGNED = new Vector3(-999f, -999f, -999f);
	public static Vector3 TERMINATE = new Vector3(999f, 999f, 999f);
	public Vector3[] route = new Vector3[MAX_ROUTES];
	/// <summary>
	/// Index 0 holds the start position, so movement begins toward index 1.
	/// </summary>
	public int routeTo = 1;
	public bool routeForward = true;
	private Vector3 direction = Vector3.zero;

	void Start ()
	{
	}
	
	void Update ()
	{
		if (!initFlag || isTerminated)
			return;
		// The pause ends once the time since pauseStarted exceeds pauseTime.
		if (pauseTime > 0)
		{
			if (Time.time - pauseStarted > pauseTime)
				paused = false;
			if (paused)
				return;
		}
		Vector3 toPosition = route [routeTo];
		if (toPosition == TERMINATE)
		{
			isTerminated = true;
			return;
		}
		float step = currentSpeed * Time.deltaTime;
		bool shouldTranslate = true;
		// Only x and y are compared, so z differences never block arrival.
		float diffX = toPosition.x - transform.position.x;
		float diffY = toPosition.y - transform.position.y;
		if (!AlmostEquals (diffX, 0f, 0.001f)) {
			Accel (System.Math.Abs(diffX));
			if (diffX > 0) {
				direction = Vector3.right;
				if (step >= diffX) {
					// Snapping to the waypoint's x on overshoot stops drift. With speed 20 and
					// deltaTime 0.1, a step of 2 past a gap of 1.5 lands exactly on it. The
					// route goes on once y is there too.
					transform.position = new Vector3(toPosition.x, transform.position.y, transform.position.z);
					step = diffX;
					shouldTranslate = false;
					if (AlmostEquals (diffY, 0f, 0.001f)) updateRoute ();
				}
			} else {
				direction = Vector3.left;
				if (step >= -diffX) {
					transform.position = new Vector3(toPosition.x, transform.position.y, transform.position.z);
					step = diffX;
					shouldTranslate = false;
					if (AlmostEquals (diffY, 0f, 0.001f)) updateRoute ();
				}
			}
		} else if (!AlmostEquals (diffY, 0f, 0.001f)) {
			Accel (System.Math.Abs(diffY));
			if (diffY > 0) {
				direction = Vector3.up;
				if (step >= diffY) {
					// Snapping on y writes the whole waypoint, z included.
					transform.position = toPosition;
					step = diffY;
					shouldTranslate = false;
					updateRoute ();
				}
			} else {
				direction = Vector3.down;
				if (step >= -diffY) {
					transform.position = toPosition;
					step = diffY;
					shouldTranslate = false;
					updateRoute ();
				}
			}
		} else
			shouldTranslate = false;
		if (direction != Vector3.zero && shouldTranslate)
			transform.Translate (step * direction);
	}
	public void updateRoute()
	{
		int nextRoute;
		if (routeForward)
		{
			nextRoute = routeTo + 1;
			// With waypoints 0 to 3 and slot 4 UNASSIGNED, leaving 3 goes to 2 and reverses
			// direction when not looping. When looping it wraps to 1, skipping the start.
			if (nextRoute >= MAX_ROUTES || route[nextRoute] == UNASSIGNED)
			{
				if (!loops)
				{
					routeForward = false;
					nextRoute = routeTo - 1;
				}
				else
					nextRoute = 1;
			}
		}
		else
		{
			nextRoute = routeTo - 1;
			// Leaving index 0 backward flips the direction forward again.
			if (nextRoute < 0)
			{
				routeForward = true;
				nextRoute = routeTo + 1;
			}
		}
		routeTo = nextRoute;
		if (pauseTime > 0)
		{
			paused = true;  //PLATFORM PAUSE
			pauseStarted = Time.time;
		}
	}

	public void initRoute()
	{
		route[0] = transform.position;
		for (int i=1;i<MAX_ROUTES;i++)
			route[i] = UNASSIGNED;
	}

	public void addRoute(Vector3 direction, float distance)
	{
		// A zero start slot is treated as uninitialised, so initRoute records the current position
		// first.
		if (route[0] == Vector3.zero)
			initRoute();
		int position = -1;
		for (int i=1; i<MAX_ROUTES; i++)
		{
			if (route[i] == UNASSIGNED)
			{
				position = i;
				break;
			}
		}
		if (position == -1 || position >= MAX_ROUTES)
		{
			print ("invalid route " + position);
			return;
		}
		// Each waypoint offsets the previous one: a start of (5,0,0) with direction right and
		// distance 3 gives (8,0,0).
		route [position] = route [position-1] + direction * distance;
	}
	void Accel(float distance)
	{
		// With accelVal 50 and deltaTime 0.02, each frame adds 1 to the speed, up to maxSpeed.
		// Within decelDist the speed drops instead, down to minSpeed.
		if (distance > decelDist)
		{
			currentSpeed += accelVal * Time.deltaTime;
			if (currentSpeed > maxSpeed)
				currentSpeed = maxSpeed;
		}
		else
		{
			currentSpeed -= decelVal * Time.deltaTime;
			if (currentSpeed < minSpeed)
				currentSpeed = minSpeed;
		}
	}
	bool AlmostEquals(float float1, float float2, float precision)
	{
		return System.Math.Abs(float1 - float2) <= precision;
	}

}
