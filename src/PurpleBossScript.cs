/*
 * Runs a boss fight as a state machine that Update advances by the byte `status`. The boss waits,
 * rises once the player passes the bubble, then alternates between firing two widening laser beams
 * and flying toward a point above the player. Once `bubbleHasPopped` is set, it flies back to the
 * bubble's last position, explodes in a chain and drops its detached head under physics. Squids
 * and pixies register themselves by ID into fixed arrays. The boss reads those arrays to start
 * them, to pace squid attacks and to wait until all squids orbit before firing. `initFlag` and
 * `phaseTimer` are shared across states, acting as a one-shot trigger and a time deadline.
 */
using UnityEngine;

public class PurpleBossScript : MonoBehaviour
{
    /// <summary>
    /// Local x offset of `orbit` from `orbitPivot`. As the pivot turns, the orbit's y swings by up
    /// to 8 units either side of the pivot, and that swing becomes the bob amplitude.
    /// </summary>
    const float orbitHeight = 8.0f;
    /// <summary>
    /// Degrees per second the pivot turns in bob, so one full bob cycle takes 360 / 60 = 6 seconds.
    /// </summary>
    const float orbitPivotRotateSpeed = 60.0f;
    /// <summary>
    /// Each density/decay pair is passed to `cameraScript.Shake` for one event: the rise, the
    /// bubble pop, each death explosion and the pixie attack.
    /// </summary>
    float raiseShakeDensity = 17.0f;
    float raiseShakeDecay = 0.4f;

    float bubblePopShakeDensity = 7.0f;
    float bubblePopShakeDecay = 0.4f;

    float explodeShakeDensity = 7.0f;
    float explodeShakeDecay = 0.8f;

    float pixieAttackShakeDensity = 17.0f;
    float pixieAttackShakeDecay = 0.5f;

    private Camera mainCamera;
    private CameraScript cameraScript;

    //the player himself
    public MarioScript hue;                           //Hue

    //for bobbing
    private GameObject orbitPivot;
    private GameObject orbit;

    //bubble behind the boss
    public PurpleBossBubbleScript bubble;

    PurpleBossPixieScript[] pixies = new PurpleBossPixieScript[8];
    ShadeSquidScript[] squids = new ShadeSquidScript[8];

    private tk2dSprite headSprite;

    /// <summary>
    /// Holds one of the constants below. Update tests `status &lt; EXPLODING`, so their numeric
    /// order matters: a popped bubble forces DYING from any state before EXPLODING.
    /// </summary>
    public byte status;
    public static readonly byte WAITING = 0;
    public static readonly byte RISING = 1;
    public static readonly byte FIRING_LASER = 2;
    public static readonly byte MOVING_TOLOC = 3;

    public static readonly byte DYING = 4;
    public static readonly byte EXPLODING = 5;
    public static readonly byte DEAD = 6;

    private float startX;
    /// <summary>
    /// Scales the random launch of the head in `toggleGravity`. The x impulse is within ±2 × 10000,
    /// the y impulse is a fixed 10 × 10000, and the z torque is within ±60 × 10000.
    /// </summary>
    float fallExplodeMagnitude = 10000.0f;
    float fallExplodeRotMagnitude = 10000.0f;
    float fallExplodeXFactor = 2.0f;
    float fallExplodeYFactor = 10.0f;
    float fallExplodeRotFactor = 60.0f;

    /// <summary>
    /// Target height of the rise. `fireFirstLaser` also snaps the boss to this y.
    /// </summary>
    float startY = 860;
    /// <summary>
    /// Time.time when the rise started; stays at -1 until the player triggers it.
    /// </summary>
    float raiseWaitStart = -1.0f;
    float raiseWaitTime = 2.0f;
    //velocity is expressed in number of pixels per second
    float raiseSpeed = 70.0f;
    /// <summary>
    /// Within 32 units below `startY`, the rise decelerates at 64 per second² down to a floor of
    /// 16. Farther away it accelerates at 15 per second² up to 70. `raiseDecelDist` is also the
    /// slow-down distance in MOVING_TOLOC.
    /// </summary>
    float raiseDecelDist = 32.0f;
    float raiseDecelRate = 64.0f;
    float raiseMinSpeed = 16.0f;
    float raiseAccelRate = 15.0f;

