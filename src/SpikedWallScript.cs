/*
 * Runs a wall of numLinks links, spaced 32 units apart, that retract one at a time into the first
 * link and then extend again. Start spawns every link at its extended slot and registers the wall
 * with MainScript. activate or deathLower then move the status along a cycle that Update advances
 * each frame: DOWN to RAISING, RAISING to RISEN once only link 0 is left, RISEN to LOWERING after
 * timeBeforeLowering seconds, and LOWERING back to DOWN. movingLink is the index of the link in
 * motion in both moving phases; it counts down while raising and up while lowering.
 */
using UnityEngine;

public class SpikedWallScript : MonoBehaviour {

	public int numLinks = 4;
	
	public SpikedWallLinkScript link;
	
	public SpikedWallLinkScript[] links;

	private MainScript mainScript;
	
	/// <summary>
	/// Index of the link in motion; raising walks it down toward 0, and lowering walks it up to
	/// numLinks, where Update switches to DOWN.
	/// </summary>
	public int movingLink;

	public static readonly byte RAISING = 1;
	
	public static readonly byte RISEN = 2;

	public static readonly byte LOWERING = 3;
	
	/// <summary>
	/// Left at the byte default 0, so status starts as DOWN with every link extended.
	/// </summary>
	public static readonly byte DOWN;
	
	public byte status = DOWN;
	
	public float raiseSpeed = 40f;
	
	public float lowerSpeed = 40f;

	public float raisedTime = -1f;

	public float timeBeforeLowering = 3f;
	
	public bool isHorizontal;

	public bool isReverse;

	/// <summary>
	/// Speed used while lowering; deathLower can set it to deathLowerSpeed, and Update puts it back
	/// to lowerSpeed whenever the wall is DOWN.
	/// </summary>
	public float tempLowerSpeed;

	public float deathLowerSpeed = 200f;

	public int wallSetId;

