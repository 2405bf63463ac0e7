/*
 * Controls a helper of the purple boss that bobs near its spawn, lunges toward a paired pixie, or
 * circles the boss and shoots at the player while the boss moves. status picks the behaviour: the
 * public attack() starts a lunge from bobbing, and orbitBoss() starts orbiting, which goes through
 * TO_ORBIT_BOSS then ORBITING_BOSS. Start finds the boss by object name, registers with it and
 * builds the bob pivot. Update keeps the squid's z 0.5 below the boss's every frame.
 */
using UnityEngine;

public class ShadeSquidScript : MonoBehaviour
{
    public static readonly byte START_ATTACKING = 1;
    public static readonly byte TO_ORBIT_BOSS = 2;
    public static readonly byte ORBITING_BOSS = 3;

    public static readonly byte START_BOBBING = 0;

    public static readonly float MAX_DISTANCE = 800.0f;

    private float orbitHeight = 6.0f;
    public float orbitPivotRotateSpeed = 65.0f;
    private GameObject orbitPivot;
    private GameObject orbit;
    private float xOffset = 4.0f;
    private float orbitRadius = 96.0f;
    private float fudgeFactor = 0.01f;
    private float orbitToSpeed = 128.0f;
    private float lastAttackedTime = -1.0f;
    private float lookVarX = 50.0f;
    private float lookVarY = 50.0f;

    public byte status = 0;
    public bool returning = false;

    private Vector3 attackFrom;
    private Vector3 attackTo;
    private float attackSpeed;

    private Vector3 toLoc;
    
    public float attackHeartbeat;

    private PurpleBossScript boss;
    public PurpleBossBulletScript bullet;
    private RaycastHit rayHit;

    public byte squidID;

    private PurpleBossPixieScript pixie;

    // Use this for initialization
    void Start()
    {
        orbitPivot = new GameObject();
        orbitPivot.transform.position = transform.position;
        orbitPivot.name = "orbitPivot";

        orbit = new GameObject();
        orbit.transform.parent = orbitPivot.transform;
        orbit.name = "orbit";

        // squidID picks one of four offsets 6 units from the pivot, so ids 0–3, and likewise 4–7,
        // bob out of phase. Any other id leaves the child on the pivot, and the squid does not
        // bob.
        if (squidID == 0 || squidID == 4)
        {
            orbit.transform.localPosition = new Vector3(orbitHeight, 0.0f, 0.0f);
        }
        if (squidID == 1 || squidID == 5)
        {
            orbit.transform.localPosition = new Vector3(-orbitHeight, 0.0f, 0.0f);
        }
        if (squidID == 2 || squidID == 6)
        {
            orbit.transform.localPosition = new Vector3(0.0f, orbitHeight, 0.0f);
        }
        if (squidID == 3 || squidID == 7)
        {
            orbit.transform.localPosition = new Vector3(0.0f, -orbitHeight, 0.0f);
        }

        boss = (PurpleBossScript)GameObject.Find("PurpleBossPrefab 1").GetComponent("PurpleBossScript");
        boss.AddSquid(this);

        // The child moves with the pivot, and bobbing copies the pivot's x, so the squid settles 4
        // units left of its spawn.
        orbitPivot.transform.Translate(Vector3.left * xOffset);
    }

    public void orbitBoss()
    {
        status = TO_ORBIT_BOSS;
        setToLoc();
    }

    public void attack(float clashFactor, float speed)
    {
        status = START_ATTACKING;
        attackFrom = transform.position;
        if (!pixie)
        {
            pixie = boss.GetPixie(squidID);
        }
        // clashFactor sets how far the lunge reaches: 0 stays put, 0.5 stops halfway, 1 reaches
        // where the pixie was at call time.
        attackTo = Vector3.Lerp(transform.position, pixie.transform.position, clashFactor);
        attackSpeed = speed;
    }

    public void kill()
    {
        Destroy(orbitPivot);
        Destroy(gameObject);
    }