    /// <summary>
    /// The rise ends only once the height exceeds `startY` by at least this much. With `startY`
    /// 860, that means y ≥ 860.3.
    /// </summary>
    float lowerFudge = 0.3f;

    Vector3 startLoc;
    /// <summary>
    /// Point 196 units above the player, recomputed every frame in MOVING_TOLOC.
    /// </summary>
    Vector3 moveToLoc = Vector3.zero;

    float moveMaxSpeed = 256.0f;
    float moveDecelRate = 60.0f;
    float moveMinSpeed = 15.0f;
    float moveAccel = 64.0f;
    float currentSpeed;

    /// <summary>
    /// Squid attack heartbeats are spread from this minimum toward the maximum in `setAttackSpeed`.
    /// </summary>
    float squidMinBaseAttackTime = 0.4f;
    float squidMaxBaseAttackTime = 2.0f;

    //this is going to be the angle offset
    float maxLaserScope = 4;
    /// <summary>
    /// Base beam direction, straight down. `sendLaser` adds the current width to its x.
    /// </summary>
    Vector3 laserDir;
    RaycastHit rayHit;
    LaserScript beamLeft;
    LaserScript beamRight;
    /// <summary>
    /// Grows at 1.5 per second once `laserDelayTime` (1 s) has passed since `laserStartedTime`.
    /// From 0 it reaches `maxLaserScope` (4) after about 2.67 s more.
    /// </summary>
    float laserWidenCurrent;
    float laserWidenSpeed = 1.5f;
    float laserDelayTime = 1.0f;
    float laserStartedTime = -1.0f;
    /// <summary>
    /// One-shot flag shared by two states. In FIRING_LASER it makes `initLaser` run once per laser.
    /// In DYING it makes the teardown run once. It starts true.
    /// </summary>
    bool initFlag = true;

    public bool bubbleHasPopped = false;

    /// <summary>
    /// Public counters that this class does not read. `allPixHere` gates the final explosion in
    /// DYING.
    /// </summary>
    public int numBubblePix;
    public int numBubblePixHere;
    public bool allPixHere = false;
    float deathRiseAccel = 64.0f;
    float deathRiseMaxSpeed = 128.0f;
    /// <summary>
    /// Last bubble position recorded while it was unpopped. The dying boss flies back to this
    /// point.
    /// </summary>
    Vector3 bubble_start_position;

    public ParticleSystem deathExplosion;
    /// <summary>
    /// Explosion chain: one explosion on entering EXPLODING, then another whenever 0.75 s have
    /// passed, until 6 in total (about 3.75 s more).
    /// </summary>
    private float explodedTime = -1.0f;
    int numExplosions = 0;
    private float explodeRate = 0.75f;
    int numExplosionsMax = 6;
    float explodeRadius = 64;

    public tk2dSpriteAnimator animator_head;
    public tk2dSpriteAnimator animator_wings;

    public ParticleSystem particles_head;

    /// <summary>
    /// Time.time deadline. After the rise it delays the first beam by 1.5 s. In MOVING_TOLOC,
    /// passing it switches back to firing.
    /// </summary>
    private float phaseTimer;


    // Use this for initialization
    void Start()
    {
        // Pivot at the boss position, with a child orbit 8 units along local x. Rotating the pivot
        // moves the orbit in a circle that `bob` samples.
        orbitPivot = new GameObject();
        orbitPivot.transform.position = this.transform.position;
        orbitPivot.name = "orbitPivot";

        orbit = new GameObject();
        orbit.transform.parent = orbitPivot.transform;
        orbit.name = "orbit";
        orbit.transform.localPosition = new Vector3(orbitHeight, 0, 0);

        // Replaces any player assigned in the inspector with the one held by MainScript.
        hue = MainScript.m_instance.player;

        status = PurpleBossScript.WAITING;
        // Remembered so `fireFirstLaser` can return the boss to the same x after the rise.
        startX = orbitPivot.transform.position.x;
        currentSpeed = 0.0f;

        hue.isBossFight = true;

        this.mainCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
        this.cameraScript = this.mainCamera.GetComponent<CameraScript>();

        // Overwrites the inspector value with the animator on this object; its renderer is what
        // Show/HideWings toggle.
        animator_wings = this.GetComponent<tk2dSpriteAnimator>();

        laserDir = Vector3.down;

        // Two beam instances, one per side; `sendLaser` positions them every firing frame.
        this.beamLeft = ((GameObject)Instantiate(Resources.Load("Prefabs/LaserPrefab"))).GetComponent<LaserScript>();
        this.beamRight = ((GameObject)Instantiate(Resources.Load("Prefabs/LaserPrefab"))).GetComponent<LaserScript>();

        this.beamLeft.SetColors(Color.magenta, Color.magenta);
        this.beamRight.SetColors(Color.magenta, Color.magenta);
        // Z is forced to -3.5 here and again after every movement in this class.
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -3.5f);

