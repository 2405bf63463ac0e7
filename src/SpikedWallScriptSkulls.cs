/*
 * Runs a spiked wall whose links start stacked and hidden behind the first link and then extend
 * one at a time. Start spawns the links, hides all but link 0, registers the wall with MainScript
 * and sets RISEN. activate moves RISEN to LOWERING, Update extends the links until the status is
 * DOWN, and deathLower switches to RAISING to pull them back in. Update has no branch for DOWN, so
 * the wall stays extended until deathLower is called, and no timer ends RISEN. movingLink is the
 * index of the link in motion; it counts up while extending and down while retracting.
 */
using UnityEngine;

public class SpikedWallScriptSkulls : MonoBehaviour {

	public int numLinks = 4;
	
	public SpikedWallLinkScriptSkulls link;
	
	public SpikedWallLinkScriptSkulls[] links;

	private MainScript mainScript;
	
	public int movingLink;

	public static readonly byte RAISING = 1;
	
	public static readonly byte RISEN = 2;

	public static readonly byte LOWERING = 3;
	
	public static readonly byte DOWN;
	
	/// <summary>
	/// Start sets RISEN again after building the links.
	/// </summary>
	public byte status = RISEN;
	
	public float raiseSpeed = 40f;
	
	public float lowerSpeed = 40f;

	public float raisedTime = -1f;

	public float timeBeforeLowering = 3f;
	
	public bool isHorizontal;

	public bool isReverse;

	/// <summary>
	/// Used as the speed for both directions; deathLower can set it to deathLowerSpeed, and it
	/// returns to lowerSpeed on the first Update after the wall is RISEN.
	/// </summary>
	public float tempLowerSpeed;

	public float deathLowerSpeed = 200f;

	public int wallSetId;

	/// <summary>
	/// Starts retraction from any state except RAISING. From DOWN, movingLink equals numLinks, and
	/// the raising branch clamps it to the last link.
	/// </summary>
	public void deathLower(bool shouldSpeedUp) {
		if (this.status != RAISING) {
			this.status = RAISING;
			if (shouldSpeedUp) {
				this.tempLowerSpeed = deathLowerSpeed;	
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		mainScript = GameObject.Find ("MainScript").GetComponent<MainScript> ();
		GetComponent<Collider>().enabled = false;
		GetComponent<Renderer>().enabled = false;
		tempLowerSpeed = lowerSpeed;
		// Extension begins with link 1, the first link that moves.
		movingLink = 1;
		
		mainScript.spikeWallsSkulls.Add(this);
		
		links = new SpikedWallLinkScriptSkulls[numLinks];
		
		SpikedWallLinkScriptSkulls first = Instantiate(link, new Vector3(transform.position.x, transform.position.y, transform.position.z), transform.rotation);
		links[0] = first;
		first.isHorizontal = isHorizontal;
		first.parentWall = this;
		
		// Link i is placed at slot i-1, the position it retracts into. With a vertical wall at y0,
		// links 0 and 1 both sit at y0, link 2 at y0-32 and link 3 at y0-64.
		for (int i = 1; i < numLinks; i++) {
			Vector3 newLoc = new Vector3(0, 0, 0);
			
			if (!isHorizontal) {
				if (!isReverse) {
					newLoc = new Vector3(transform.position.x, transform.position.y - 32 * (i - 1), transform.position.z);
				} else {
					newLoc = new Vector3(transform.position.x, transform.position.y + 32 * (i - 1), transform.position.z);
				}
			} else {
				if (!isReverse) {
					newLoc = new Vector3(transform.position.x + 32 * (i - 1), transform.position.y, transform.position.z);
				} else {
					newLoc = new Vector3(transform.position.x - 32 * (i - 1), transform.position.y, transform.position.z);
				}
			}
			
			first = Instantiate(link, newLoc, transform.rotation);
			links[i] = first;
			first.parentWall = this;
			first.isHorizontal = isHorizontal;
			// Retracted links are hidden and cannot collide until lowering reaches them.
			first.GetComponent<Renderer>().enabled = false;
			first.GetComponent<Collider>().enabled = false;
		}

		this.status = RISEN;
	}
	
	public void activate() {
		if (this.status == RISEN) {
			this.status = LOWERING;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		float time = Time.time;
		
		if (this.status == RISEN) {
			if (this.lowerSpeed != this.tempLowerSpeed) {
				this.tempLowerSpeed = this.lowerSpeed;
			}
			return;	
		}
		
		if (this.status == RAISING) {
			
			// Link 0 never moves, so index 0 means every other link is retracted.
			if (movingLink == 0) {
				status = RISEN;
				raisedTime = time;
				return;
			}
			
			if (movingLink >= numLinks) {
				movingLink = numLinks - 1;
			}
			
			SpikedWallLinkScriptSkulls currentLink = this.links[movingLink];
			// Retraction runs at tempLowerSpeed rather than raiseSpeed, so a deathLower speed-up
			// applies here.
			float distToTravel = this.tempLowerSpeed * Time.deltaTime;
			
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
				
				// Snapping drops the leftover fraction of the step, so the link ends exactly on
				// the slot that extension starts it from.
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
			
			// The retracted link is hidden and loses its collider; the next frame works on the
			// link before it.
			if (reachedDest) {
				movingLink--;
				currentLink.GetComponent<Renderer>().enabled = false;
				currentLink.GetComponent<Collider>().enabled = false;
			}
			
		}
		
		if (this.status == LOWERING) {
			
			// Every link has reached its slot. Update has no branch for DOWN, so the wall then
			// holds still.
			if (movingLink == this.numLinks) {
				status = DOWN;
				return;
			}
			
			SpikedWallLinkScriptSkulls currentLink = this.links[movingLink];
			float distToTravel = this.tempLowerSpeed * Time.deltaTime;
			
			// Shows the link as it starts extending from its hidden slot.
			if (!currentLink.GetComponent<Collider>().enabled || !currentLink.GetComponent<Renderer>().enabled) {
				currentLink.GetComponent<Renderer>().enabled = true;
				currentLink.GetComponent<Collider>().enabled = true;
			} 
			
			bool reachedDest = false;
			
			Vector3 dir;
			if (!isHorizontal) {
				
				float targY;
				if (!isReverse) {
					// Each link moves one slot out to its own position: link 1 from y0 to y0-32,
					// link 2 from y0-32 to y0-64, and link 3 from y0-64 to y0-96.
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
			// When the last link lands, movingLink equals numLinks and the next Update sets DOWN.
			if (reachedDest) {
				movingLink++;
			}
			
		}
		
		
	}
}
