/*
 * A frog enemy moves back and forth between two anchors jumpDistance apart, and after each landing
 * spits a spread of IceFrogProjectile. Start copies the inspector ball forces into projVectors and
 * places the anchors. Update handles death first and returns. Otherwise, after timeTilJump it
 * flips, plays the jump clip, then moves in an arc until it passes the target anchor. On landing
 * it plays the attack clip, and after timeTilSpit attack spawns one projectile per projVectors
 * row. kill starts the death sequence, and reset undoes it.
 */
using UnityEngine;
using System;

public class FrogScript : MonoBehaviour
{
	private tk2dSprite sprite;
    private tk2dSpriteAnimator spriteAnimation;
    public IceFrogProjectile projectile;
    
    /// <summary>
    /// anchor1 is the left end and anchor2 the right, 32·jumpDistanceTiles apart.
    /// </summary>
    private Vector3 anchor1;
    private Vector3 anchor2;
    
    public bool isJumping = false;
    public float vertCurrent = 0;
    public float vertAccel = 50;
    public float vertInit = 300;
    
    public bool hasAttacked = false;
    public float attackStart= -1;
    public float timeTilSpit= .25f;

	public bool death = false;
	public bool playDeathAnimation = false;
	public DeathParticleScript deathParticle;
	public int numDeathParticles = 6;
	private bool shouldEmitDPs = true;
	public float emittedDPTime = -1;
	public float emitDPTime = 3;

	public float landedTime = -1f;
	public float timeTilJump = 4f;
	public float baseSpeed = 200;
	public float projXOffset = 20;
	public float diedTime = -1f;

	public bool jumpsRightFirst = true;

	public bool printStartingLoc = false;
	public Vector3 startLoc;
	public float jumpDistanceTiles = 6;

	public bool attacks = true;
	/// <summary>
	/// These starting values are overwritten in Start by the ball force fields. There is one row
	/// per projectile, holding x and y.
	/// </summary>
	public float[,] projVectors = new float[,] {{.4f, 1}, {.7f, 1}, {1f, 1}};

	public float ball1XForce;
	public float ball1YForce;
	public float ball2XForce;
	public float ball2YForce;
	public float ball3XForce;
	public float ball3YForce;

    // Use this for initialization
    void Start ()
    {
		sprite = GetComponent<tk2dSprite>();
        spriteAnimation = GetComponent<tk2dSpriteAnimator>();

		projVectors [0, 0] = ball1XForce;
		projVectors [0, 1] = ball1YForce;
		projVectors [1, 0] = ball2XForce;
		projVectors [1, 1] = ball2YForce;
		projVectors [2, 0] = ball3XForce;
		projVectors [2, 1] = ball3YForce;


		startLoc = transform.position;

		// FlipX true means the next hop goes right. Each jump flips first, so an unflipped frog at
		// the left anchor hops right.
		if( jumpsRightFirst ) {
			anchor1 = startLoc;
			anchor2 = new Vector3(anchor1.x + jumpDistance(), anchor1.y, transform.position.z);
		} else {
			GetComponent<tk2dSprite>().FlipX = true;
			
			anchor2 = startLoc;
			anchor1 = new Vector3(anchor2.x - jumpDistance(), anchor2.y, transform.position.z);
		}

		if(printStartingLoc) {
			print("frog at " + startLoc);
		}
    }
    
