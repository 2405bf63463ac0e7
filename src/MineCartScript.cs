/*
 * Drives a mine cart that, when touched while at rest, rolls toward a ground wall found by a
 * raycast in Start and stops slamDist short of it. It then springs back at slamSpeed, speeds up
 * while far from home, slows near home and rests at startX. Its status goes RESTING → MOVING_AWAY
 * → RETURNING → RESTING, and touch() starts a run only after time_to_rest has passed. While
 * moving, the animation is chosen by speed. reset() puts the cart back at its start, and the cart
 * registers itself in mainScript.carts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MineCartScript : MonoBehaviour
{
    //status - going or back or resting
    const byte RESTING = 0;
    const byte MOVING_AWAY = 1;
    const byte RETURNING = 2;

    public byte status = RESTING;

    public float accel_rate1 = 60f;
    public float max_speed = 210f;

    /// <summary>
    /// The cart stops this far before slamX, the x of the wall hit point.
    /// </summary>
    float slamDist = 35f;
    float slamX;

    public float decelDist = 124f;
    public float decel_rate = 120f;

    public float currentSpeed = 0f;

    /// <summary>
    /// This speed floor keeps a returning cart moving until it reaches startX.
    /// </summary>
    float minSpeed = 12f;

    public bool startMovingRight = true;
    /// <summary>
    /// Direction of travel: toward the wall while moving away, reversed while returning.
    /// </summary>
    Vector3 checkDir = Vector3.right;

    /// <summary>
    /// Applied once in Start before startX and startPos are recorded, so reset() also returns to
    /// the shifted spot.
    /// </summary>
    public float startAdjustRight = 0f;

    public bool slowing = false;

    float startX;

    /// <summary>
    /// At -1, time - restedTime is at least 1, so the first touch always passes the 0.7 s rest
    /// check.
    /// </summary>
    float restedTime = -1f;
    public float time_to_rest = 0.7f;

    float medium_speed;

    RaycastHit rayHit;
    static readonly int checkMask = MarioScript.mask(MainScript.LAYER_GROUND);

    public float slamSpeed;

    tk2dSpriteAnimator spriteAnimation;

    MainScript mainScript;

    Vector3 startPos;

    public void reset()
    {
        transform.position = startPos;
        currentSpeed = 0f;
        restedTime = -1f;
        status = RESTING;
        slowing = false;
        checkDir = Vector3.right;
        if(!startMovingRight)
        {
            checkDir = Vector3.left;
        }
    }

    void Start ()
    {
        // With the default max_speed of 210 this is 105, the limit between the slow and medium
        // animations.
        medium_speed = max_speed / 2f;
        transform.Translate(Vector3.right * startAdjustRight);
        spriteAnimation = gameObject.GetComponent<tk2dSpriteAnimator>();
        spriteAnimation.enabled = false;
        startX = transform.position.x;

        if(!startMovingRight)
        {
            checkDir = Vector3.left;
        }

        // If the ray meets no ground within RAYCAST_MAX_DIST, slamX keeps its default of 0.
        if(Physics.Raycast(transform.position, checkDir, out rayHit, MarioScript.RAYCAST_MAX_DIST, checkMask))
		{
			slamX = rayHit.point.x;
		}

        mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();
        mainScript.carts.Add(this);
        startPos = transform.position;
    }
	
	void Update ()
    {
        float time = Time.time;

        //animation
        if (status == RESTING)
        {
            if(spriteAnimation.enabled)
            {
                spriteAnimation.enabled = false;
            }
        }
        else
        {
            // With the defaults, below 105 plays slow, from 105 up to but not including 210 plays
            // medium, and exactly 210 (the cap) plays fast.
            if(currentSpeed < medium_speed)
            {
                if (!spriteAnimation.IsPlaying("MinecartMoving-Slow"))
                {
                    spriteAnimation.Play("MinecartMoving-Slow");
                }
            }
            else if(currentSpeed < max_speed)
            {
                if (!spriteAnimation.IsPlaying("MinecartMoving-Medium"))
                {
                    spriteAnimation.Play("MinecartMoving-Medium");
                }
            }
            else
            {
                if (!spriteAnimation.IsPlaying("MinecartMoving-Fast"))
                {
                    spriteAnimation.Play("MinecartMoving-Fast");
                }
            }
        }


        if (status == MOVING_AWAY)  //moving momentum
        {
            // At 60 units/s², a cart starting from rest reaches the 210 cap after 3.5 s.
            currentSpeed += accel_rate1 * Time.deltaTime;
            if(currentSpeed > max_speed)
            {
                currentSpeed = max_speed;
            }

            float dx = currentSpeed * Time.deltaTime;

            // Looks one step ahead: if this frame's move would bring the cart within slamDist of
            // the wall, it snaps to exactly slamDist away instead. Example: slamX 500, x 460, dx 6
            // gives 460 + 35 + 6 = 501 > 500, so x becomes 465.
            if((startMovingRight && transform.position.x + slamDist + dx > slamX) || (!startMovingRight && transform.position.x - slamDist - dx < slamX))    //don't hit the wall
            {
                float x = slamX - slamDist;
                if(!startMovingRight)
                {
                    x = slamX + slamDist;
                }
                transform.position = new Vector3(x, transform.position.y, transform.position.z);
                status = RETURNING;
                // The return starts at once at slamSpeed, and the early return leaves the
                // RETURNING block below for the next frame.
                currentSpeed = slamSpeed;


                checkDir = Vector3.left;
                if(!startMovingRight)
                {
                    checkDir = Vector3.right;
                }
                return;
            }
            else //move normal
            {
                transform.Translate(checkDir * dx);
            }

        }
        if (status == RETURNING)
        {
            // Beyond decelDist (124) from home the cart speeds up; inside it, speed drops by
            // 120/s² down to minSpeed.
            if((startMovingRight && transform.position.x > startX + decelDist) || (!startMovingRight && transform.position.x < startX - decelDist))
            {
                currentSpeed += accel_rate1 * Time.deltaTime;
                if(currentSpeed > max_speed)
                {
                    currentSpeed = max_speed;
                }
            }
            else    //return slamming
            {
                currentSpeed -= decel_rate * Time.deltaTime;
                if (currentSpeed < minSpeed)
                {
                    currentSpeed = minSpeed;
                }
            }
            float dx = currentSpeed * Time.deltaTime;

            // If the next step would reach or pass startX, the cart snaps to startX, stops, and
            // starts the rest cooldown.
            if((startMovingRight && transform.position.x - dx > startX) || (!startMovingRight && transform.position.x + dx < startX))
            {
                transform.Translate(checkDir * dx);
            }
            else
            {
                transform.position = new Vector3(startX, transform.position.y, transform.position.z);
                status = RESTING;
                currentSpeed = 0f;
                restedTime = time;

                checkDir = Vector3.right;
                if (!startMovingRight)
                {
                    checkDir = Vector3.left;
                }
            }

        }

    }
    public void touch()
    {
        float time = Time.time;

        // Touches are ignored while moving and for time_to_rest seconds after each return.
        if (status == RESTING && time - restedTime > time_to_rest)
        {
            status = MOVING_AWAY;
            spriteAnimation.enabled = true;
        }
    }

}