	/// <summary>
	/// Forces the lowering phase from any other state. If this is called while DOWN, movingLink
	/// already equals numLinks, so the next Update returns straight to DOWN and the speed is reset.
	/// </summary>
	public void deathLower(bool shouldSpeedUp) {
		if (this.status != LOWERING) {
			this.status = LOWERING;
			if (shouldSpeedUp) {
				this.tempLowerSpeed = deathLowerSpeed;	
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		mainScript = GameObject.Find ("MainScript").GetComponent<MainScript> ();
		// The wall object itself is hidden and has no collider; only the spawned links show and
		// collide.
		GetComponent<Collider>().enabled = false;
		GetComponent<Renderer>().enabled = false;
		tempLowerSpeed = lowerSpeed;
		// Raising begins with the last, farthest link.
		movingLink = numLinks - 1;
		
		mainScript.spikeWalls.Add(this);
		
		links = new SpikedWallLinkScript[numLinks];
		
		SpikedWallLinkScript first = Instantiate(link, new Vector3(transform.position.x, transform.position.y, transform.position.z), transform.rotation);
		links[0] = first;
		first.isHorizontal = isHorizontal;
		first.parentWall = this;
		
		// Link i is placed 32*i units from the wall: downward for vertical walls and rightward for
		// horizontal ones, or the opposite way when isReverse is set. With numLinks 4 and a
		// vertical wall at y0, the links sit at y0, y0-32, y0-64 and y0-96.
		for (int i = 1; i < numLinks; i++) {
			Vector3 newLoc = new Vector3(0, 0, 0);
			
			if (!isHorizontal) {
				if (!isReverse) {
					newLoc = new Vector3(transform.position.x, transform.position.y - 32 * i, transform.position.z);
				} else {
					newLoc = new Vector3(transform.position.x, transform.position.y + 32 * i, transform.position.z);
				}
			} else {
				if (!isReverse) {
					newLoc = new Vector3(transform.position.x + 32 * i, transform.position.y, transform.position.z);
				} else {
					newLoc = new Vector3(transform.position.x - 32 * i, transform.position.y, transform.position.z);
				}
			}
			
			first = Instantiate(link, newLoc, transform.rotation);
			links[i] = first;
			first.parentWall = this;
			first.isHorizontal = isHorizontal;
		}
	}
	
	public void activate() {
		if (this.status == DOWN) {
			this.status = RAISING;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		float time = Time.time;
		
		if (this.status == DOWN) {
			if (this.lowerSpeed != this.tempLowerSpeed) {
				this.tempLowerSpeed = this.lowerSpeed;
			}
			
			return;	
		}
		
		if (this.status == RISEN) {
			if (time - this.raisedTime > this.timeBeforeLowering) {
				this.status = LOWERING;
			}

			return;
		}
		
		if (this.status == RAISING) {
			
			// Link 0 never moves, so reaching index 0 means the wall is fully retracted.
			if (movingLink == 0) {
				status = RISEN;
				raisedTime = time;
				return;
			}
			
			// After a full lowering, movingLink equals numLinks, one past the last index, so it is
			// pulled back before it indexes links.
			if (movingLink >= numLinks) {
				movingLink = numLinks - 1;
			}
			
			SpikedWallLinkScript currentLink = this.links[movingLink];
			float distToTravel = this.raiseSpeed * Time.deltaTime;
			
			bool reachedDest = false;
			
			Vector3 dir;
			
			if (!isHorizontal) {
				
				float targY;
				if (!isReverse) {
					// The target is the slot one step closer to link 0: with movingLink 3, the
					// link rises from y0-96 to y0-64.
					targY = this.links[0].transform.position.y - 32 * (movingLink - 1);
					dir = Vector3.up;
					if (currentLink.transform.position.y + distToTravel < targY) {
						currentLink.transform.Translate(dir * distToTravel);
					} else {
						reachedDest = true;
					}
				} else {
					targY = this.links[0].transform.position.y + 32 * (movingLink - 1);
					dir = Vector3.down;
					if (currentLink.transform.position.y - distToTravel > targY) {
						currentLink.transform.Translate(dir * distToTravel);
					} else {
						reachedDest = true;
					}
				}
				
				// Snapping drops the leftover fraction of the last step, so the link ends exactly
				// on the slot that lowering later starts it from.
				if (reachedDest) {
					currentLink.transform.position = new Vector3(currentLink.transform.position.x,
						targY,
						currentLink.transform.position.z);
				}
					
			} else {
				
				float targX;
				if (!isReverse) {
					targX = this.links[0].transform.position.x + 32 * (movingLink - 1);
					dir = Vector3.left;
					if (currentLink.transform.position.x - distToTravel > targX) {
						currentLink.transform.Translate(dir * distToTravel);
					} else {
						reachedDest = true;
					}
				} else {
					targX = this.links[0].transform.position.x - 32 * (movingLink - 1);
					dir = Vector3.right;
					if (currentLink.transform.position.x + distToTravel < targX) {
						currentLink.transform.Translate(dir * distToTravel);
					} else {
						reachedDest = true;
					}
				}
				
				if (reachedDest) {
					currentLink.transform.position = new Vector3(targX,
						currentLink.transform.position.y,
						currentLink.transform.position.z);
				}
				
			}
			
			
			
			// A retracted link is hidden and loses its collider, so it stays out of sight until
			// lowering reaches it again.
			if (reachedDest) {
				movingLink--;
				currentLink.GetComponent<Renderer>().enabled = false;
				currentLink.GetComponent<Collider>().enabled = false;
			}
			
		}
		
		if (this.status == LOWERING) {
			
			if (movingLink == numLinks) {
				status = DOWN;
				return;
			}
			
			// Link 0 never moves, so an index of 0, for example after deathLower right when the
			// wall has risen, is moved to link 1.
			if (movingLink <= 0) {
				movingLink = 1;
			}
			
			SpikedWallLinkScript currentLink = this.links[movingLink];
			float distToTravel = this.tempLowerSpeed * Time.deltaTime;
			
			// Each link is shown again when its turn to extend comes, starting from the slot where
			// it was hidden.
			if (!currentLink.GetComponent<Collider>().enabled || !currentLink.GetComponent<Renderer>().enabled) {
				currentLink.GetComponent<Renderer>().enabled = true;
				currentLink.GetComponent<Collider>().enabled = true;
			}
			
			bool reachedDest = false;
			
			Vector3 dir;
			
			if (!isHorizontal) {
				
				float targY;
				if (!isReverse) {
					// Lowering moves the link back to its own slot: link 1 goes from y0 to y0-32,
					// then link 2 from y0-32 to y0-64, and so on.
					targY = this.links[0].transform.position.y - 32 * (movingLink);
					dir = Vector3.down;
					if (currentLink.transform.position.y - distToTravel > targY) {
						currentLink.transform.Translate(dir * distToTravel);
					} else {
						reachedDest = true;
					}
				} else {
					targY = this.links[0].transform.position.y + 32 * (movingLink);
					dir = Vector3.up;
					if (currentLink.transform.position.y + distToTravel < targY) {
						currentLink.transform.Translate(dir * distToTravel);
					} else {
						reachedDest = true;
					}
				}
				
				if (reachedDest) {
					currentLink.transform.position = new Vector3(currentLink.transform.position.x,
						targY,
						currentLink.transform.position.z);
				}
				
			} else {
				
				float targX;
				if (!isReverse) {
					targX = this.links[0].transform.position.x + 32 * (movingLink);
					dir = Vector3.right;
					if (currentLink.transform.position.x + distToTravel < targX) {
						currentLink.transform.Translate(dir * distToTravel);
					} else {
						reachedDest = true;
					}
				} else {
					targX = this.links[0].transform.position.x - 32 * (movingLink);
					dir = Vector3.left;
					if (currentLink.transform.position.x - distToTravel > targX) {
						currentLink.transform.Translate(dir * distToTravel);
					} else {
						reachedDest = true;
					}
				}
				
				if (reachedDest) {
					currentLink.transform.position = new Vector3(targX,
						currentLink.transform.position.y,
						currentLink.transform.position.z);
				}
				
			}
			
			
			
			// When the last link reaches its slot, movingLink becomes numLinks and the next Update
			// sets DOWN.
			if (reachedDest) {
				movingLink++;
			}
			
		}
		
		
		
	}
}
