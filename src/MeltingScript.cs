/*
 * Makes blocks that melt away after a touch and may come back later. melt() marks the block as
 * melting and enables it, together with every block that shares its non-negative set ID in
 * mainScript.melts and, for ice-boss blocks, every block of the same boss level. Update then plays
 * the melt animation and turns off the collider early. Once timeToMelt has passed and the
 * animation has ended, it hides the renderer and waits respawnTime, then calls reset() when the
 * player is far enough away. reset() either stops for good or calls respawn(), which restores the
 * block and plays the respawn animation. The component stays disabled whenever nothing is
 * happening.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MeltingScript : MonoBehaviour
{
    /// <summary>
    /// A non-negative ID groups blocks that melt and respawn together through mainScript.melts;
    /// with -1 the block acts alone.
    /// </summary>
    public int meltSetID = -1;
    public bool meltsFireOnly = false;

    public bool melting = false;
    /// <summary>
    /// Set to Time.time only when a block first starts melting, so repeated melt() calls do not
    /// restart the countdown; -1 while idle.
    /// </summary>
    public float meltTime = -1f;
    public float timeToMelt = 3f;

    tk2dSpriteAnimator spriteAnimation;
    public bool hasPlayedMeltedAnimation = false;

    public float diedTime = -1f;
    public float respawnTime = 5f;
    public bool dontRespawn = true;

    public bool respawning = false;
    public Vector3 startLoc;
    public bool hasDied = false;

    /// <summary>
    /// The block respawns only while the player is farther than this from it.
    /// </summary>
    public float respawnDistance = 64f;

    MainScript mainScript;

    public bool printStartLoc = false;

    public bool isIceBossLinked;
    public IceBossScript boss;
    public byte iceBossLevel = 1;

    public bool isDestroBlock;

    public string idleAnimation;
    public string meltAnimation;
    public string respawnAnimation;

    MarioScript hue;
    public bool hueDied = false;
    /// <summary>
    /// After the player dies, diedTime is shifted so the block respawns this long after the death
    /// is noticed instead of waiting the full respawnTime.
    /// </summary>
    float hueDeathRespawnTime = 1.5f;

    public float meltColliderTimeFactor = 4f;

    public bool printDist = false;


    private void Start()
    {
        mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();
        if(meltSetID >= 0)
        {
            mainScript.melts.Add(this);
        }

        spriteAnimation = gameObject.GetComponent<tk2dSpriteAnimator>();

        startLoc = transform.position;

        // Update runs only after melt() or respawn() turns the component back on.
        enabled = false;

        if(printStartLoc)
        {
            print("block at " + transform.position);
        }

        if(isIceBossLinked)
        {
            boss = GameObject.Find("IceBossPrefab 1").GetComponent<IceBossScript>();
            // The boss keeps one list per level, created by the first linked block of that level
            // to start.
            if (boss.blocksSets[iceBossLevel] == null)
            {
                boss.blocksSets[iceBossLevel] = new ArrayList();
            }
            boss.blocksSets[iceBossLevel].Add(this);
        }

        if(isDestroBlock)
        {
            // The integer overload of Range excludes its maximum, so this picks one of the four
            // variants 1 to 4.
            int blockID = UnityEngine.Random.Range(1, 5);
            idleAnimation = "DestructBlock" + blockID + "Idle";
            meltAnimation = "DestructBlock" + blockID;
            respawnAnimation = "DestructBlock" + blockID + "Reverse";
        }
        else
        {
            idleAnimation = "Idle";
            meltAnimation = "MeltingUp";
            respawnAnimation = "Respawn";
        }

        if(!spriteAnimation.IsPlaying(idleAnimation))
        {
            spriteAnimation.Play(idleAnimation);
        }

        // Used in Update to notice the player's death.
        hue = MainScript.m_instance.player;
    }

    private void Update()
    {
        // Nothing else runs until the respawn animation ends; after idle resumes, the next frame
        // finds melting false and disables the component.
        if(respawning)
        {
            if(spriteAnimation.IsPlaying(respawnAnimation))
            {
                return;
            }
            else
            {
                spriteAnimation.Play(idleAnimation);
                respawning = false;
                return;
            }
        }

        if (melting)
        {
            if(!spriteAnimation.IsPlaying(meltAnimation) && !hasPlayedMeltedAnimation)
            {
                spriteAnimation.Play(meltAnimation);
                hasPlayedMeltedAnimation = true;
            }

            float time = Time.time;
            // With the defaults 3 / 4, the collider goes off 0.75 s after the first touch while
            // the block is still visible.
            if(time - meltTime > timeToMelt/meltColliderTimeFactor)
            {
                GetComponent<Collider>().enabled = false;
            }

            if(time - meltTime > timeToMelt)
            {
                GetComponent<Collider>().enabled = false;

                //after the animation finishes playing...
                if(!spriteAnimation.IsPlaying(meltAnimation))
                {
                    // Stamps diedTime and hides the block only once, at the first frame after the
                    // melt animation ends.
                    if(!hasDied)
                    {
                        diedTime = Time.time;
                        hasDied = true;
                        GetComponent<Renderer>().enabled = false;
                    }

                    if(hue.IsDead() && !hueDied)
                    {
                        // Example: respawnTime 5 and 1.5 give Time.time - diedTime = 3.5, so the
                        // check below passes 1.5 s later; hueDied stops this from repeating until
                        // respawn() clears it.
                        diedTime = Time.time - respawnTime + hueDeathRespawnTime;
                        hueDied = true;
                    }

                    if(Time.time - diedTime > respawnTime)
                    {
                        float dist = Vector3.Distance(mainScript.player.transform.position, transform.position);
                        if (printDist)
                        {
                            print("distance " + dist);
                        }
                        // While the player stays close, the check repeats every frame until they
                        // move away.
                        if(dist > respawnDistance)
                        {
                            reset();
                        }
                    }    
                }
            }
        }
        else
        {
            enabled = false;
        }
    }

    public void melt()
    {
        // Members that were already melting keep their meltTime, so a second touch does not delay
        // them.
        if(meltSetID >= 0)
        {
            foreach (MeltingScript script in mainScript.melts)
            {
                if (script.meltSetID == meltSetID)
                {
                    if (!script.melting)
                    {
                        script.meltTime = Time.time;
                    }
                    script.melting = true;
                    script.enabled = true;
                }
            }
        }
        else
        {
            if (!melting)
            {
                meltTime = Time.time;
            }
            melting = true;
            enabled = true;
        }

        // Also melts the whole boss-level list, whatever its members' set IDs, and marks that boss
        // level as melted.
        if(isIceBossLinked)
        {
            foreach(MeltingScript script in boss.blocksSets[iceBossLevel])
            {
                if(!script.melting)
                {
                    script.meltTime = Time.time;
                }
                script.melting = true;
                script.enabled = true;
            }

            boss.levelHasMelted = true;
        }
    }

    private void reset()
    {
        // With dontRespawn set (the default), the block stays hidden and without a collider, and
        // only the updates stop.
        if(dontRespawn)
        {
            enabled = false;
            return;
        }

        // Every member of the set respawns at once, this block included.
        if(meltSetID >= 0)
        {
            foreach (MeltingScript script in mainScript.melts)
            {
                if (script.meltSetID == meltSetID)
                {
                    script.respawn();
                }
            }
        }
        else
        {
            respawn();
        }
    }

    public void respawn()
    {
        transform.position = startLoc;

        GetComponent<Collider>().enabled = true;
        GetComponent<Renderer>().enabled = true;
        diedTime = Time.time;

        // Update now waits for the respawn animation before checking anything else.
        respawning = true;
        meltTime = -1f;
        melting = false;
        hasPlayedMeltedAnimation = false;

        hasDied = false;

        hueDied = false;

        if (!spriteAnimation.IsPlaying(respawnAnimation))
        {
            spriteAnimation.Play(respawnAnimation);
        }

        // Enabled so Update can watch the respawn animation and then switch back to idle.
        enabled = true;
    }

    private void OnBecameVisible()
    {
        // The collider follows whether any camera currently renders this object.
        GetComponent<Collider>().enabled = true;
    }

    private void OnBecameInvisible()
    {
        GetComponent<Collider>().enabled = false;
    }
}