    private void setToLoc()
    {
        Vector2 sphere;
        // Targets are random points in a disc around the boss's current position, radius 96,
        // doubled while the boss is moving; z is 0.1 below the boss's.
        if (boss.status == PurpleBossScript.MOVING_TOLOC)
        {
            sphere = Random.insideUnitCircle * orbitRadius * 2.0f;
        }
        else
        {
            sphere = Random.insideUnitCircle * orbitRadius;
        }
        toLoc = new Vector3(boss.transform.position.x + sphere.x, boss.transform.position.y + sphere.y, boss.transform.position.z - 0.1f);
    }

    // Update is called once per frame
    void Update()
    {
        float time = Time.time;
    
        if (status == START_BOBBING)
        {
            orbitPivot.transform.Rotate(Vector3.forward, Time.deltaTime * orbitPivotRotateSpeed);
            transform.position = new Vector3(orbitPivot.transform.position.x, orbit.transform.position.y, transform.position.z);
        }
        else if (status == START_ATTACKING)
        {
            if (!returning)
            {
                transform.position = Vector3.MoveTowards(transform.position, attackTo, attackSpeed * Time.deltaTime);
                // The outgoing leg ends on x alone: once x is at or left of attackTo.x the squid
                // snaps there and turns back. The return ends at or right of attackFrom.x, and
                // then bobbing resumes.
                if (transform.position.x <= attackTo.x)
                {
                    returning = true;
                    transform.position = attackTo;
                }
            }
            else
            {
                transform.position = Vector3.MoveTowards(transform.position, attackFrom, attackSpeed * Time.deltaTime);
                if (transform.position.x >= attackFrom.x)
                {
                    returning = false;
                    transform.position = attackFrom;
                    status = START_BOBBING;
                }
            }
        }
        else if (status == TO_ORBIT_BOSS)
        {
            // Joining the orbit runs at three times the cruising speed, 384 units/s. Arriving
            // starts the attack timer, so the first shot waits a full heartbeat.
            transform.position = Vector3.MoveTowards(transform.position, toLoc, orbitToSpeed * 3.0f * Time.deltaTime);

            if (Vector3.Distance(transform.position, toLoc) < fudgeFactor)
            {
                status = ORBITING_BOSS;
                lastAttackedTime = time;
            }
        }
        else if (status == ORBITING_BOSS)
        {
            transform.position = Vector3.MoveTowards(transform.position, toLoc, orbitToSpeed * Time.deltaTime);

            // Shots are tried every frame while the boss moves; attack() limits them to one per
            // attackHeartbeat.
            if (boss.status == PurpleBossScript.MOVING_TOLOC)
            {
                attack();
            }

            if (Vector3.Distance(transform.position, toLoc) < fudgeFactor)
            {
                setToLoc();
            }
        }

        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, boss.transform.localPosition.z - 0.5f);
    }

    private void attack()
    {
        float time = Time.time;
        if ((time - lastAttackedTime) > attackHeartbeat)
        {
            Vector3 newToLoc = Vector3.zero;
            Vector3 delta = boss.hue.transform.position - transform.position;
            // Aim jitter: 50·value·2 − 50 spans −50 to 50, so value 0.75 adds 25.
            float varX = (lookVarX * Random.value * 2.0f) - lookVarX;
            float varY = (lookVarY * Random.value * 2.0f) - lookVarY;
            delta = new Vector3(delta.x + varX, delta.y + varY, delta.z);
            // Ground closer than 32 along the aim cancels the shot but still restarts the wait. A
            // farther hit becomes the bullet target, flattened to z 0. With no hit the target
            // stays Vector3.zero.
            if (Physics.Raycast(transform.position, delta, out rayHit, MAX_DISTANCE, MarioScript.mask(MainScript.LAYER_GROUND)))
            {
                if (rayHit.distance < 32.0f)
                {
                    lastAttackedTime = time;
                    return;
                }
                else
                {
                    newToLoc = rayHit.point;
                    newToLoc = new Vector3(newToLoc.x, newToLoc.y, 0.0f);
                }
            }

            PurpleBossBulletScript clone;
            clone = Instantiate(bullet, transform.position, transform.rotation);
            clone.toLoc = newToLoc;
            lastAttackedTime = time;
        }
    }
}
