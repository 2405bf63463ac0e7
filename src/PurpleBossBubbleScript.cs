/*
 * Spawns and hosts the purple boss's bubble. Start creates ten pixies inside a 24-unit circle,
 * registers the bubble and the pixie count on the boss, and builds a pivot/orbit pair whose
 * rotation makes the bubble bob. Squid-killing pixies call hit. After as many hits as the boss has
 * squids, explode sends the pixies to the boss and destroys the bubble.
 */
using UnityEngine;
using System.Collections;
using System;

public class PurpleBossBubbleScript : MonoBehaviour {

    private tk2dSpriteAnimator spriteAnimation;

    private float orbitHeight = 6;
    private float orbitPivotRotateSpeed = 70;

    private GameObject orbitPivot;
    private GameObject orbit;

    public PurpleBossBubblePixieScript pix;
    byte numPix = 10;
    public static readonly float bubbleRadius = 24;
    private int numHits = 0;
    private int maxHits;
    private bool hitInit = true;

    public ParticleSystem bubbleExplosion;
    private PurpleBossScript boss;

    public ArrayList bubblePixies = new ArrayList();

	// Use this for initialization
	void Start ()
    {
        spriteAnimation = GetComponent<tk2dSpriteAnimator>();

        orbitPivot = new GameObject();
        orbitPivot.transform.position = transform.position;
        orbitPivot.name = "orbitPivot";

        orbit = new GameObject();
        orbit.transform.parent = orbitPivot.transform;
        orbit.name = "orbit";
        orbit.transform.localPosition = new Vector3(orbitHeight, 0, 0);

        for(int i = 0; i < numPix; i++)
        {
            Vector2 circle = UnityEngine.Random.insideUnitCircle * bubbleRadius;
            PurpleBossBubblePixieScript p = Instantiate(pix, new Vector3(transform.position.x + circle.x, transform.position.y + circle.y, 
                transform.position.z + 0.1f), transform.rotation);
            p.transform.parent = transform;
        }

        boss = (PurpleBossScript)GameObject.Find("PurpleBossPrefab 1").GetComponent("PurpleBossScript");
        boss.bubble = this;
        boss.numBubblePix = numPix;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // maxHits is read from the boss once, on the first Update instead of in Start.
        if (hitInit)
        {
            maxHits = boss.GetNumSquids();
            hitInit = false;
        }
        bob();
        if (!spriteAnimation.IsPlaying("PurpleBossBubbleFlash"))
        {
            spriteAnimation.Play("PurpleBossBubbleIdle");
        }
	}

    private void bob()
    {
        orbitPivot.transform.Rotate(Vector3.forward, Time.deltaTime * orbitPivotRotateSpeed);
        // Only the orbit child's y is used, so the bubble bobs ±6 units vertically around its
        // start, with a period of 360/70 ≈ 5.1 s. Its x stays at the pivot's.
        transform.position = new Vector3(orbitPivot.transform.position.x, orbit.transform.position.y, transform.position.z);
    }

    public void explode()
    {
        Instantiate(bubbleExplosion, new Vector3(transform.position.x, transform.position.y, transform.position.z), transform.rotation);
        foreach(PurpleBossBubblePixieScript p in bubblePixies)
        {
            p.goToBoss();
        }
        boss.setInit();
        boss.bubbleHasPopped = true;
        boss.camShakePop();
        Destroy(gameObject);
    }

    public void hit()
    {
        numHits++;

        // The equality test pops the bubble on exactly hit number maxHits; with maxHits 3, the
        // third hit pops it. Destroy is deferred to the end of the frame, so the flash below still
        // runs.
        if (numHits == maxHits)
        {
            explode();
        }

        if (!spriteAnimation.IsPlaying("PurpleBossBubbleFlash"))
        {
            spriteAnimation.Play("PurpleBossBubbleFlash");
        }
    }
}
