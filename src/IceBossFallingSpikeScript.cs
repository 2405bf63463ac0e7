/*
 * Drives one falling icicle hazard in the ice boss fight. Start registers the spike in the boss's
 * spike list for its level and prepares a warning beam. After notice() is called, Update draws a
 * shrinking beam to the ground, drops the spike once timeTilDrop has passed, snaps it to rest,
 * plays the ground animation with effects, then hides it. After respawnTime, reset() returns it to
 * its start and replays Respawn.
 */
using UnityEngine;

using System.Collections;




public class IceBossFallingSpikeScript : MonoBehaviour {

    RaycastHit rayHit;

    bool drawDebugRaycasts = false;

    public float vertCurrent = 0f;
    public float noticedTime  = -1f;
    public float timeTilDrop = .25f;
    public bool hasNoticed = false;
    public bool isFalling = false;
    public bool isGrounded = false;
    public bool hasPlayedGroundedAnimation = false;

    float speed = 1100f;
    float accelRate = 1300f;
    public bool collidesWithOneWayPlatforms = false;

    public float vertDownDistanceCheck = 16f;
    /// <summary>
    /// -1 marks that the spike has not landed; it is set to the landing time once the Ground
    /// animation starts.
    /// </summary>
    public float diedTime = -1f;

    Vector3 startLoc;
    public float respawnTime;
    public bool respawning = false;

    public byte level;
    public byte iteration;
    tk2dSpriteAnimator spriteAnimation;

    public IceBossScript boss;

    //inner state variables

    LineRenderer lineRenderer;
    float lineRendererWidth = 32f;

	// Use this for initialization
	void Start () {
        spriteAnimation = GetComponent<tk2dSpriteAnimator>();
        lineRenderer = GetComponent<LineRenderer>();
        startLoc = transform.position;

        //instance stuff

        boss = GameObject.Find("IceBossPrefab 1").GetComponent<IceBossScript>();
        // Spikes that share the same level byte are collected in one list, and the first spike to
        // register creates it.
        if (boss.fallingSpikeSets[level] == null)
        {
            boss.fallingSpikeSets[level] = new ArrayList();
        }
        boss.fallingSpikeSets[level].Add(this);

        //need to do line renderer stuffs

        lineRenderer.enabled = true;
        lineRenderer.SetPosition(0, transform.position);
        lineRenderer.SetPosition(1, transform.position);
        // The beam starts with zero length and full width; Update stretches it to the ground after
        // notice.
        lineRenderer.SetWidth(lineRendererWidth, lineRendererWidth);

	}
	
