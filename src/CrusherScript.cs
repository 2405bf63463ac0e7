/*
 * Runs a crusher that drops onto the ground below it when the player comes within range
 * horizontally, shakes the camera on impact, then rises back to its start. Start finds the ground
 * with a downward raycast and registers with MainScript. Update moves through dropping, rising and
 * idle, and completion callbacks chain Hit into Rising into Idle. Update returns while Hit plays,
 * so the rise waits for that clip.
 */
using UnityEngine;

public class CrusherScript : MonoBehaviour {
    public float shiftRightX;

    private MarioScript player;
    private tk2dSpriteAnimator spriteAnimation;

    public float fallSpeed = 400.0f;
    public float riseSpeed = 150.0f;
    public float dropDist = 48.0f;

    private RaycastHit rayHit;
    private bool dropping;
    private bool rising;

    private Vector3 startPosition;
    private Vector3 endPosition;
    private Camera mainCamera;
    private CameraScript cameraScript;

    private MainScript mainScript;

    /// <summary>
    /// Restores the resting position and clears both motion flags; animation is left as it is.
    /// </summary>
    public void reset()
    {
        transform.position = startPosition;
        dropping = false;
        rising = false;
    }

	// Use this for initialization
	void Start () {
        transform.Translate(Vector3.right * shiftRightX);
		spriteAnimation = GetComponent<tk2dSpriteAnimator> ();
        startPosition = transform.position;
        mainCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
        cameraScript = mainCamera.GetComponent<CameraScript>();

        mainScript = (MainScript)GameObject.Find("MainScript").GetComponent("MainScript");
        mainScript.crushers.Add(this);

        // With no ground hit, endPosition keeps its default value.
        if (Physics.Raycast(transform.position, -Vector3.up, out rayHit, 10000.0f, MarioScript.mask(MainScript.LAYER_GROUND)))
        {
            endPosition = rayHit.point;
        }
	}
	
	// Update is called once per frame
	void Update () {
        // The player is looked up every frame until MainScript has one.
        if (player == null)
        {
            player = mainScript.player;
        }

        // The trigger point is 24 units right of the transform. With dropDist 48 a drop starts
        // while the player is under 48 units to either side of that point.
        float x = transform.position.x + 24.0f;

        if (spriteAnimation.IsPlaying("Hit"))
        {
            return;
        }
        if (player)
        {
            if (dropping)
            {
                transform.Translate(-Vector3.up * Time.deltaTime * fallSpeed);
                if (transform.position.y < endPosition.y)
                {
                    // Overshoot below the ground is mirrored above it: end y 0 and position -5
                    // becomes 5.
                    transform.position = new Vector3(transform.position.x, endPosition.y + Mathf.Abs(endPosition.y - transform.position.y), transform.position.z);
                    dropping = false;
                    rising = true;

                    cameraScript.Shake(6.0f, 1.0f);

                    if (!spriteAnimation.IsPlaying("Hit"))
                    {
                        spriteAnimation.Play("Hit");
                        // Assigning replaces any previous handler, so the end of Hit starts
                        // Rising, and ToRising then sets the end of Rising to start Idle.
                        spriteAnimation.AnimationCompleted = ToRising;
                    }
                }
            }
            else if (rising)
            {
                transform.Translate(Vector3.up * Time.deltaTime * riseSpeed);
                if (transform.position.y > startPosition.y)
                {
                    transform.position = startPosition;
                    dropping = false;
                    rising = false;
                }
            }
            else
            {
                // Dead or respawning players never trigger a drop.
                if (!player.IsDead() && !player.IsRespawning())
                {
                    if (Mathf.Abs(player.transform.position.x - x) < dropDist)
                    {
                        dropping = true;
                    }
                }

                if (!spriteAnimation.IsPlaying("Idle"))
                {
                    spriteAnimation.Play("Idle");
                }
            }
        }
	}

    void ToRising(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
    {
        if (!spriteAnimation.IsPlaying("Rising"))
        {
            spriteAnimation.Play("Rising");
            spriteAnimation.AnimationCompleted = ToIdle;
        }
    }
    void ToIdle(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
    {
        if (!spriteAnimation.IsPlaying("Idle"))
        {
            spriteAnimation.Play("Idle");
        }
    }
}
