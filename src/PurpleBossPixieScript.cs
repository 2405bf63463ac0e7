/*
 * Controls one boss-fight pixie as a byte-coded state machine. An unbubbled pixie bobs on a
 * pivot/orbit pair and keeps dashing part way toward the squid matched by its pixieID, telling
 * that squid to attack. A bubbled pixie drifts to its pivot and bobs there until a collider whose
 * name contains "Hue" touches it. It then chases and kills its squid and dives into the boss's
 * bubble, calling its hit. EATING and RAISING carry a pixie forward, then up and away until it is
 * destroyed.
 */
using UnityEngine;

public class PurpleBossPixieScript : MonoBehaviour {

    //encompasses both bubbled and unbubbled
    public byte pixieID;
    private float orbitHeight = 6;
    private float orbitPivotRotateSpeed = 60;

    private float bubbledOrbitHeight = 3;
    private float bubbleOrbitPivotRotateSpeed = 45;

    private float timeTilAttack = 1;
    private float lastAttackedTime = -1;
    private Vector3 clashPoint;
    private float attackSpeed = 200;
    private float suicideSpeed = 500;
    public float clashFactor = 0.2f;
    private tk2dSpriteAnimator spriteAnimation;
    private tk2dSprite sprite;

    private GameObject orbitPivot;
    private GameObject orbit;

    private Vector3 attackFrom;
    private Vector3 attackTo;
    private byte numAttacked;
    private float raiseSpeedVert;
    private float raiseSpeedVertMax = 100;
    private float raiseSpeedAccel = 50;
    private float raiseSpeedHorz = 50;
    private float killTime = 6;

    public static readonly byte BOBBING = 0,
        ATTACKING = 1,
        EATING = 2,
        RAISING = 3,
        CHASING = 4,
        SUICIDING = 5;
    public byte status;
    private PurpleBossScript boss;
    private ShadeSquidScript squid;
    public bool returning;

    private float attackOffset = 0.2f;

    public bool bubbled;
    private bool locked;

    private float xOffset = 4;
    private float explodeBubbleFudge = 10;
    private float moveToLockSpeed = 10;
    private float eatDist = 4;

    private ParticleSystem particles_fire;

	// Use this for initialization
	void Start ()
    {
        sprite = GetComponent<tk2dSprite>();
        spriteAnimation = GetComponent<tk2dSpriteAnimator>();

        orbitPivot = new GameObject();
        orbitPivot.transform.position = transform.position;
        orbitPivot.name = "orbitPivot";

        orbit = new GameObject();
        orbit.transform.parent = orbitPivot.transform;
        orbit.name = "orbit";

        initOrbit(orbitHeight, false);

        boss = (PurpleBossScript)GameObject.Find("PurpleBossPrefab 1").GetComponent("PurpleBossScript");
        boss.AddPixie(this);
        
        status = BOBBING;

        sprite.FlipX = true;
        spriteAnimation.Play("PixieFlash");

        // The attack delay becomes 1 ± up to 0.2 s (0.8 to 1.2), so pixies fall out of step. Pixie
        // 0 keeps exactly 1.
        timeTilAttack += UnityEngine.Random.Range(-1f, 1f) * attackOffset;
        if (pixieID == 0)
        {
            timeTilAttack = 1;
        }
        // Moves the bobbing centre 4 units right of where the pixie started.
        orbitPivot.transform.Translate(Vector3.right * xOffset);

        Destroy(gameObject.GetComponent("PixieScript"));
    }

