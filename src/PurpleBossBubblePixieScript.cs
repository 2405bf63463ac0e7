/*
 * Moves one pixie through a byte-coded state machine. It wanders inside the purple boss's bubble,
 * flies to the boss when goToBoss is called, orbits the boss at random points and hides once the
 * boss reports EXPLODING. Start registers it in boss.bubble.bubblePixies, the list
 * PurpleBossBubbleScript.explode walks to call goToBoss.
 */
using UnityEngine;
    using System;

public class PurpleBossBubblePixieScript : MonoBehaviour {

    private float speed = 50f;
    private float fudgeFactor = 0.01f;
    private float orbitToSpeed = 300;
    private float orbitSpeed = 128;
    private tk2dSprite sprite;

    public byte status;
    public static readonly byte IN_BUBBLE = 0,
        MOVE_TO_BOSS = 1,
        ORBITING_BOSS = 2,
        EXPLODED = 3;
    private Vector3 toLoc;
    private PurpleBossScript boss;

	// Use this for initialization
	void Start ()
    {
        // This runs before boss is assigned, so the first target uses the plain bubble radius.
        setToLoc();
        boss = (PurpleBossScript)GameObject.Find("PurpleBossPrefab 1").GetComponent("PurpleBossScript");
        // Needs boss.bubble to be set already. PurpleBossBubbleScript.Start sets it after
        // instantiating the pixies, and a new object's Start runs later than that.
        boss.bubble.bubblePixies.Add(this);
        sprite = GetComponent<tk2dSprite>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (status == IN_BUBBLE)
        {
            Vector3 newpos = Vector3.MoveTowards(transform.localPosition, toLoc, speed * Time.deltaTime);
            transform.localPosition = new Vector3(newpos.x, newpos.y, 0.1f);
            if (Vector3.Distance(transform.localPosition, toLoc) < fudgeFactor)
            {
                setToLoc();
            }

            if (toLoc.x > transform.localPosition.x)
            {
                sprite.FlipX = true;
            }
            else
            {
                sprite.FlipX = false;
            }
        }
        else if (status == MOVE_TO_BOSS)
        {
            Vector3 newpos = Vector3.MoveTowards(transform.localPosition, toLoc, orbitToSpeed * Time.deltaTime);
            transform.localPosition = new Vector3(newpos.x, newpos.y, -0.1f);

            if (boss.transform.position.x > transform.position.x)
            {
                sprite.FlipX = true;
            }
            else
            {
                sprite.FlipX = false;
            }

            // Each pixie counts itself once when it arrives. When the count reaches numBubblePix,
            // allPixHere widens later targets to 4*24 = 96 units and starts the attack camera
            // shake.
            if (Vector3.Distance(transform.localPosition, toLoc) < fudgeFactor)
            {
                setToLoc();
                status = ORBITING_BOSS;
                boss.numBubblePixHere++;
                if (boss.numBubblePixHere >= boss.numBubblePix)
                {
                    boss.allPixHere = true;
                    boss.camShakeAttack();
                }
            }
        }
        else if (status == ORBITING_BOSS)
        {
            if (boss.status == PurpleBossScript.EXPLODING)
            {
                status = EXPLODED;
            }

            Vector3 newpos = Vector3.MoveTowards(transform.localPosition, toLoc, orbitSpeed * Time.deltaTime);

            if (toLoc.x > transform.localPosition.x)
            {
                sprite.FlipX = true;
            }
            else
            {
                sprite.FlipX = false;
            }

            transform.localPosition = new Vector3(newpos.x, newpos.y, -0.1f);
            // setToLoc gives toLoc z = 0.1, but the pixie is held at z = -0.1, so the check uses
            // the target with z replaced. Comparing against toLoc directly leaves a 0.2 gap and
            // would never get within 0.01.
            if (Vector3.Distance(transform.localPosition, new Vector3(toLoc.x, toLoc.y, -0.1f)) < fudgeFactor)
            {
                setToLoc();
            }
        }
        else if (status == EXPLODED)
        {
            GetComponent<Renderer>().enabled = false;
        }
	}

    public void goToBoss()
    {
        // Reparenting keeps the world position, so the flight starts where the pixie is and ends
        // at the boss's local origin.
        transform.parent = boss.transform;
        status = MOVE_TO_BOSS;
        toLoc = new Vector3(0, 0, -0.1f);
    }

    private void setToLoc()
    {
        Vector2 circle;
        if (boss && boss.allPixHere)
        {
            circle = UnityEngine.Random.insideUnitCircle * PurpleBossBubbleScript.bubbleRadius * 4;
        }
        else
        {
            circle = UnityEngine.Random.insideUnitCircle * PurpleBossBubbleScript.bubbleRadius;
        }
        toLoc = new Vector3(circle.x, circle.y, 0.1f);
    }
}
