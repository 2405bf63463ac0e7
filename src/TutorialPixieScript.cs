/*
 * Guides a tutorial pixie along the trigger points that TutorialTriggerScript stores in the static
 * triggerLocs table, from index triggerLoc up to lastTrigger. Each frame, Update moves a hidden
 * pivot toward the current trigger at currentSpeed, speeding up, catching up with the player or
 * braking near stop points. It advances to the next trigger once shouldMoveNext allows. The
 * visible pixie copies the pivot's x and a bobbing orbit child's y. reset() puts the pixie back at
 * the trigger that matches the player's checkpoint.
 */
using UnityEngine;

public class TutorialPixieScript : MonoBehaviour {
    tk2dSpriteAnimator spriteAnimation;
    byte status;
    /// <summary>
    /// When the player is within this distance of the reached trigger, the pixie may move on.
    /// </summary>
    float triggerDist = 96; //6 * 16
    float lockFudge = 0.001f;
    float decelDist = 32; //2 * 16
    float accelSpeed = 350;
    float catchupAccelSpeed = 500;
    float minSpeed = 55;
    /// <summary>
    /// Catch-up starts when the player is more than 156 to the right of the pivot or more than 420
    /// below it.
    /// </summary>
    float catchupDistX = 156;
    float catchupDistY = 420;
    float catchupSpeed = 550;
    /// <summary>
    /// These braking values are switched in once the last trigger becomes current.
    /// </summary>
    float lastCatchupDecelDist = 236;
    float lastCatchupStopDecelFactor = 5.3f;
    float catchupCorrectDecel = 350;

    float stopDecelFactor = 3;

    public float orbitPivotRotateSpeed = 150f;
    public float orbitHeight = 6;

    tk2dSprite sprite;

    GameObject orbitPivot;
    GameObject orbit;


	// Use this for initialization
	void Start () {
        mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();
        sprite = GetComponent<tk2dSprite>();
        spriteAnimation = GetComponent<tk2dSpriteAnimator>();

        orbitPivot = new GameObject();
        orbitPivot.transform.position = transform.position;
        orbitPivot.name = "orbitPivot";

        orbit = new GameObject();
        orbit.transform.parent = orbitPivot.transform;
        orbit.name = "orbit";
        orbit.transform.localPosition = new Vector3(orbitHeight, 0, 0);

        hue = MainScript.m_instance.player;
        // Registers this pixie with the player object through its tutPix field.
        hue.tutPix = this;
    }
	

    int triggerLoc = 0;
    float currentSpeed;
    public MainScript mainScript;
    MarioScript hue;
    bool hasInit = false;

