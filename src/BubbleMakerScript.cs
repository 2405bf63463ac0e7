/*
 * Spawns copies of a bubble prefab at this object's position on a timer and copies its own tuning
 * values onto each copy. Each frame Update asks timeToBubble whether to spawn. The first bubble
 * comes once initWaitTime has passed since Start. After that, one comes each time more than
 * heartbeat seconds have passed since the last.
 */
using UnityEngine;

public class BubbleMakerScript : MonoBehaviour {
    public float heartbeat;
    public float initWaitTime;
    public bool hasStarted;
    public float bornTime;

    public float bubble_maxSpeed = 100;
    public float bubble_accelVal = 50;
    public float lastMade = -1;
    public BubbleScript bubble;
    public float bubble_liveAfterLockTime = 1f;
    public float bubble_dieAfterTime = 5;
    public bool diesAfterLock;
    public bool bubble_pops = true;

	// Use this for initialization
	void Start () {
        bornTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
        if (timeToBubble())
        {
            makeBubble();
        }
	}

    bool timeToBubble()
    {
        float now = Time.time;
        if (!hasStarted)
        {
            // With bornTime 2 and initWaitTime 3, this returns false until Time.time reaches 5.
            if (now - initWaitTime < bornTime) return false;
            lastMade = now;
            hasStarted = true;
            return true;
        }

        if (now - lastMade > heartbeat)
        {
            lastMade = now;
            return true;
        }

        return false;
    }

    void makeBubble()
    {
        // The settings are written right after Instantiate, before the new bubble's Start and
        // Update run.
        BubbleScript b = Instantiate(bubble, transform.position, transform.rotation);
        b.maxSpeed = bubble_maxSpeed;
        b.accelVal = bubble_accelVal;
        b.pops = bubble_pops;

        b.dieAfterTime = bubble_dieAfterTime;
        b.diesAfterLock = diesAfterLock;
        b.diesAfterLockTime = bubble_liveAfterLockTime;
    }
}
