/*
 * Raises one ice spike out of the floor and lowers it back, then hides it. After spawnNextTime it
 * clones nextSpike one step further along goingLeft, and passes on numSpikes - 1. Each spike
 * spawns at most one successor, so numSpikes 5 yields a wave of five spikes, each 0.1 s after the
 * last, until the count runs out or the next spot passes minOrMaxX. A spike destroys itself only
 * after it has sunk back and has finished its spawn check.
 */
using UnityEngine;


public class IceBossFloorSpike : MonoBehaviour {



    public float startY;
    public float startTime;
    public bool hasSpawnedNext = false;
    public IceBossFloorSpike nextSpike;
    /// <summary>
    /// At 200 per second a rise of 48 takes 0.24 s, and the sink takes the same.
    /// </summary>
    public float raiseSpeed = 200f;
    public float raiseHeight = 48f;
    public float spawnNextTime = .1f;
    public float numSpikes = 5f;
    public bool goingLeft = true;
    public bool goingUp = true;
    public float nextSpikeX = 32f;
    /// <summary>
    /// Acts as the lower x bound when goingLeft is true and the upper x bound otherwise.
    /// </summary>
    public float minOrMaxX = 448f;
    public bool moving = true;


	// Use this for initialization
	void Start () {
        startY = transform.position.y;
        startTime = Time.time;
        gameObject.GetComponent<Collider>().enabled = true;
        gameObject.GetComponent<Renderer>().enabled = true;
	}
	
	// Update is called once per frame
	void Update () {


        float currentTime = Time.time;
        float change = raiseSpeed * Time.deltaTime;


        if (moving)
        {
            if (goingUp)
            {
                if (change + transform.position.y < startY + raiseHeight)
                {
                    transform.Translate(Vector3.up * change);
                }
                else
                {
                    // The spike is snapped to the exact peak instead of overshooting, and then it
                    // reverses.
                    transform.position = new Vector3(transform.position.x, startY + raiseHeight, transform.position.z);
                    goingUp = false;
                }
            }
            else
            {
                if (transform.position.y - change > startY)
                {
                    transform.Translate(Vector3.down * change);
                }
                else
                {
                    transform.position = new Vector3(transform.position.x, startY, transform.position.z);
                    gameObject.GetComponent<Collider>().enabled = false;
                    gameObject.GetComponent<Renderer>().enabled = false;
                    moving = false;
                }
            }
        }

        if (currentTime - startTime > spawnNextTime && !hasSpawnedNext)
        {
            // A spike at x = 470 moving left with step 32 would place its successor at 438, which
            // is below 448, so the chain ends here without spawning.
            if (numSpikes <= 1f || goingLeft && transform.position.x - nextSpikeX < minOrMaxX || !goingLeft && transform.position.x + nextSpikeX > minOrMaxX)
            {
                hasSpawnedNext = true;
            }
            else
            {
                Vector3 newSpikePos;
                if (goingLeft)
                {
                    newSpikePos = new Vector3(transform.position.x - nextSpikeX, startY, transform.position.z);
                }
                else
                {
                    newSpikePos = new Vector3(transform.position.x + nextSpikeX, startY, transform.position.z);
                }
                IceBossFloorSpike newSpike = null;
                newSpike = Instantiate(nextSpike, newSpikePos, transform.rotation);
                // Each clone gets the remaining count and direction; its own Start sets startY and
                // startTime again from its spawn position and time.
                newSpike.numSpikes = numSpikes - 1f;
                newSpike.goingLeft = goingLeft;
                newSpike.goingUp = true;
                newSpike.startY = startY;
                newSpike.moving = true;
                hasSpawnedNext = true;
            }

        }

        if (!moving && hasSpawnedNext)
        {
            Destroy(gameObject);
        }

	} // update
}
