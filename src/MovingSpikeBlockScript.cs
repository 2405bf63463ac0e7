/*
 * Moves a spike block back and forth along one axis between its start and an end point
 * tileDistance tiles away, at 32 units per tile. The axis comes from where the end lies, with x
 * checked before y, so a nonzero x offset wins. Each frame it steps, and when it passes its
 * current target it reflects the overshoot and turns around. The ice-boss static variant does not
 * move; touch() plays its Death animation, and Update destroys it when that animation ends. Each
 * block registers in mainScript.movingSpikes, and static ones also in the boss's staticBlockSets
 * list for their level.
 */
using UnityEngine;
using System.Collections;

public class MovingSpikeBlockScript : MonoBehaviour
{
    Vector3 startLocation;
    Vector3 endLocation;

    /// <summary>
    /// Offset in tiles; Start multiplies it by 32. Only the axis chosen for moveDir is ever
    /// checked, so when both parts are nonzero only x matters.
    /// </summary>
    public Vector2 tileDistance = new Vector2(0f, 0f);

    public float speed = 1f;

    /// <summary>
    /// False while heading to endLocation, true while heading back to startLocation.
    /// </summary>
    bool switchDirection;

    Vector3 moveDir = Vector3.left;

    public bool isIceBossStatic = false;
    bool touched = false;

    tk2dSpriteAnimator spriteAnimation;

    public IceBossScript boss;
    public byte iceBossLevel = 1;

    public bool printDebug;

    MainScript mainScript;

    /// <summary>
    /// Restores the start position and the first direction by the same rule as Start, heading
    /// toward the end again.
    /// </summary>
    public void reset()
    {
        transform.position = startLocation;

        if(endLocation.x < transform.position.x)
        {
            moveDir = Vector3.left;
        }
        else if(endLocation.x > transform.position.x)
        {
            moveDir = Vector3.right;
        }
        else if(endLocation.y > transform.position.y)
        {
            moveDir = Vector3.up;
            
        }
        else if (endLocation.y < transform.position.y)
        {
            moveDir = Vector3.down;
        }

        switchDirection = false;
    }

	void Start ()
    {
        startLocation = transform.position;
        endLocation = new Vector3(startLocation.x + tileDistance.x * 32f, startLocation.y + tileDistance.y * 32f, startLocation.z);

        if(endLocation.x < transform.position.x)
        {
            moveDir = Vector3.left;
        }
        else if(endLocation.x > transform.position.x)
        {
            moveDir = Vector3.right;
        }
        else if(endLocation.y > transform.position.y)
        {
            moveDir = Vector3.up;
        }
        else if (endLocation.y < transform.position.y)
        {
            moveDir = Vector3.down;
        }

        spriteAnimation = GetComponent<tk2dSpriteAnimator>();   //might be null

        if(isIceBossStatic)
        {
            boss = GameObject.Find("IceBossPrefab 1").GetComponent<IceBossScript>();
            if (boss.staticBlockSets[iceBossLevel] == null)
            {
                boss.staticBlockSets[iceBossLevel] = new ArrayList();
            }
            boss.staticBlockSets[iceBossLevel].Add(this);
        }

        mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();
        mainScript.movingSpikes.Add(this);

    }

    void Update()
    {
        // Static blocks skip movement, and once touched they are destroyed when the Death
        // animation stops.
        if (isIceBossStatic)
        {
            if(touched && !spriteAnimation.IsPlaying("Death"))
            {
                GetComponent<Renderer>().enabled = false;
                Destroy(gameObject);
            }
            return;
        }

        Vector3 checkSwitchPos = endLocation;
        if (switchDirection)
        {
            checkSwitchPos = startLocation;
        }

        // World space, so the object's rotation does not change the direction of travel.
        transform.Translate(moveDir * speed * Time.deltaTime, Space.World);

        if (moveDir == Vector3.left)
        {
            if (transform.position.x < checkSwitchPos.x)
            {
                // Reflects the overshoot past the target. Example: target x 100 and x 97 after the
                // step gives x 103, and the block now heads right.
                transform.position = new Vector3(checkSwitchPos.x + (checkSwitchPos.x - transform.position.x), transform.position.y, transform.position.z);
                moveDir = -moveDir;
                switchDirection = !switchDirection;
            }
        }
        else if (moveDir == Vector3.right)
        {
            if (transform.position.x > checkSwitchPos.x)
            {
                transform.position = new Vector3(checkSwitchPos.x - (transform.position.x - checkSwitchPos.x), transform.position.y, transform.position.z);
                moveDir = -moveDir;
                switchDirection = !switchDirection;
            }
        }
        else if (moveDir == Vector3.up)
        {
            if (transform.position.y > checkSwitchPos.y)
            {
                transform.position = new Vector3(transform.position.x, checkSwitchPos.y - (transform.position.y - checkSwitchPos.y), transform.position.z);
                moveDir = -moveDir;
                switchDirection = !switchDirection;
            }
        }
        else if (moveDir == Vector3.down)
        {
            if (transform.position.y < checkSwitchPos.y)
            {
                transform.position = new Vector3(transform.position.x, checkSwitchPos.y + (checkSwitchPos.y - transform.position.y), transform.position.z);
                moveDir = -moveDir;
                switchDirection = !switchDirection;
            }
        }


    }


    /// <summary>
    /// Turning off the collider at once prevents a second touch; this needs the animator that Start
    /// looked up.
    /// </summary>
    public void touch()
    {
        touched = true;
        spriteAnimation.Play("Death");
        GetComponent<Collider>().enabled = false;
    }
}