        // The head is found by name and held kinematic without gravity until `fall` releases it.
        this.headSprite = GameObject.Find("PurpleBossHead").GetComponent<tk2dSprite>();
        this.headSprite.GetComponent<Rigidbody>().useGravity = false;
        this.headSprite.GetComponent<Rigidbody>().isKinematic = true;

        // Head particles stay off until the rise starts.
        var em = particles_head.emission;
        em.enabled = false;

        SoundHandlerScript.m_instance.LoadSounds("PurpleBossSoundsPrefab");
    }

    // Update is called once per frame
    void Update()
    {
        // While the bubble is popped and the boss has not exploded, this runs every frame: it
        // stops both laser sounds and sets DYING. Otherwise the bubble's current position is
        // recorded for the death flight.
        if (this.bubbleHasPopped && this.status < PurpleBossScript.EXPLODING)
        {
            MainScript.StopSound("PurpleBossLaserRiser");
            MainScript.StopSound("PurpleBossLaserHeavy");
            this.status = PurpleBossScript.DYING;
        }
        else if (bubble)
        {
            bubble_start_position = bubble.transform.position;
        }

        float time = Time.time;
        // WAITING: idles wingless with the dead head animation until the player's x passes the
        // bubble's x.
        if (this.status == PurpleBossScript.WAITING)
        {
            HideWings();
            if (!animator_head.IsPlaying("PurpleBossHeadDead"))
                animator_head.Play("PurpleBossHeadDead");

            if (hue.transform.position.x > bubble.transform.position.x)
            {
                //turn off the boss cam
                cameraScript.bossCam = false;
                cameraScript.target = gameObject;
                cameraScript.lerp_rate = 1.0f;

                hue.LockPlayer();
                //bubble out the pixies
                this.bubblePixies();
                //orbit the squids
                this.callSquids();
                //start the flying particles
                var em = particles_head.emission;
                em.enabled = true;
                particles_head.Play();
                this.status = PurpleBossScript.RISING;
                // Timestamps the rise; RISING measures its 1 s camera handoff and its 2 s start
                // delay from here.
                this.raiseWaitStart = time;

                //start camera shake
                this.cameraScript.Shake(this.raiseShakeDensity, this.raiseShakeDecay);

                cameraScript.lerp_rate = 0.5f;
            }
        }
        else if (this.status == PurpleBossScript.RISING)
        {
            ShowWings();
            if (!animator_head.IsPlaying("PurpleBossHeadIdle"))
                animator_head.Play("PurpleBossHeadIdle");

            //when enough time has elapsed, fire the raise event
            if (time - this.raiseWaitStart > 1.0f)
            {
                cameraScript.bossCam = true;
                cameraScript.target = hue.gameObject;
            }
            // The boss does not move until `raiseWaitTime` (2 s) has passed.
            if (time - this.raiseWaitStart >= this.raiseWaitTime)
            {
                float curHeight = this.transform.position.y;
                //when y position has reached the high point, switch states
                if (curHeight - this.startY >= this.lowerFudge)
                {
                    cameraScript.lerp_rate = 5.0f;
                    this.fireFirstLaser();
                    hue.UnlockPlayer();
                    phaseTimer = Time.time + 1.5f;
                    return;
                }
                //when close to the high point, decelerate if not already at min
                if (this.startY - curHeight <= this.raiseDecelDist)
                {
                    this.currentSpeed -= this.raiseDecelRate * Time.deltaTime;
                    if (this.currentSpeed <= this.raiseMinSpeed)
                    {
                        this.currentSpeed = this.raiseMinSpeed;
                    }
                }
                //if still ways away, accelerate if not already up to max
                else
                {
                    this.currentSpeed += (this.raiseAccelRate * Time.deltaTime);
                    if (this.currentSpeed >= this.raiseSpeed)
                    {
                        this.currentSpeed = this.raiseSpeed;
                    }
                }
                // Moves the boss by `currentSpeed` units per second along its local up.
                this.transform.Translate(Vector3.up * this.currentSpeed * Time.deltaTime);
            }
        }
        //bob effect started
        //when all squids are orbiting, fire the laser (offset twists are accounted for in laser method)
        //then widen the laser by delta * time until max is reached
        else if (this.status == PurpleBossScript.FIRING_LASER)
        {
            // FIRING_LASER: the boss bobs every frame. The flash animation and riser sound restart
            // whenever the flash is not playing.
            this.bob();

            if (!animator_head.IsPlaying("PurpleBossHeadFlash"))
            {
                MainScript.PlaySound("PurpleBossLaserRiser");
                animator_head.Play("PurpleBossHeadFlash");
            }

            // Beams are cast only once every registered squid orbits and `phaseTimer` has passed.
            // Both are recast every frame with mirrored widths.
            if (this.allSquidsOrbiting() && Time.time >= phaseTimer)
            {
                this.sendLaser(this.laserWidenCurrent, this.beamRight);
                this.sendLaser(-this.laserWidenCurrent, this.beamLeft);

                if (this.initFlag)
                {
                    this.initLaser();
                }

                //delay
                if (time - this.laserDelayTime > this.laserStartedTime)
                    this.laserWidenCurrent += (this.laserWidenSpeed) * Time.deltaTime;

                //ending the widening of laser and setting states
                if (this.laserWidenCurrent >= this.maxLaserScope)
                {
                    phaseTimer = Time.time + Random.Range(3.0f, 6.0f);
                    this.squidAttack();
                }
            }
        }
        else if (this.status == PurpleBossScript.MOVING_TOLOC)
        {
            // MOVING_TOLOC: the target tracks the player each frame.
            this.setMoveToLoc();
            
            // During the final 1.5 s before `phaseTimer`, the riser sound is played each frame and
            // the flash animation is shown as a warning; before that the head idles.
            if (Time.time + 1.5f > phaseTimer)
            {
                MainScript.PlaySound("PurpleBossLaserRiser");
                if (!animator_head.IsPlaying("PurpleBossHeadFlash"))
                {
                    animator_head.Play("PurpleBossHeadFlash");
                }
            }
            else if(!animator_head.IsPlaying("PurpleBossHeadIdle"))
            {
                animator_head.Play("PurpleBossHeadIdle");
            }

            // Past the deadline, `fireLaser` recentres the orbit and re-arms `initFlag`. Because
            // `phaseTimer` has already passed, the beams start as soon as all squids orbit.
            if (Time.time > phaseTimer)
            {
                fireLaser();
                return;
            }

            float dist = Vector3.Distance(this.transform.position, this.moveToLoc);
            //lower the speed
            if (dist <= raiseDecelDist || Time.time + 1.0f > phaseTimer)
            {
                currentSpeed -= moveDecelRate * Time.deltaTime;
                if (currentSpeed <= moveMinSpeed)
                {
                    currentSpeed = moveMinSpeed;
                }
            }
            //raise the speed back up
            else
            {
                currentSpeed += moveAccel * Time.deltaTime;
                if (currentSpeed >= moveMaxSpeed)
                {
                    currentSpeed = moveMaxSpeed;
                }
            }
            // MoveTowards never overshoots `moveToLoc`, even at 256 units per second.
            this.transform.position = Vector3.MoveTowards(this.transform.position, this.moveToLoc, currentSpeed * Time.deltaTime);
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -3.5f);
        }
        else if (this.status == PurpleBossScript.DYING)
        {
            cameraScript.bossCam = false;
            cameraScript.target = gameObject;
            cameraScript.lerp_rate = 5.0f;

            // Runs only while `initFlag` is true, then clears it. It turns the beams off, disables
            // the collider and resets the speed for the death flight.
            if (this.initFlag)
            {
                this.beamLeft.Off();
                this.beamRight.Off();

                this.GetComponent<Collider>().enabled = false;
                this.initFlag = false;
                this.currentSpeed = 0.0f;
            }

            // Speed starts at 0 and grows at 64 per second² up to 128 while the boss heads to
            // `bubble_start_position`.
            this.transform.position = Vector3.MoveTowards(this.transform.position, this.bubble_start_position, currentSpeed * Time.deltaTime);
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -3.5f);
            this.currentSpeed += this.deathRiseAccel * Time.deltaTime;
            if (this.currentSpeed > this.deathRiseMaxSpeed) this.currentSpeed = this.deathRiseMaxSpeed;
            //if all pixies are here and boss is near the bubble position, explode
            if (this.allPixHere && Vector3.Distance(this.transform.position, this.bubble_start_position) < 32.0f)
            {
                this.status = PurpleBossScript.EXPLODING;
                Instantiate(this.deathExplosion, this.transform.position, this.transform.rotation);
                this.cameraScript.Shake(this.explodeShakeDensity, this.explodeShakeDecay);
                this.numExplosions = 1;
                // Hides only this object's renderer; the head is a separate object that `fall`
                // later launches.
                this.GetComponent<Renderer>().enabled = false;
                this.explodedTime = Time.time;
            }
        }
        else if (this.status == PurpleBossScript.EXPLODING)
        {
            // Every 0.75 s, another explosion spawns at a random offset within 64 units of the
            // boss. The new Vector3 gets z 0.
            if (Time.time - explodedTime > explodeRate)
            {
                Vector2 rand = Random.insideUnitCircle * this.explodeRadius;
                Instantiate(this.deathExplosion, new Vector3(this.transform.position.x + rand.x, this.transform.position.y + rand.y), this.transform.rotation);
                this.explodedTime = time;
                this.numExplosions++;
                this.cameraScript.Shake(this.explodeShakeDensity, this.explodeShakeDecay);
            }

            // After the sixth explosion, setting DEAD keeps `fall` from running again, since DEAD
            // has no work.
            if (this.numExplosions >= this.numExplosionsMax)
            {
                this.status = PurpleBossScript.DEAD;
                this.fall();
            }
        }
        else if (this.status == PurpleBossScript.DEAD)
        {
        }
    }

    void ShowWings()
    {
        animator_wings.GetComponent<Renderer>().enabled = true;
    }

    void HideWings()
    {
        animator_wings.GetComponent<Renderer>().enabled = false;
    }

    //start dropping and turn off ground collisions
    private void fall()
    {
        this.toggleGravity(true);
        this.toggleGroundCollisions(true);
        this.toggleLayer(MainScript.LAYER_CHECKPOINT);
    }

    /// <summary>
    /// Points the camera at the head, detaches it from the boss and makes its rigidbody dynamic.
    /// With `enable`, it also launches the head with a random push.
    /// </summary>
    private void toggleGravity(bool enable)
    {
        this.cameraScript.target = this.headSprite.gameObject;
        if (!animator_head.IsPlaying("PurpleBossHeadDead"))
            animator_head.Play("PurpleBossHeadDead");

        var em = particles_head.emission;
        em.enabled = false;

        this.headSprite.transform.parent = null;
        this.headSprite.GetComponent<Rigidbody>().useGravity = enable;
        this.headSprite.GetComponent<Rigidbody>().isKinematic = false;
        if (enable)
        {
            // `Random.value * 2 - 1` lies in [-1, 1], so the x force is within ±20000 while the y
            // force is always 100000 upward. The z torque is within ±600000.
            float xImpulse = this.fallExplodeXFactor * (Random.value * 2.0f - 1.0f) * this.fallExplodeMagnitude;
            float yImpulse = this.fallExplodeYFactor * this.fallExplodeMagnitude;
            this.headSprite.GetComponent<Rigidbody>().AddForce(xImpulse, yImpulse, 0.0f);

            float zTorque = this.fallExplodeRotFactor * (Random.value * 2.0f - 1.0f) * this.fallExplodeRotMagnitude;
            this.headSprite.GetComponent<Rigidbody>().AddTorque(Vector3.forward * zTorque);

            // Keeps the falling head in the xy plane, spinning only about z.
            this.headSprite.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        }
    }


    private void toggleGroundCollisions(bool enable)
    {
        // The ignore flag is the inverse of `enable`, so true makes ground and checkpoint objects
        // collide.
        Physics.IgnoreLayerCollision(MainScript.LAYER_GROUND, MainScript.LAYER_CHECKPOINT, !enable);
    }

    private void toggleLayer(byte layer)
    {
        this.gameObject.layer = layer;
        this.animator_head.gameObject.layer = layer;
    }

    /// <summary>
    /// Public shake presets; the pixie-attack and bubble-pop pairs are used only through these.
    /// </summary>
    public void camShakeAttack()
    {
        this.cameraScript.Shake(this.pixieAttackShakeDensity, this.pixieAttackShakeDecay);
    }

    public void camShakePop()
    {
        this.cameraScript.Shake(this.bubblePopShakeDensity, this.bubblePopShakeDecay);
    }


    /// <summary>
    /// Re-arms `initFlag` so the next FIRING_LASER or DYING pass repeats its one-time setup.
    /// </summary>
    public void setInit()
    {
        this.initFlag = true;
    }

    /// <summary>
    /// Target is 196 units above the player at z -3.5.
    /// </summary>
    private void setMoveToLoc()
    {
        //set the move to position
        this.moveToLoc = new Vector3(this.hue.transform.position.x, this.hue.transform.position.y + 196, -3.5f);
    }


    //state switching methods
    private void moveToLocation()
    {
        // Enters MOVING_TOLOC from rest, re-arming `initFlag` and zeroing speed. `squidAttack`
        // makes the same switch without resetting speed.
        this.setMoveToLoc();
        this.status = PurpleBossScript.MOVING_TOLOC;
        this.initFlag = true;
        this.currentSpeed = 0.0f;
    }

    private void fireFirstLaser()
    {

        // Snaps to (`startX`, `startY`) before `initOrbit`, so the bob pivot is centred on the
        // finished rise.
        this.transform.position = new Vector3(startX, this.startY, this.transform.position.z);
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -3.5f);
        this.status = PurpleBossScript.FIRING_LASER;
        this.initOrbit();
    }

    //reset orbitPivot to the boss position each time (as orbit ratio changes slightly over time)
    private void initOrbit()
    {
        // Recentres the pivot on the boss and puts the orbit back at local (8, 0, 0). The bob then
        // restarts from the pivot's own height, so there is no jump.
        this.orbitPivot.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, orbitPivot.transform.position.z);
        this.orbitPivot.transform.rotation = this.transform.rotation;
        this.orbit.transform.localPosition = new Vector3(orbitHeight, 0, 0);
        this.orbit.transform.rotation = this.orbitPivot.transform.rotation;
    }

    public void fireLaser()
    {
        // Public entry back into firing; re-arming `initFlag` makes `initLaser` run again for the
        // new beam.
        this.initOrbit();
        this.status = PurpleBossScript.FIRING_LASER;
        this.initFlag = true;
    }

    private void initLaser()
    {
        // Swaps the riser sound for the heavy beam sound. `laserStartedTime` anchors the 1 s
        // widening delay, and clearing the flag keeps this from repeating.
        MainScript.StopSound("PurpleBossLaserRiser");
        MainScript.PlaySound("PurpleBossLaserHeavy");

        //enable laser
        beamLeft.enabled = true;
        beamRight.enabled = true;

        this.laserStartedTime = Time.time;
        this.initFlag = false;
    }

    //turn off the laser and switch to moving
    private void squidAttack()
    {
        // Stops the beam sound and beams and resets the width to 0, so the next laser starts
        // narrow. `currentSpeed` is kept rather than reset.
        MainScript.StopSound("PurpleBossLaserHeavy");
        this.beamLeft.Off();
        this.beamRight.Off();

        this.laserWidenCurrent = 0.0f;
        this.initOrbit();
        this.status = PurpleBossScript.MOVING_TOLOC;
    }
    //sends a raycast for the laser, then positions the laser beam
    private void sendLaser(float laserWidth, LaserScript beam)
    {
        //layers are ground and player
        int mask = MarioScript.mask(MainScript.LAYER_GROUND) | MarioScript.mask(MainScript.LAYER_PLAYER);
        // Example: width 2 gives direction (2, -1, 0), about 63° from straight down. The left beam
        // uses (-2, -1, 0).
        Vector3 dir = new Vector3(this.laserDir.x + laserWidth, this.laserDir.y, this.laserDir.z);

        // Casts up to 2048 units against the ground and player layers. The beam is repositioned
        // and pulsed only on a hit.
        if (Physics.Raycast(this.transform.position, dir, out rayHit, 2048, mask))
        {
            // Beam start is one unit down along `laserDir` plus 16 more below the boss, flattened
            // to z 0. The end is pushed past the hit point by `dir`.
            Vector3 start = this.transform.position + this.laserDir;
            start = start + Vector3.down * 16.0f;
            start.z = 0;
            beam.SetPosition(0, start);

            Vector3 end = rayHit.point + dir;
            end.z = 0;
            beam.SetPosition(1, end);
            beam.Pulse();

            // A beam whose ray first strikes the player layer kills the player.
            if (rayHit.collider.gameObject.layer == MainScript.LAYER_PLAYER)
            {
                this.hue.kill();
            }
        }
    }
    
    //orders the squids to orbit the boss
    private void callSquids()
    {
        // `count` advances only for registered squids, so heartbeat slots stay contiguous even
        // with empty array entries.
        int count = 0;
        foreach (ShadeSquidScript squid in squids)
        {
            if (squid)
            {
                squid.orbitBoss();
                this.setAttackSpeed(squid, count);
                count++;
            }
        }
    }

    //orders squids to attack at different speeds
    private void setAttackSpeed(ShadeSquidScript ss, int i)
    {
        // Example: i = 3 gives 0.4 + (1.6 / 8) × 3 = 1.0. The divisor is the array length 8, so
        // index 7 gets 1.8.
        ss.attackHeartbeat = squidMinBaseAttackTime + ((squidMaxBaseAttackTime - squidMinBaseAttackTime) / squids.Length) * i;
    }

    //have pixies start bubbling up
    private void bubblePixies()
    {
        // Marks every pixie as bubbled, starting the pixie side of the fight.
        foreach (PurpleBossPixieScript pix in pixies)
        {
            pix.bubbled = true;
        }
    }

    //return true only when all squids are orbiting, ensure that all orbit together

    private bool allSquidsOrbiting()
    {
        // Empty slots are skipped, so this is true once every registered squid has ORBITING_BOSS
        // status, and also when none are registered.
        foreach (ShadeSquidScript squid in squids)
        {
            if (squid && squid.status != ShadeSquidScript.ORBITING_BOSS)
            {
                return false;
            }
        }
        return true;
    }

    //set the orbit and bob pivots together
    private void bob()
    {
        // The pivot turns 60° per second. The boss keeps the pivot's x and takes the orbit's y, so
        // it moves only vertically, within 8 units of the pivot.
        this.orbitPivot.transform.Rotate(Vector3.forward, Time.deltaTime * orbitPivotRotateSpeed);
        this.transform.position = new Vector3(this.orbitPivot.transform.position.x, this.orbit.transform.position.y, this.transform.position.z);
    }

    //add lists of squid/pixies
    internal void AddPixie(PurpleBossPixieScript purpleBossPixieScript)
    {
        // Stores by the pixie's own ID; IDs must lie in 0–7, and a later pixie with the same ID
        // replaces the earlier one.
        this.pixies[purpleBossPixieScript.pixieID] = purpleBossPixieScript;
    }

    internal void AddSquid(ShadeSquidScript shadeSquidScript)
    {
        // Same slotting for squids, by `squidID` in 0–7.
        this.squids[shadeSquidScript.squidID] = shadeSquidScript;
    }

    internal PurpleBossPixieScript GetPixie(byte squidID)
    {
        return this.pixies[squidID];
    }

    internal ShadeSquidScript GetSquid(byte pixieID)
    {
        return this.squids[pixieID];
    }

    /// <summary>
    /// Returns the array capacity (8), not the number of registered squids.
    /// </summary>
    internal int GetNumSquids()
    {
        return this.squids.Length;
    }
}