	// Update is called once per frame
	void Update () {



        int layerMask = MarioScript.mask(MainScript.LAYER_GROUND);
        if (collidesWithOneWayPlatforms)
        {
            layerMask = layerMask | MarioScript.mask(MainScript.LAYER_ONEWAYPLATFORM);
        }
        // The player layer is added to the mask only before notice. The block below needs
        // hasNoticed, so before notice the spike neither moves nor draws.
        if (!hasNoticed)
        {
            layerMask = layerMask | MarioScript.mask(MainScript.LAYER_PLAYER);
        }

        // While the Respawn animation plays the spike is frozen; on the first frame after it ends,
        // the spike goes idle and moves again on the next frame.
        if (respawning)
        {
            if (spriteAnimation.IsPlaying("Respawn"))
            {
                return;
            }
            else
            {
                spriteAnimation.Play("Idle");
                respawning = false;
                return;
            }
        }

        if (Physics.Raycast(transform.position, Vector3.down, out rayHit, 2f * 1024f, layerMask) && hasNoticed)
        {
            if (drawDebugRaycasts)
            {
                Debug.DrawLine(transform.position, rayHit.point, Color.magenta);
            }
            // ground spike hit

            if (rayHit.collider.gameObject.layer == MainScript.LAYER_GROUND)
            {
                lineRenderer.enabled = true;
                lineRenderer.SetPosition(1, new Vector3(rayHit.point.x, rayHit.point.y, transform.position.z));
                // The width eases toward 0 at a rate of 3 per second. At 60 fps the step is 0.05,
                // so 32 becomes 30.4 on the first frame.
                lineRendererWidth = Mathf.Lerp(lineRendererWidth, 0f, Time.deltaTime * 3f);
                lineRenderer.SetWidth(lineRendererWidth, lineRendererWidth);
            }
            if (rayHit.collider.gameObject.layer == MainScript.LAYER_GROUND
            || (isFalling)
            || (collidesWithOneWayPlatforms && rayHit.collider.gameObject.layer == MainScript.LAYER_ONEWAYPLATFORM)
                )
            {
                float vertChange = vertCurrent * Time.deltaTime;

                // A move that would bring the spike within vertDownDistanceCheck of the hit point
                // is shortened to stop exactly that far above it. With a hit 20 away and a step of
                // 10, 16 + 10 > 20, so it moves only 4.
                if (vertDownDistanceCheck + vertChange > rayHit.distance)
                {
                    float finalVertChange = rayHit.distance - vertDownDistanceCheck;
                    transform.Translate(Vector3.down * finalVertChange);
                    isGrounded = true;
                    gameObject.GetComponent<Collider>().enabled = false;
                    lineRenderer.enabled = false;

                    if (rayHit.collider.gameObject.layer == MainScript.LAYER_PLAYER)
                    {
                        MarioScript mario = (MarioScript)rayHit.collider.gameObject.GetComponent("MarioScript");
                        mario.kill();
                    }

                }
                else
                {
                    transform.Translate(Vector3.down * vertChange);
                }

            }

            //wait for fall after time expires;
            float currentTime = Time.time;
            // timeTilDrop counts from notice(); with the default 0.25 s the spike hangs in its
            // warning state that long before speed starts building.
            if (currentTime - (noticedTime) > timeTilDrop)
            {
                isFalling = true;
            }

            // falling code

            if (isFalling && !isGrounded)
            {
                if(!spriteAnimation.IsPlaying("Idle"))
                    spriteAnimation.Play("Idle");
                // Speed is raised after the move above, so each frame moves at the speed set on
                // the previous frame.
                fall();
            }
            // grounded code
            else if (isGrounded)
            {
                if (!hasPlayedGroundedAnimation && !spriteAnimation.IsPlaying("Ground"))
                {
                    spriteAnimation.Play("Ground");
                    hasPlayedGroundedAnimation = true;
                    // The effect burst and the landing time happen once per landing, guarded by
                    // hasPlayedGroundedAnimation.
                    for (var q = 0; q < 5; q++)
                    {
                        Instantiate(Resources.Load("Prefabs/FallingSpikes/FallingSpikeEffectPrefab"), transform.position, transform.rotation);
                    }
                    diedTime = Time.time;
                }
                
                if (hasPlayedGroundedAnimation && !spriteAnimation.IsPlaying("Ground"))
                {
                    gameObject.GetComponent<Collider>().enabled = false;
                    gameObject.GetComponent<Renderer>().enabled = false;
                    // respawn
                    if (currentTime - (diedTime) > respawnTime)
                    {
						reset();
                    }
                }

            }

        } // down beam





	}

	/// <summary>
	/// Restores every per-drop field to its Start value and sets respawning, so Update waits for
	/// the Respawn animation before the spike can be noticed again.
	/// </summary>
	void reset(){
		transform.position = startLoc;
		gameObject.GetComponent<Collider>().enabled = true;
		gameObject.GetComponent<Renderer>().enabled = true;
		noticedTime = -1f;
		vertCurrent = 0f;
		hasNoticed = false;
		isFalling = false;
		isGrounded = false;
		hasPlayedGroundedAnimation = false;
		diedTime = -1f;
		respawning = true;
		if (!spriteAnimation.IsPlaying ("Respawn")) {
			spriteAnimation.Play ("Respawn");
		}
		lineRendererWidth = 32f;
	}

    /// <summary>
    /// Repeated calls are ignored, so noticedTime keeps the time of the first notice.
    /// </summary>
    public void notice()
    {
        if (hasNoticed)
        {
            return;
        }
        hasNoticed = true;

        noticedTime = Time.time;

        if (!spriteAnimation.IsPlaying("Warning"))
        {
            spriteAnimation.Play("Warning");
        }
    }

    /// <summary>
    /// Speed grows by 1300 per second and is capped at 1100, reached after about 0.85 s of falling.
    /// </summary>
    public void fall()
    {
        float change = accelRate * Time.deltaTime;

        vertCurrent += change;

        if (vertCurrent > speed)
        {
            vertCurrent = speed;
        }
    }
}
