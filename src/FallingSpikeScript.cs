/*
 * A hanging spike casts two downward rays, raycastOffset either side of centre, to spot the player
 * below. On sight it plays Warning and waits timeTilDrop, then accelerates down until a ray says
 * it has reached the surface. After a noticed drop lands, it spawns five effect objects and hides.
 * After respawnTime, reset moves it back and plays Respawn, during which Update does nothing else.
 * reset clears hasNoticed, isFalling, isGrounded and hasPlayedGroundedAnimation, which are set in
 * that order.
 */
using UnityEngine;




public class FallingSpikeScript : MonoBehaviour {

	private RaycastHit rayHit;
	private RaycastHit rayHit2;
	public float raycastOffset = 12;
	public bool drawDebugRaycasts = true;
	
	/// <summary>
	/// -1 until the player is first seen.
	/// </summary>
	public float noticedTime = -1;
	public float timeTilDrop = .25f;
	
	public float vertCurrent;
	public float speed = 200;
	public float accelRate = 75;
	/// <summary>
	/// Gap kept between the spike's origin and the surface; landing leaves it this far above the
	/// hit.
	/// </summary>
	public float vertDownDistanceCheck = 16;
	
	public bool hasNoticed = false;
	public bool isFalling = false;
	public bool isGrounded = false;
	public bool hasPlayedGroundedAnimation = false;
	
	public bool collidesWithOneWayPlatforms = false;
	
	private Vector3 startLoc;
	public float respawnTime;
	public float diedTime = -1;
	
	public bool respawning;
	
	private tk2dSpriteAnimator spriteAnimation;
	 
	void Start ()
	{
		spriteAnimation = GetComponent<tk2dSpriteAnimator>();
		startLoc = transform.position;
	}
	
	void Update ()
	{
		int finalMask = MarioScript.mask(MainScript.LAYER_GROUND);
		if (collidesWithOneWayPlatforms)
		{
			finalMask |= MarioScript.mask(MainScript.LAYER_ONEWAYPLATFORM);
		}
		// Once noticed, the rays stop seeing the player and measure to the ground instead.
		if (!hasNoticed)
		{
			finalMask |= MarioScript.mask(MainScript.LAYER_PLAYER);
		}
		
		// While Respawn plays nothing else runs; on the next frame Idle restarts and sensing
		// resumes.
		if (respawning)
		{
			if (spriteAnimation.IsPlaying("Respawn"))
			{
				return;
			}
			spriteAnimation.Play("Idle");
			respawning = false;
			return;
		}
		
		// A single | casts both rays every frame, so both hit records are filled even when the
		// left one hits.
		if (Physics.Raycast(new Vector3(transform.position.x-raycastOffset, transform.position.y, transform.position.z), Vector3.down, out rayHit, 2048f, finalMask) |
			Physics.Raycast(new Vector3(transform.position.x+raycastOffset, transform.position.y, transform.position.z), Vector3.down, out rayHit2, 2048f, finalMask))
		{
			if (drawDebugRaycasts == true)
			{
				Debug.DrawLine (transform.position, rayHit.point, Color.magenta);
			}
			
			// Falls only over ground or once falling. Landing uses rayHit, the left-hand ray, or
			// the right-hand one where the left missed.
			if (rayHit.collider == null) rayHit = rayHit2;
			if ((rayHit.collider != null && rayHit.collider.gameObject.layer == MainScript.LAYER_GROUND) ||
				(rayHit2.collider != null && rayHit2.collider.gameObject.layer == MainScript.LAYER_GROUND) ||
				isFalling ||
				collidesWithOneWayPlatforms && rayHit.collider.gameObject.layer == MainScript.LAYER_ONEWAYPLATFORM)
			{
				// This frame's drop; if it would pass the point vertDownDistanceCheck above the
				// hit, the spike snaps there instead. With the hit 20 away and a check of 16, it
				// moves 4 and lands.
				float dist = vertCurrent * Time.deltaTime;
				if (vertDownDistanceCheck+dist > rayHit.distance)
				{
					float yMove = rayHit.distance-vertDownDistanceCheck;
					transform.Translate (Vector3.down*yMove);
					isGrounded = true;
					// Landing turns the collider off so the spike no longer blocks or triggers
					// anything.
					GetComponent<Collider>().enabled = false;
					
					if (rayHit.collider.gameObject.layer == MainScript.LAYER_PLAYER)
					{
						MarioScript mario = (MarioScript)rayHit.collider.gameObject.GetComponent("MarioScript");
						mario.kill ();
					}
				}
				else
				{
					transform.Translate (Vector3.down*dist);
				}
			}
			
			if (rayHit.collider != null && rayHit.collider.gameObject.layer == MainScript.LAYER_PLAYER ||
				rayHit2.collider != null && rayHit2.collider.gameObject.layer == MainScript.LAYER_PLAYER)
			{
				if (hasNoticed == false)
				{
					hasNoticed = true;
					noticedTime = Time.time;
					if (spriteAnimation.IsPlaying("Warning") == false)
					{
						spriteAnimation.Play("Warning");
					}
				}
			}
			
			if (hasNoticed)
			{
				float current_time = Time.time;
				// With the default 0.25, the fall starts a quarter second after first sight.
				// fall() raises vertCurrent after this frame's move, so the new speed applies next
				// frame.
				if (current_time-noticedTime > timeTilDrop)
				{
					isFalling = true;
				}
				if (isFalling && isGrounded == false)
				{
					if (spriteAnimation.IsPlaying("Idle") == false)
					{
						spriteAnimation.Play("Idle");
					}
					
					fall();
				}
				else if (isGrounded)
				{
					if (hasPlayedGroundedAnimation == false && (spriteAnimation.IsPlaying("Ground") == false))
					{
						spriteAnimation.Play("Ground");
						hasPlayedGroundedAnimation = true;
						// Five effect objects, each destroyed after 5 seconds.
						for (int k = 0; k < 5; k++)
						{
							GameObject g = ((GameObject)Instantiate(Resources.Load("Prefabs/FallingSpikes/FallingSpikeEffectPrefab"), transform.position, transform.rotation));
							Destroy (g, 5);
						}
						
						diedTime = Time.time;
					}
					
					// Hidden once Ground ends; respawnTime counts from when Ground started, not
					// from when it ended.
					if (hasPlayedGroundedAnimation && (spriteAnimation.IsPlaying("Ground") == false))
					{
						this.GetComponent<Collider>().enabled = false;
						this.GetComponent<Renderer>().enabled = false;
						if (current_time-diedTime > respawnTime)
						{
							reset ();
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Puts back the start position, collider, renderer and every flag, then sets respawning so
	/// Update only waits for Respawn to end.
	/// </summary>
	void reset()
	{
		transform.position = startLoc;
		GetComponent<Collider>().enabled = true;
		GetComponent<Renderer>().enabled = true;
		noticedTime = -1;
		vertCurrent = 0;
		hasNoticed = false;
		isFalling = false;
		isGrounded = false;
		hasPlayedGroundedAnimation = false;
		diedTime = -1;
		respawning = true;
		if (spriteAnimation.IsPlaying("Respawn") == false)
		{
			spriteAnimation.Play("Respawn");
		}
	}
	
	/// <summary>
	/// Adds accelRate per second, capped at speed; the defaults reach 200 after about 2.7 seconds.
	/// </summary>
	public void fall()
	{
		vertCurrent += accelRate*Time.deltaTime;
		if (vertCurrent > speed)
		{
			vertCurrent= speed;
		}
	}
}