    /// <summary>
    /// Places the orbit child at distance height, in a direction picked by pixieID % 4. Bobbing
    /// reads only the orbit's y, so a horizontal offset starts the wave at 0 and a vertical one
    /// starts it at the peak. Ids 0 and 1 therefore move in opposite phase, and 2 and 3 are a
    /// quarter cycle off. In bubbled mode, ids 2 and 3 reuse the horizontal offsets, which leaves
    /// only two phases.
    /// </summary>
    private void initOrbit(float height, bool bubbled)
    {
        int id = pixieID % 4;

        //NSEW depending on remainder.. lol
        if (id == 0)
        {
            orbit.transform.localPosition = new Vector3(height, 0, 0);
        }
        if (id == 1)
        {
            orbit.transform.localPosition = new Vector3(-height, 0, 0);
        }

        if (!bubbled)
        {
            if (id == 2)
            {
                orbit.transform.localPosition = new Vector3(0, height, 0);
            }
            if (id == 3)
            {
                orbit.transform.localPosition = new Vector3(0, -height, 0);
            }
        }
        else
        {
            if (id == 2)
            {
                orbit.transform.localPosition = new Vector3(height, 0, 0);
            }
            if (id == 3)
            {
                orbit.transform.localPosition = new Vector3(-height, 0, 0);
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
        float time = Time.time;

        // The squid is looked up each frame until found. A destroyed squid tests as null, so it is
        // fetched again.
        if (!squid)
        {
            squid = boss.GetSquid(pixieID);
        }

        if (status == BOBBING)
        {
            if (bubbled)
            {
                if (!spriteAnimation.IsPlaying("PixieBubble"))
                {
                    spriteAnimation.Play("PixieBubble");
                }
                // Drifts to the pivot at 10 units/s. Once within 0.01, it snaps, locks and
                // switches to the smaller 3-unit bubbled orbit.
                if (!locked)
                {
                    transform.position = Vector3.MoveTowards(transform.position, orbitPivot.transform.position, moveToLockSpeed * Time.deltaTime);
                    if (Vector3.Distance(transform.position, orbitPivot.transform.position) <= 0.01f)
                    {
                        transform.position = orbitPivot.transform.position;
                        locked = true;
                        initOrbit(bubbledOrbitHeight, true);
                    }
                }
                else
                {
                    orbitPivot.transform.Rotate(Vector3.forward, Time.deltaTime * bubbleOrbitPivotRotateSpeed);
                    transform.position = new Vector3(orbitPivot.transform.position.x, orbit.transform.position.y, transform.position.z);
                }
            }
            else
            {
                // lastAttackedTime starts at -1, so the first attack fires once Time.time passes
                // timeTilAttack - 1, almost at once for pixie 0. attackTo lies clashFactor (0.2)
                // of the way to the squid.
                if (time - lastAttackedTime > timeTilAttack)
                {
                    status = ATTACKING;
                    squid.attack(clashFactor, attackSpeed);
                    attackFrom = transform.position;
                    attackTo = Vector3.Lerp(transform.position, squid.transform.position, clashFactor);
                }
                orbitPivot.transform.Rotate(Vector3.forward, Time.deltaTime * orbitPivotRotateSpeed);
                transform.position = new Vector3(orbitPivot.transform.position.x, orbit.transform.position.y, transform.position.z);
            }
        }

        else if (status == ATTACKING)
        {
            if (!returning)
            {
                transform.position = Vector3.MoveTowards(transform.position, attackTo, attackSpeed * Time.deltaTime);
                // Arrival is tested on x alone, which treats attackTo as lying right of
                // attackFrom. The return leg tests x <= attackFrom.x in the same way.
                if (transform.position.x >= attackTo.x)
                {
                    returning = true;
                    transform.position = attackTo;
                    numAttacked++;
                }
            }
            else
            {
                transform.position = Vector3.MoveTowards(transform.position, attackFrom, attackSpeed * Time.deltaTime);
                if (transform.position.x <= attackFrom.x)
                {
                    returning = false;
                    transform.position = attackFrom;
                    status = BOBBING;
                    // The timer restarts on return, so the gap between attacks is counted from the
                    // end of each attack, not its launch.
                    lastAttackedTime = time;
                }
            }
        }
        else if (status == EATING)
        {
            transform.position = Vector3.MoveTowards(transform.position, attackTo, attackSpeed * Time.deltaTime);
            if (transform.position.x >= attackTo.x)
            {
                transform.position = attackTo;
                status = RAISING;
            }
        }
        else if (status == RAISING)
        {
            // Vertical speed grows by 50 units/s² up to 100, which it reaches after 2 s.
            // Horizontal speed stays at 50. The pixie is destroyed once 6 s have passed since
            // lastAttackedTime.
            raiseSpeedVert += raiseSpeedAccel * Time.deltaTime;
            if (raiseSpeedVert >= raiseSpeedVertMax)
            {
                raiseSpeedVert = raiseSpeedVertMax;
            }
            transform.Translate(Vector3.up * raiseSpeedVert * Time.deltaTime);
            transform.Translate(Vector3.right * raiseSpeedHorz * Time.deltaTime);
            if(time - lastAttackedTime > killTime)
            {
                Destroy(orbitPivot);
                Destroy(gameObject);
            }
        }
        else if (status == CHASING)
        {
            // Closes in at 500 units/s. Within 4 units the float animation plays; within 0.01 it
            // snaps, kills the squid and switches to SUICIDING. A missing squid sends it straight
            // to SUICIDING.
            if (squid)
            {
                transform.position = Vector3.MoveTowards(transform.position, squid.transform.position, suicideSpeed * Time.deltaTime);
                float dist = Vector3.Distance(transform.position, squid.transform.position);
                if (dist <= eatDist)
                {
                    if (!spriteAnimation.IsPlaying("PixieFloat"))
                    {
                        spriteAnimation.Play("PixieFloat");
                    }
                }
                if (dist <= 0.01f)
                {
                    transform.position = squid.transform.position;
                    status = SUICIDING;
                    squid.kill();
                }

                sprite.FlipX = squid.transform.position.x > transform.position.x;

            }
            else
            {
                status = SUICIDING;
            }
        }
        else if (status == SUICIDING)
        {

            // The fire effect is created once and centred on the pixie. kill detaches it.
            if (!particles_fire)
            {
                particles_fire = ((GameObject)Instantiate(Resources.Load("Prefabs/Creatures/PixieFirePrefab"), transform.position, transform.rotation)).GetComponent<ParticleSystem>();
                particles_fire.transform.parent = transform;
                particles_fire.transform.localPosition = Vector3.zero;    
            }
            //explode on bubble
            if (boss.bubble.transform.position.x > transform.position.x)
            {
                sprite.FlipX = true;
            }
            else
            {
                sprite.FlipX = false;
            }
            transform.position = Vector3.MoveTowards(transform.position, boss.bubble.transform.position, suicideSpeed * Time.deltaTime);
            // Impact counts at bubbleRadius + 10 = 34 units from the bubble's centre. kill's
            // Destroy is deferred, so the hit call after it still runs.
            if (Vector3.Distance(transform.position, boss.bubble.transform.position) <= PurpleBossBubbleScript.bubbleRadius + explodeBubbleFudge)
            {
                kill();
                boss.bubble.hit();
            }
        }
	}

    /// <summary>
    /// The explosion is removed after 5 s. The fire is detached and its emission stopped before its
    /// own 5 s delayed destroy, so particles already emitted finish instead of vanishing with the
    /// pixie. orbitPivot is not a child, so it is destroyed separately.
    /// </summary>
    public void kill()
    {
        GameObject expl = (GameObject)Instantiate(Resources.Load("Prefabs/Creatures/PixieExplosionPrefab"), transform.position, transform.rotation);
        if (expl)
        {
            Destroy(expl, 5);
        }

        if (particles_fire)
        {
            particles_fire.transform.parent = null;
            ParticleSystem.EmissionModule em = particles_fire.emission;
            em.enabled = false;
            Destroy(particles_fire.gameObject, 5);
        }

        Destroy(orbitPivot);
        Destroy(gameObject);
    }

    /// <summary>
    /// Only sets the flag. The next BOBBING frame starts the bubble animation and the drift to the
    /// pivot.
    /// </summary>
    public void bubble()
    {
        bubbled = true;
    }

    void OnTriggerEnter(Collider other)
    {
        // Only bubbled pixies respond, and the status switches to CHASING whatever it was before.
        if (other.name.Contains("Hue"))
        {
            if (bubbled)
            {
                MainScript.PlaySound("Pixie", false, false);
                status = CHASING;
                if (!spriteAnimation.IsPlaying("PixieFlash"))
                {
                    spriteAnimation.Play("PixieFlash");
                }
            }
        }
    }
}