    // Update is called once per frame
    void Update ()
    {
		if( death ) {
			// On the first frame of death the clip plays and particles are emitted. Once the clip
			// ends, the renderer and collider are hidden.
			if( !playDeathAnimation ) {
				spriteAnimation.Play("Death");

				playDeathAnimation = true;

				emitDeathParticles();
				diedTime = Time.time;
			} else if( !spriteAnimation.IsPlaying("Death") ) {
				float t = Time.time;
				if( shouldEmitDPs ) {

					this.gameObject.GetComponent<Renderer>().enabled = false;
					this.gameObject.GetComponent<Collider>().enabled = false;
					shouldEmitDPs = false;
					emittedDPTime = Time.time;
				} else if( t - emittedDPTime > emitDPTime ) {
					this.GetComponent<Collider>().enabled = false;
					this.GetComponent<Renderer>().enabled = false;
				}
			}

			return;
		}

		if (shouldJump () && !isJumping) {
			isJumping = true;
			flip ();
			// Every hop starts with the same upward speed.
			vertCurrent = vertInit;

			if( !spriteAnimation.IsPlaying("Jump") ) {
				
				if( this.GetComponent<Renderer>().isVisible ) {
					MainScript.PlaySound("FlopJump", false, false);
				}
				
				spriteAnimation.Play("Jump");
				spriteAnimation.AnimationCompleted = new Action<tk2dSpriteAnimator,tk2dSpriteAnimationClip>(StartJump);
			}
		}

		// Motion waits for the jump clip to end. With vertInit 300, vertAccel 50, baseSpeed 200
		// and dt 0.02, the first step is 4 across and 6 up.
		if (isJumping && !spriteAnimation.IsPlaying("Jump") ) {
            bool madeIt = false;
            float yDiff = vertCurrent * Time.deltaTime;
            vertCurrent -= vertAccel * Time.deltaTime;

            float xDiff = baseSpeed * Time.deltaTime;

			Vector3 newLoc = new Vector3(transform.position.x + (sprite.FlipX ? xDiff : -xDiff), transform.position.y+yDiff, transform.position.z);

			Vector3 wayPoint = anchor2;
			Vector3 direction = Vector3.right;
			if( !sprite.FlipX ) {
				wayPoint = anchor1;
				direction = Vector3.left;

				// The frog lands once the next step would pass the anchor's x or drop below its
				// height.
				if( (newLoc.x < wayPoint.x || newLoc.y < wayPoint.y) ) {
					madeIt = true;
				}
			} else {
				if ((newLoc.x > wayPoint.x || newLoc.y < wayPoint.y)) {
					madeIt = true;
				}
			}

			if(madeIt) {
				// It snaps onto the anchor so small overshoots never add up.
				transform.position = wayPoint;
				landedTime = Time.time;

				isJumping = false;
				spriteAnimation.Play("Attack");
				spriteAnimation.AnimationCompleted = new Action<tk2dSpriteAnimator,tk2dSpriteAnimationClip>(Idle);
				hasAttacked = true;
				attackStart = Time.time;
			} else {
				// Only direction moves x. newLoc is used only for the landing test.
				transform.Translate(direction*xDiff);
				transform.Translate(Vector3.up*yDiff);
			}
		}
        
        // attack clears hasAttacked, so it spits once per landing.
        if (!isJumping && hasAttacked && Time.time - attackStart > timeTilSpit)
        {
            attack();
        }
    }

	void Idle(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
	{
		spriteAnimation.Play("Idle");
	}

	void StartJump(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
	{
		spriteAnimation.Play ("Air");
	}

    void attack()
    {
		float dir = 1;
		if (!sprite.FlipX) {
			dir = -1;
		}

		if (attacks) {
			if( this.GetComponent<Renderer>().isVisible ) {
				MainScript.PlaySound("SpitterFire", false, false);
			}


			IceFrogProjectile proj = null;

			// Length/Rank is 6/2 = 3, which counts rows only because each row has 2 columns.
			for( int i = 0; i < projVectors.Length/projVectors.Rank; i++ ) {
				proj = Instantiate(projectile, new Vector3(transform.position.x + dir*projXOffset, transform.position.y, transform.position.z), transform.rotation);
				// The x force is mirrored by dir so the spread follows the facing.
				proj.explodeScaleX = projVectors[i, 0]*dir;
				proj.explodeScaleY = projVectors[i, 1];
			}
		}

        hasAttacked = false;
    }

    bool shouldJump()
    {
		// landedTime starts at -1, so the first jump comes once Time.time passes 3 when
		// timeTilJump is 4.
		if( Time.time - landedTime > timeTilJump && !isJumping ) {
			return true;
		}

        return false;
    }

    void flip()
    {
        sprite.FlipX = !sprite.FlipX;
    }

	/// <summary>
	/// The collider is off at once. Update runs the rest of the death on the next frame.
	/// </summary>
	public void kill() {
		this.GetComponent<Collider>().enabled = false;
		death = true;
	}

	private void emitDeathParticles()
	{
		for( int i = 0; i < numDeathParticles; i++ ) { 
			Instantiate(deathParticle,new Vector3(transform.position.x,transform.position.y,transform.position.z),transform.rotation);
		}
	}

	/// <summary>
	/// Setting landedTime to now delays the first jump after respawn by timeTilJump.
	/// </summary>
	void reset() {
		transform.position = startLoc;
		GetComponent<Collider>().enabled = true;
		GetComponent<Renderer>().enabled = true;


		vertCurrent = 0;
		diedTime = -1;
		landedTime = Time.time;
		isJumping = false;
		hasAttacked = false;

		death = false;
		playDeathAnimation = false;
		shouldEmitDPs = true;
		emittedDPTime = -1;

		// Restores the facing that Start gave after a respawn.
		if( !jumpsRightFirst ) {
			sprite.FlipX = true;
		} else {
			sprite.FlipX = false;
		}

		if( !spriteAnimation.IsPlaying("Respawn")	) {
			spriteAnimation.Play("Respawn");
		}
	}

	/// <summary>
	/// One tile is 32 units.
	/// </summary>
	float jumpDistance() {
		return 32f*jumpDistanceTiles;
	}
}
