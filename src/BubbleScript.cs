/*
 * A rising bubble that speeds up toward maxSpeed and pops after its lifetime, after a timed lock,
 * or once touched. Each Update first switches the animation to "Touched" one second before either
 * timeout. If shouldPop holds, it then plays "Death", destroys itself after 0.3 seconds and
 * reparents the player to its anchor platform. Otherwise it moves and accelerates.
 */
using UnityEngine;

public class BubbleScript : MonoBehaviour {

    public float maxSpeed = 100;    
    public float minSpeed = 10;
    public float currentSpeed;
    public float accelVal = 50;
    private Vector3 direction = Vector3.up;
    public bool touched;
    private tk2dSpriteAnimator spriteAnimation;
    public float dieAfterTime;
    private float startTime;
    private MainScript mainScript;
    public static int MAX_ROUTES = 10;
    private float absorbSpeed = 20f;

    public bool pops = true;
    public bool diesAfterLock;
    public float lockedTime = -1f;
    public float diesAfterLockTime = 1;
    public bool locked;

    public bool hasEmittedDPs;
    public bool popping;

    public DeathParticleScript deathPart;

	// Use this for initialization
	void Start () {
        spriteAnimation = GetComponent<tk2dSpriteAnimator>();
        startTime = Time.time;
        mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();
	}

    public float getAbsorbSpeed()
    {
        return absorbSpeed;
    }

	// Update is called once per frame
	void Update () {
        // Once popping is set, all movement and checks stop during the 0.3 second delay before
        // destruction.
        if (popping) return;
        float moveSpeed = currentSpeed * Time.deltaTime;
        // The minus one gives a one second warning: with dieAfterTime 5, the animation changes
        // after 4 seconds and the pop comes after 5.
        if (Time.time > (startTime + dieAfterTime - 1))
        {
            if (spriteAnimation.IsPlaying("Playing"))
            {
                
                spriteAnimation.Play("Touched");
            }
        }

        if (diesAfterLock && locked && Time.time > (lockedTime + diesAfterLockTime - 1) && spriteAnimation.IsPlaying("Playing"))
        {
            spriteAnimation.Play("Touched");
        }

        if (shouldPop())
        {
            popping = true;
            Destroy(gameObject, .3f);
            // If the player was a child of this bubble, reparenting it here keeps it out of the
            // pending Destroy.
            mainScript.player.transform.parent = mainScript.player.anchorPlatform;

            if (!spriteAnimation.IsPlaying("Death"))
            {
                spriteAnimation.Play("Death");
            }
            
            return;

        }

        transform.Translate(moveSpeed* direction);
        Accel();
	}


    public void lockIn()
    {
        // Without diesAfterLock the lock timer never starts, so only the lifetime or a touch can
        // pop the bubble.
        if (diesAfterLock)
        {
            locked = true;
            lockedTime = Time.time;
        }
        
    }

    void Accel()
    {
        // With accelVal 50 at 60 fps, speed rises by about 0.83 per frame until it is clamped at
        // maxSpeed.
        currentSpeed += accelVal * Time.deltaTime;
        if (currentSpeed > maxSpeed)
        {
            currentSpeed = maxSpeed;
        }
    }

    public bool shouldPop()
    {
        if (Time.time > (startTime + dieAfterTime) ) return true;
        if (diesAfterLock && locked && Time.time > (lockedTime + diesAfterLockTime))
        {
            return true;
        }
        if (touched) return true;

        return false;
    }

    public void touch()
    {
        // When pops is false, touches are ignored and the bubble only pops by timeout.
        if (!pops) return;

        if (!touched)
        {
            touched = true;
            
        }
    }
}