	// Update is called once per frame
	void Update () {

        TutorialTriggerScript currTrig = triggerLocs[triggerLoc];

        // On the first frame, the pivot jumps to the current trigger, which must already have
        // stored itself in its Start.
        if (!hasInit) {
            orbitPivot.transform.position = currTrig.transform.position;
            hasInit = true;
        }

        // Once triggerLoc passes lastTrigger, the pixie stops travelling and only keeps bobbing.
        if (triggerLoc <= lastTrigger) {
            if (Vector3.Distance(orbitPivot.transform.position, currTrig.transform.position) < decelDist) {
                if (currTrig.triggerType == TutorialTriggerScript.TYPE_STOP) {
                    // Example: speedToThis 150 with factor 3 brakes by 450 per second, so 150
                    // drops to the 55 floor in about 0.21 seconds.
                    currentSpeed -= Time.deltaTime * currTrig.speedToThis * stopDecelFactor;
                    if (currentSpeed < minSpeed) {
                        currentSpeed = minSpeed;
                    }
                }
            } else {
                float speed = currTrig.speedToThis;
                float accelSpeedTemp = accelSpeed;

                if (hue.transform.position.x -  orbitPivot.transform.position.x > catchupDistX 
                    || orbitPivot.transform.position.y - hue.transform.position.y > catchupDistY
                    ) {
                    speed = catchupSpeed;
                    accelSpeedTemp = catchupAccelSpeed;
                }
                // Speed approaches the target from either side without overshooting. It rises at
                // 350 per second (500 when catching up), so 0 reaches 150 in about 0.43 seconds.
                // It falls at 350 per second when above the target, as after a catch-up ends.
                if (currentSpeed < speed) {
                    currentSpeed += accelSpeedTemp * Time.deltaTime;
                    if (currentSpeed > speed) {
                        currentSpeed = speed;
                    }
                } else if (currentSpeed > speed){
                    currentSpeed -= catchupCorrectDecel  * Time.deltaTime;
                    if (currentSpeed < speed) {
                        currentSpeed = speed;
                    }
                }
                

            }

            orbitPivot.transform.position = Vector3.MoveTowards(orbitPivot.transform.position,
                                                currTrig.transform.position,
                                                currentSpeed * Time.deltaTime);
            


            // MoveTowards lands exactly on the target once the remaining distance is within one
            // frame's step, so the 0.001 test marks arrival.
            if (Vector3.Distance(orbitPivot.transform.position, currTrig.transform.position)
                < lockFudge) {
                if (currTrig.triggerType == TutorialTriggerScript.TYPE_STOP) {
                    sprite.FlipX = false;
                }

                if (shouldMoveNext(currTrig)) {
                    triggerLoc++;
                    if (triggerLoc <= lastTrigger) {
                        // The sprite faces the next trigger and is flipped when that trigger lies
                        // to the right.
                        if (triggerLocs[triggerLoc].transform.position.x > currTrig.transform.position.x) {
                            sprite.FlipX = true;
                        } else {
                            sprite.FlipX = false;
                        }
                    }

                    if (triggerLoc == lastTrigger) {
                        decelDist = lastCatchupDecelDist;
                        stopDecelFactor = lastCatchupStopDecelFactor;
                        print("ASSIGN " + catchupDistX + " " + catchupCorrectDecel);
                    }
                }

                if (!currTrig.animateFloat && !spriteAnimation.IsPlaying("PixieFlash")) {
                    spriteAnimation.Play("PixieFlash");
                }
            } else if (currTrig.animateFloat && !spriteAnimation.IsPlaying("PixieFloat")) {
                spriteAnimation.Play("PixieFloat");
            }
        }
        orbitPivot.transform.Rotate(Vector3.forward, Time.deltaTime * orbitPivotRotateSpeed);
        transform.position = new Vector3(
                    orbitPivot.transform.position.x,
                    orbit.transform.position.y,
                    transform.position.z);
        
    }

    /// <summary>
    /// Returns false while the player is dead. Otherwise the pixie moves on when the player is
    /// within 96 units, when the trigger is a pass point, or when the player is to the right of the
    /// trigger.
    /// </summary>
    bool shouldMoveNext(TutorialTriggerScript currTrig) {
        float hue_dist = Vector3.Distance(hue.transform.position, currTrig.transform.position);
        if (hue.IsDead()) {
            return false;
        }
        return hue_dist < triggerDist ||
             currTrig.triggerType == TutorialTriggerScript.TYPE_PASS ||
             hue.transform.position.x > currTrig.transform.position.x;
    }

    public static int lastTrigger = 0;

    public static readonly TutorialTriggerScript[] triggerLocs = new TutorialTriggerScript[200];

    /// <summary>
    /// Checkpoint ids 0 to 3 map to fixed trigger indexes. No checkpoint means index 0, and any
    /// other id keeps the current triggerLoc.
    /// </summary>
    public void reset() {
        if (mainScript.currentCheckpoint == null) {
            triggerLoc = 0;
        } else {
            if (mainScript.currentCheckpoint.checkpointId == 0) {
                triggerLoc = 6;
            } else if (mainScript.currentCheckpoint.checkpointId == 1) {
                triggerLoc = 13;
            } else if (mainScript.currentCheckpoint.checkpointId == 2) {
                triggerLoc = 26;
            } else if (mainScript.currentCheckpoint.checkpointId == 3) {
                triggerLoc = 36;
            }
        }
        TutorialTriggerScript currTrig = triggerLocs[triggerLoc];
        orbitPivot.transform.position = currTrig.transform.position;
        currentSpeed = 0;
        sprite.FlipX = false;
        // The legs brake as before the last leg again.
        decelDist = 32;
        stopDecelFactor = 3;
    }
}
