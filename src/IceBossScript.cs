/*
 * Runs a multi-part boss as a byte-coded state machine that Update advances once per frame. The
 * boss sleeps until the player drops below the current stage, rises into place, then loops between
 * charging at the player, stomping out floor spikes and raining ceiling spikes. When the level has
 * melted and a charge is aimed at the fall point, it rains once more, bursts into physics bodies,
 * waits, lerps every part back to a fixed reform spot, re-parents them and loads the next level's
 * constants. On level 4 the fall leads instead to the parts sinking into lava. The nine sprites
 * share one set of done flags: each multi-frame move raises a part's flag when that part reaches
 * its target, and the state code clears the flags before the next move starts.
 */
using UnityEngine;
using System.Collections;

public class IceBossScript : MonoBehaviour {

	// internal members
	public byte status = DORMANT;
	/// <summary>
	/// Current level, 1 to 4. It indexes the length-5 set arrays below, so index 0 is never read
	/// here, and initNextLevel raises it after each reform.
	/// </summary>
	private byte level = 1;
	public float startTime = -1;
	/// <summary>
	/// State codes held in status. Update tests them top to bottom with separate ifs, so a switch
	/// to a state tested later runs that state's block in the same frame (DORMANT to RISING does
	/// this). The switches out of chasing return first, so they do not.
	/// </summary>
	private static readonly byte DORMANT = 0;
	private static readonly byte RISING = 1;
	private static readonly byte STOMPING = 2;
	private static readonly byte CHASING = 3;
	private static readonly byte RAINING = 4;
	private static readonly byte FALLING = 5;
	private static readonly byte DYING = 6;
	public static readonly float hueBurnTime = 4f; // how long hue is set on fire before being completely burned

	// internal objects
	private Camera mainCamera;
	private CameraScript cameraScript;
	private MarioScript hue;
	/// <summary>
	/// Start also stores the nine sprites from body onward in bodyparts. Head is not in that array,
	/// so the gravity, collider, detach and sink loops leave it alone, and it follows body as its
	/// child.
	/// </summary>
	private tk2dSprite body;
	private tk2dSprite head;
	private tk2dSprite mid;
	private tk2dSprite left_arm_1;
	private tk2dSprite right_arm_1;
	private tk2dSprite left_arm_2;
	private tk2dSprite right_arm_2;
	private tk2dSprite left_hand;
	private tk2dSprite tail;
	private tk2dSprite right_hand;
	/// <summary>
	/// Prefab that sendFloorSpikes instantiates twice on every stomp raise except the last.
	/// </summary>
	public IceBossFloorSpike floorSpike;

	// shake constants
	private float shakeDensity = 17;
	/// <summary>
	/// Density and decay pairs passed to cameraScript.Shake: the default pair when the boss wakes,
	/// the slam pair each time a stomp lands, and the rain pair once per rain state.
	/// </summary>
	private float shakeDecay = .4f;
	private float slamShakeDensity = 17;
	private float slamShakeDecay = 1f;
	private float rainShakeDensity = 5f;
	private float rainShakeDecay = .12f;

	// level constants
	private float levelXMin = 448;
	/// <summary>
	/// Per-level bounds for clamping the charge target's x in assignChargeLoc. levelXMin and
	/// levelXMax hold the active values, and initNextLevel copies the matching levelN pair into
	/// them.
	/// </summary>
	private float levelXMax = 1608;
	private float level2XMin = 512;
	private float level2XMax = 1568;
	private float level3XMin = 416;
	private float level3XMax = 1504;
	private float level4XMin = 320;
	private float level4XMax = 1696;
	/// <summary>
	/// Y that the root rises to on each level. The values fall from 3022 to 908, so the arena moves
	/// downward, and DORMANT wakes once the player is below stageHeight + 32.
	/// </summary>
	private float stage1Height = 3022;
	private float stage2Height = 2318;
	private float stage3Height = 1612;
	private float stage4Height = 908;
	/// <summary>
	/// Makes the rain shake fire once per RAINING state. It is cleared when raining ends and by
	/// initNextLevel.
	/// </summary>
	private bool hasRainShaked = false;

	private float stageHeight = 3022; // actual level height, changes as boss moves up each level
	/// <summary>
	/// Units per second for RISING. Example: after level 1 the root is reformed at y 2304 and rises
	/// to stage2Height 2318, which is 14 units at 5 per second, about 2.8 s.
	/// </summary>
	public float riseSpeed = 5f;

	// sprite constants
	private string eyesOpenSpriteName = "ice_boss_02";
	/// <summary>
	/// Head sprites swapped for the eye state. hasOpenedEyes tracks which one is showing, so the
	/// same sprite is not set twice.
	/// </summary>
	private string eyesClosedSpriteName = "ice_boss_03";

	// stomping constants
	public bool raisingHand = true; // if the boss is raising his hand before he slams or not
	/// <summary>
	/// These arm limits are quaternion z components, not angles: the code compares and overwrites
	/// transform.rotation.z directly. Each is multiplied by dirFactor so that a right-facing boss
	/// uses the mirrored value.
	/// </summary>
	private float stompArm1RaiseTop = -.53f; // l arm 1's max rotation when body is raised
	private float stompArm1RaiseBottom = .2f; // l arm 1's max rotation when body is slammed
	/// <summary>
	/// Raise and pound speeds are degrees per second passed to rotateSprite. initNextLevel swaps
	/// the level 2 to 4 raise speeds into stompRaiseHandSpeed, while the pound speed stays the same
	/// on every level.
	/// </summary>
	private float stompRaiseHandSpeed = 110f; // speed at which hands raises before slamming
	private float level2StompRaiseHandSpeed = 120f;
	private float level3StompRaiseHandSpeed = 140f;
	private float level4StompRaiseHandSpeed = 160f;
	private float stompPoundHandSpeed = 620f; // speed at which hands lower to floor when slamming
	/// <summary>
	/// Example: the 16-unit stomp raise at 100 per second takes 0.16 s, and the drop back at 200
	/// per second takes 0.08 s.
	/// </summary>
	private float stompBodyRaiseSpeed = 100f; // speed at which body raises in stomping motion
	private float stompBodyLowerSpeed = 200f; // speed at which body lowers when slamming
	private float stompBodyRaiseHeight = 16; // pixels of body as it raises
	public bool hasOpenedEyes = false; // whether the eyes are open or not, used in several places

	// raining constants
	private float rainArm1RaiseTop = -.7f;
	/// <summary>
	/// Degrees per second for the arm turns while raining, both up toward rainArm1RaiseTop and back
	/// down to rest.
	/// </summary>
	private float rainArm1RaiseSpeed = 300;
	/// <summary>
	/// Seconds between ceiling-spike waves. With the level 1 value of 1 s, the rain shake fires 1/6
	/// s into the rain.
	/// </summary>
	private float rainTimeBetweenSpikes = 1f;
	private float level2RainTimeBetweenSpikes = .8f;
	private float level3RainTimeBetweenSpikes = .6f;
	private float level4RainTimeBetweenSpikes = .4f;
	/// <summary>
	/// Stamped when a rain starts and after each wave. The next wave goes out once more than
	/// rainTimeBetweenSpikes has passed since this time.
	/// </summary>
	private float rainLastSpikeTime = -1;
	/// <summary>
	/// During a rain, the body bobs up to 16 units above rest at 25 per second. Meanwhile mid and
	/// tail drop in local y at 16 and 10 per second, so they hang lower while the body lifts and
	/// climb back as it sinks.
	/// </summary>
	private float rainRaiseHeightBody = 16;
	private float rainRaiseSpeedBody = 25;
	private float rainRaiseSpeedMid = 16;
	private float rainRaiseSpeedTail = 10;
	/// <summary>
	/// The eye sprite toggles whenever more than rainBlinkSpeed has passed since rainLastBlinkTime.
	/// This happens only in RAINING.
	/// </summary>
	private float rainBlinkSpeed = .2f; // how long eyes are open or closed
	private float rainLastBlinkTime = -1;

	// chasing constants
	private byte poundTimes = 2; // how many times he should slam before doing his jump glide melting motion
	/// <summary>
	/// Slams per stomp state. Example with 2: raise, spikes, slam, raise, spikes, slam, then a last
	/// raise that only returns the arms and hands over to CHASING. Floor spikes are therefore sent
	/// poundTimes times.
	/// </summary>
	private byte level2poundTimes = 3;
	private byte level3poundTimes = 4;
	private byte level4poundTimes = 5;
	/// <summary>
	/// Tilt targets for cruising, given as quaternion z components. They are positive when facing
	/// left and negated when facing right.
	/// </summary>
	private float bodyChargingZ = .1f; // z rotation the body turns while charging
	private float arm2ChargingZ = .12f; // z rotation the arm2 turns while charging
	private float chargeAdjustArmSpeed = 45; // how fast arms turn while charging
	private float chargeAdjustBodySpeed = 25; // how fast body turns while charging
	/// <summary>
	/// Pause measured from lastActedTime. Only the end of a stomp sets that time, so the pause
	/// delays the charge that follows a stomp.
	/// </summary>
	private float timeBeforeChase = .5f; // how long he should take before revving up
	/// <summary>
	/// Units per second. currentSpeed grows by chargeAccel up to chargeSpeed while cruising, and
	/// drops by chargeDecel to chargeMinSpeed inside chargeDecelDistance. Example: level 1 reaches
	/// 200 from 0 in about 0.57 s at 350 per second squared.
	/// </summary>
	private float chargeSpeed = 200f; // maximum speed
	private float chargeMinSpeed = 50f; // minimum speed decel stops at
	private float chargeAccel = 350f;
	private float level2ChargeSpeed = 300;
	private float level3ChargeSpeed = 400;
	private float level4ChargeSpeed = 500;
	private float level2AccelSpeed = 425;
	private float level3AccelSpeed = 500;
	private float level4AccelSpeed = 575; 
	private float chargeDecel = 1000f;
	private float level2ChargeDecel = 2000f;
	private float level3ChargeDecel = 2500f;
	private float level4ChargeDecel = 3000f;
	/// <summary>
	/// X distance from chargeToLoc at which the charge switches from cruising to braking and
	/// settling.
	/// </summary>
	private float chargeDecelDistance = 32f; // distance away from target when he should start slowing down
	private float level2ChargeDecelDistance = 48f;
	private float level3ChargeDecelDistance = 64f;
	private float level4ChargeDecelDistance = 64f;
	/// <summary>
	/// Target set by assignChargeLoc. Only its x drives movement, facing and arrival.
	/// </summary>
	public Vector3 chargeToLoc;
	public bool facingLeft = true;
	/// <summary>
	/// Per-part completion flags shared by stomping, charging, raining, reforming and sinking. Each
	/// move sets a part's flag when that part reaches its target, and the state code clears the
	/// flags before the next move reuses them.
	/// </summary>
	public bool doneRightArm1 = false;
	public bool doneRightArm2 = false;
	public bool doneLeftArm1 = false;
	public bool doneLeftArm2 = false;
	public bool doneLeftHand = false;
	public bool doneRightHand = false;
	public bool doneMid = false;
	/// <summary>
	/// Quaternion z components of the world rotations read in Start. The arms and body turn back to
	/// these rest values.
	/// </summary>
	private float startArm1RotZ;
	private float startArm2RotZ;
	private float startBodyRotZ;
	private float startTailRotZ;
	private float startMidRotZ;
	public bool doneRightArm1_Rot = false;
	public bool doneRightArm2_Rot = false;
	public bool doneLeftArm1_Rot = false;
	public bool doneLeftArm2_Rot = false;
	public bool doneLeftHand_Rot = false;
	public bool doneRightHand_Rot = false;
	public bool doneMid_Rot = false;
	public bool doneBody_Rot = false;
	public bool doneTail_Rot = false;
	/// <summary>
	/// These follow facingLeft. Left gives Vector3.left and 1, right gives Vector3.right and -1.
	/// dirFactor mirrors rotation speeds, rotation targets and the reform x offsets.
	/// </summary>
	public Vector3 moveDir = Vector3.left;
	public float dirFactor = 1f;
	/// <summary>
	/// World y of body recorded when rising finishes. It is the rest height that bobbing, stomping
	/// and raining return the body to.
	/// </summary>
	private float startBodyY;
	/// <summary>
	/// Rest local offsets saved in Start after parenting: RH is local y and RX is local x. Reform
	/// sums them along each parent chain to place every part.
	/// </summary>
	private float startBodyRH;
	private float startMidRH;
	private float startTailRH;
	private float startLeftArm1RH;
	private float startLeftArm2RH;
	private float startLeftHandRH;
	private float startRightArm1RH;
	private float startRightArm2RH;
	private float startRightHandRH;
	private float startBodyRX;
	private float startMidRX;
	private float startTailRX;
	private float startLeftArm1RX;
	private float startLeftArm2RX;
	private float startLeftHandRX;
	private float startRightArm1RX;
	private float startRightArm2RX;
	private float startRightHandRX;
	/// <summary>
	/// Set only when a stomp sequence ends. CHASING waits until timeBeforeChase has passed since
	/// this time.
	/// </summary>
	private float lastActedTime = 0;
	/// <summary>
	/// Cleared when a stomp or rain ends, so the next chase picks a new target exactly once.
	/// </summary>
	public bool hasSetChargeLoc = false;
	/// <summary>
	/// Never reset between charges, so each charge starts from whatever speed the previous one
	/// left. After any braking frame that speed is at least chargeMinSpeed.
	/// </summary>
	public float currentSpeed = 0;

	// level spike spawn constants
	private float levelSpikeY = 2960f;
	/// <summary>
	/// Y at which sendFloorSpikes spawns both spike sets. initNextLevel swaps in the value for each
	/// level.
	/// </summary>
	private float level2SpikeY = 2256f;
	private float level3SpikeY = 1552f;
	private float level4SpikeY = 848f;
	/// <summary>
	/// Counts stored as floats and passed to numSpikes on each spawned set.
	/// </summary>
	private float levelNumFloorSpikes = 4;
	private float level2NumFloorSpikes = 5;
	private float level3NumFloorSpikes = 7;
	private float level4NumFloorSpikes = 8;
	private float level1SpikeSpawnSpeed = .05f; // spikes spawn instantly, set very low
	/// <summary>
	/// The left set receives the MinX value and the right set the MaxX value as minOrMaxX.
	/// </summary>
	private float levelSpikeMinX = 300;
	private float levelSpikeMaxX = 1650;
	private float level2SpikeMinX = 480; 
	private float level2SpikeMaxX = 1504;
	private float level3SpikeMinX = 288;
	private float level3SpikeMaxX = 1536;
	private float level4SpikeMinX = 288;
	private float level4SpikeMaxX = 1728;
	/// <summary>
	/// Values passed as nextSpikeX to both spawned sets.
	/// </summary>
	private float levelSpikeNextX = 32;
	private float level2SpikeNextX = 48;
	private float level3SpikeNextX = 56;
	private float level4SpikeNextX = 64;
	private float firstSpikeOffsetLeft = 16; // difference in x location between hand and body's start
	private float spikeRaiseHeight = 16;

	// sglide constants
	private float glideRaiseHeightBody = 8;
	/// <summary>
	/// Charging bob: the body moves between startBodyY - 8 and startBodyY + 8 at 25 per second.
	/// While it rises, mid and tail local y drop at 10 and 20 per second. On the way down they are
	/// restored, capped at their rest values.
	/// </summary>
	private float glideRaiseSpeedBody = 25;
	private float glideRaiseSpeedMid = 10;
	private float glideRaiseSpeedTail = 20;
	/// <summary>
	/// Direction of the current bob, shared by charging and raining. Arrivals and initNextLevel
	/// reset it to true.
	/// </summary>
	public bool isRaising = true;


	// level falling constants
	private float levelFallX = 1784;
	/// <summary>
	/// levelFallX is the charge target once a fall is planned, and levelFallTriggerX is the player
	/// x that arms it. Level 1: a player right of 1792 sends the boss to 1784. Level 2: a player
	/// left of 288 sends it to 296.
	/// </summary>
	private float level2FallX = 296;
	private float level3FallX = 1720;
	private float level4FallX = 1016;
	private float levelFallTriggerX = 1792;
	private float level2FallTriggerX = 288;
	private float level3FallTriggerX = 1728;

	// falling constants
	private float fallExplodeMagnitude = 10000;
	/// <summary>
	/// Random kick applied when gravity turns on. Example: forceX = 2 * (a random value in -1..1) *
	/// 10000, so it lies within ±20000. Torque lies within ±57000, and is multiplied by 4 for body
	/// and by 2.2 for mid and tail.
	/// </summary>
	private float fallExplodeRotMagnitude = 10000;
	private float fallExplodeFactor = 2f;
	private float fallExplodeRotFactor = 5.7f;
	private float fallExplodeRotFactorBody = 4f;
	private float fallExplodeRotFactorMidTail = 2.2f;
	/// <summary>
	/// Copied onto every part's rigidbody by initRigidBodies.
	/// </summary>
	private float rbMass = 14;
	private float rbDrag = .2f;
	private float rbAngularDrag = .0005f;

	// reforming constants
	private float timeTilReform = 8f;
	/// <summary>
	/// timeTilReform is the wait after timeFell before reforming starts. reformFudge is the
	/// distance at which a part snaps to its target. reformTimeTo is the length of the position
	/// lerp in seconds.
	/// </summary>
	private float timeFell = -1f;
	private float reformFudge = .5f;
	private float reformTimeTo = 2f;
	private float reformStartTime = -1f;
	/// <summary>
	/// Where the root goes after a reform. Each active field holds the spot for the level that
	/// comes next. Level 1 uses 1088, 2304, just under stage2Height. initNextLevel then loads the
	/// level3 pair on reaching level 2 and the level4 pair on reaching level 3.
	/// </summary>
	private float levelStartBodyX = 1088;
	private float levelStartBodyY = 2304;
	private float level3StartBodyX = 640;
	private float level3StartBodyY = 1600;
	private float level4StartBodyX = 1024;
	private float level4StartBodyY = 896;

	// reform data carriers
	private Vector2 reformStartBody;
	/// <summary>
	/// World x and y of each part when reforming begins, captured by initReform. They stay fixed as
	/// the lerp start points.
	/// </summary>
	private Vector2 reformStartMid;
	private Vector2 reformStartTail;
	private Vector2 reformStartLeftArm1;
	private Vector2 reformStartLeftArm2;
	private Vector2 reformStartRightArm1;
	private Vector2 reformStartRightArm2;
	private Vector2 reformStartRightHand;
	private Vector2 reformStartLeftHand;
	/// <summary>
	/// Slerp factor applied every frame. It grows by 0.05 per second up to 1. Each frame slerps
	/// from the current rotation, so turns speed up as the factor grows.
	/// </summary>
	private float currentReformRotSpeed = 0;
	/// <summary>
	/// Rest rotations from Start. Body's is a world rotation and the others are local, which
	/// matches how reformPartRotate applies them.
	/// </summary>
	private Quaternion startBodyRot;
	private Quaternion startMidRot;
	private Quaternion startTailRot;
	private Quaternion startLeftArm1Rot;
	private Quaternion startLeftArm2Rot;
	private Quaternion startRightArm1Rot;
	private Quaternion startRightArm2Rot;
	private Quaternion startRightHandRot;
	private Quaternion startLeftHandRot;

	// death constants
	private float lavaLevel = 704;
	/// <summary>
	/// lavaLevel is both the y at or below which DYING kills the player and the base that each
	/// part's sink start height is offset from.
	/// </summary>
	private float lavaSinkSpeed = 5f;
	/// <summary>
	/// Length of each half of the death flash. Every part swaps sprites once per flashTime.
	/// </summary>
	private float flashTime = .05f; // how long each flash is
	private float lastFlashedTime = -1;
	private bool flashFirstSprite = false;
	/// <summary>
	/// Set 1 names are read from each sprite in Start. Set 2 names are the other half of the death
	/// flash. Both arms share one pair of names and both hands share another.
	/// </summary>
	private string bodySpriteName1;
	private string midSpriteName1;
	private string tailSpriteName1;
	private string arm1SpriteName1;
	private string arm2SpriteName1;
	private string handSpriteName1;
	private string bodySpriteName2 = "ice_boss_11";
	private string midSpriteName2 = "ice_boss_17";
	private string tailSpriteName2 = "ice_boss_16";
	private string arm1SpriteName2 = "ice_boss_15";
	private string arm2SpriteName2 = "ice_boss_18";
	private string handSpriteName2 = "ice_boss_19";

	// general spin up stuff
	private tk2dSprite[] bodyparts = new tk2dSprite[9];
	/// <summary>
	/// initFlag gates one-time setup when braking starts, on entering FALLING and on entering
	/// DYING. initFlag2 gates reform setup once per fall. initNextLevel sets both back to true.
	/// </summary>
	public bool initFlag = true;
	public bool initFlag2 = true;
	/// <summary>
	/// Each array is indexed by level 1 to 4. The casts in this class read fallingSpikeSets as
	/// IceBossFallingSpikeScript entries, staticBlockSets as MovingSpikeBlockScript entries and
	/// blocksSets as MeltingScript entries. This class never adds to them.
	/// </summary>
	public System.Collections.ArrayList[] fallingSpikeSets = new System.Collections.ArrayList[5];
	public System.Collections.ArrayList[] staticBlockSets = new System.Collections.ArrayList[5];
	public System.Collections.ArrayList[] blocksSets = new System.Collections.ArrayList[5];
	/// <summary>
	/// Number of ceiling-spike waves per rain, used as the wrap limit for spikeIterator. Level 1's
	/// 0 still yields one wave, because sendFallingSpikes increments before it tests for the wrap.
	/// </summary>
	private byte levelNumCeilingSpikes = 0;
	public byte spikeIterator = 0;
	/// <summary>
	/// Rains that must pass before a stomp. Level 1's 0 means every arrival stomps unless a fall is
	/// planned. Level 2's 1 alternates rain and stomp.
	/// </summary>
	private byte numRainsUntilPound = 0;
	private byte level2NumCeilingSpikes = 1;
	private byte level3NumCeilingSpikes = 2;
	private byte level4NumCeilingSpikes = 3;
	private byte level2NumRainsUntilPound = 1;
	private byte level3NumRainsUntilPound = 2;
	private byte level4NumRainsUntilPound = 3;
	private byte currentNumRains = 0;
	public byte timesPounded = 0;
	public bool doneGlide = false;
	public bool doneRaining = false;
	public bool doneBody = false;
	public bool doneHead = false;
	public bool doneTail = false;
	/// <summary>
	/// assignChargeLoc reads this to plan the fall. It is cleared on falling and by initNextLevel.
	/// </summary>
	public bool levelHasMelted = false;
	/// <summary>
	/// Set when the charge is aimed at the fall point. It forces the next arrival into RAINING,
	/// where reaching the top of the rise turns it into FALLING.
	/// </summary>
	public bool moveToFall = false;
	private ParticleSystem fireEffect;
	private GameObject fireObj;

	// debug public stuff
	public bool flipBossDebug = false;
	/// <summary>
	/// flipBossDebug is only cleared by Update. debugSpeedRun and initDebugSpeedRun drive the debug
	/// path at the top of Update.
	/// </summary>
	public bool printStartLoc = false;
	public bool debugSpeedRun = false;
	public bool initDebugSpeedRun = true;

	// Use this for initialization
	void Start () {

		// setup body parts
		body = GameObject.Find ("Sprite_Body").GetComponent<tk2dSprite> ();
		// Finds each part by its scene object name and fills bodyparts. The loops over the array
		// treat all entries alike, except where they compare against body, mid or tail by
		// reference.
		bodyparts [0] = body;
		// Read from the world rotation. Parenting keeps world rotation, so the later parenting
		// does not change this value.
		startBodyRotZ = body.transform.rotation.z;
		head = GameObject.Find ("Sprite_Head").GetComponent<tk2dSprite> ();
		mid = GameObject.Find ("Sprite_Mid").GetComponent<tk2dSprite> ();
		bodyparts [1] = mid;
		mid.transform.parent = body.transform;
		left_arm_1 = GameObject.Find ("Sprite_Left_Arm1").GetComponent<tk2dSprite> ();
		startArm1RotZ = left_arm_1.transform.rotation.z;
		bodyparts [2] = left_arm_1;
		right_arm_1 = GameObject.Find ("Sprite_Right_Arm1").GetComponent<tk2dSprite> ();
		bodyparts [3] = right_arm_1;

		left_arm_2 = GameObject.Find ("Sprite_Left_Arm2").GetComponent<tk2dSprite> ();
		bodyparts [4] = left_arm_2;
		startArm2RotZ = left_arm_2.transform.rotation.z;
		right_arm_2 = GameObject.Find ("Sprite_Right_Arm2").GetComponent<tk2dSprite> ();
		bodyparts [5] = right_arm_2;

		left_hand = GameObject.Find ("Sprite_Left_Hand").GetComponent<tk2dSprite> ();
		bodyparts [6] = left_hand;
		tail = GameObject.Find ("Sprite_Tail").GetComponent<tk2dSprite> ();
		bodyparts [7] = tail;
		right_hand = GameObject.Find ("Sprite_Right_Hand").GetComponent<tk2dSprite> ();
		bodyparts [8] = right_hand;

		// Parenting runs before the local captures below, so each saved RX and RH value is an
		// offset from that part's parent in the chain rather than from the root.
		attachParts ();
		// Freezes every rigidbody, so the assembled boss moves only through transform writes until
		// it falls.
		toggleGravity (false);
		initRigidBodies ();

		// save start locs
		startMidRH = mid.transform.localPosition.y;
		startTailRH = tail.transform.localPosition.y;
		startLeftArm1RH = left_arm_1.transform.localPosition.y;
		startLeftArm2RH = left_arm_2.transform.localPosition.y;
		startLeftHandRH = left_hand.transform.localPosition.y;
		startRightArm1RH = right_arm_1.transform.localPosition.y;
		startRightArm2RH = right_arm_2.transform.localPosition.y;
		startRightHandRH = right_hand.transform.localPosition.y;

		startMidRX = mid.transform.localPosition.x;
		startTailRX = tail.transform.localPosition.x;
		startLeftArm1RX = left_arm_1.transform.localPosition.x;
		startLeftArm2RX = left_arm_2.transform.localPosition.x;
		startLeftHandRX = left_hand.transform.localPosition.x;
		startRightArm1RX = right_arm_1.transform.localPosition.x;
		startRightArm2RX = right_arm_2.transform.localPosition.x;
		startRightHandRX = right_hand.transform.localPosition.x;

		startBodyRot = body.transform.rotation;
		startMidRot = mid.transform.localRotation;
		startTailRot = tail.transform.localRotation;
		startLeftArm1Rot = left_arm_1.transform.localRotation;
		startLeftArm2Rot = left_arm_2.transform.localRotation;
		startRightArm1Rot = right_arm_1.transform.localRotation;
		startRightArm2Rot = right_arm_2.transform.localRotation;
		startRightHandRot = right_hand.transform.localRotation;
		startLeftHandRot = left_hand.transform.localRotation;
		startBodyRH = body.transform.localPosition.y;
		startBodyRX = body.transform.localPosition.x;

		// save sprite set 1 names
		bodySpriteName1 = body.CurrentSprite.name;
		// Set 1 sprite names are captured before any flash changes them. The left-side arm and
		// hand names also stand in for the right side.
		midSpriteName1 = mid.CurrentSprite.name;
		tailSpriteName1 = tail.CurrentSprite.name;
		arm1SpriteName1 = left_arm_1.CurrentSprite.name;
		arm2SpriteName1 = left_arm_2.CurrentSprite.name;
		handSpriteName1 = left_hand.CurrentSprite.name;

		// Level 1 starts from stage1Height. initNextLevel replaces this value for each later
		// level.
		stageHeight = stage1Height;

		hue = MainScript.m_instance.player;

		// call in the dogs one more time
		startTime = Time.time;
		// Colliders stay off while the boss is dormant and rising. RISING turns them on when it
		// arrives.
		disableAllColliders ();

		if (printStartLoc) {
			print ("body at " + body.transform.position);
		}

		mainCamera = GameObject.Find ("MainCamera").GetComponent<Camera> ();
		cameraScript = mainCamera.GetComponent<CameraScript> ();

		fireEffect = GameObject.Find ("FireEffectPrefab 1").GetComponent<ParticleSystem> ();
		// The fire emission and its collider start off. fireOn and fireOff switch both together.
		ParticleSystem.EmissionModule em = fireEffect.emission;
		em.enabled = false;

		fireObj = GameObject.Find ("IceBossFire");
		fireObj.GetComponent<Collider> ().enabled = false;
		hue.isBossFight = true;
	}
	
	// Update is called once per frame
	void Update () {
		float currentTime = Time.time;

		// debug stuff
		if(flipBossDebug){
			flipBossDebug = false;
		}
		// The speed run sets levelHasMelted every frame. It also overwrites chargeSpeed and
		// chargeAccel with the level 4 values every frame, so initNextLevel's speeds never apply.
		// Its first frame melts the first block of sets 1 to 4 and shortens rising and reforming.
		if (debugSpeedRun) {
			levelHasMelted = true;

			chargeSpeed = level4ChargeSpeed;
			chargeAccel = level4AccelSpeed;

			if(initDebugSpeedRun){
				riseSpeed = 100;
				MeltingScript mScript1 = (MeltingScript) blocksSets[1][0];
				mScript1.melt();
				mScript1 = (MeltingScript) blocksSets[2][0];
				mScript1.melt();
				mScript1 = (MeltingScript) blocksSets[3][0];
				mScript1.melt();
				mScript1 = (MeltingScript) blocksSets[4][0];
				mScript1.melt();
				initDebugSpeedRun = false;
				timeTilReform = 2f;
				reformTimeTo = 1f;
			}
		}

		// handle dormant
		if(status == DORMANT){
			// Wakes when the player's y drops below stageHeight + 32. Example on level 1: below
			// 3054.
			if(hue.gameObject.transform.position.y < (stageHeight + 32)  || debugSpeedRun){
				cameraScript.Shake(shakeDensity, shakeDecay);
				status = RISING;
			}
		}

		// handle rising
		if(status == RISING){
			// Moves the whole root upward. The clamp below stops any overshoot exactly at
			// stageHeight.
			this.transform.Translate(Vector3.up*Time.deltaTime*riseSpeed);
			if(this.transform.position.y >= stageHeight){
				this.transform.position = new Vector3(this.transform.position.x, stageHeight, this.transform.position.z);
				status = CHASING;
				currentNumRains = 0;

				// save rest start loc
				startBodyY = body.transform.position.y;

				// On arrival the boss starts CHASING with colliders on. startBodyY is recorded
				// just before this, and every later body motion returns to that height.
				enableAllColliders();

				if(!hasOpenedEyes){
					head.SetSprite(eyesOpenSpriteName);
					hasOpenedEyes = true;
				}
			}
		}

		// handle stomping
		if(status == STOMPING){
			
			// handle raising hand
			if(raisingHand){
				// Raise targets: the arms go to stompArm1RaiseTop and the body lifts by
				// stompBodyRaiseHeight. On the pass after the last slam, the arms only return to
				// their rest z and the body stays down.
				float raiseArmRot = stompArm1RaiseTop;
				bool shouldOpenBody = true;
				if(timesPounded == poundTimes){
					// or the pound is done?
					shouldOpenBody = false;
					raiseArmRot = startArm1RotZ;
				}

				// Arms turn at -speed * dirFactor degrees per second. Facing left this lowers the
				// quaternion z, so the stop test is <=; facing right the signs flip. forceRotation
				// then snaps any overshoot to the exact target.
				if(!doneLeftArm1){
					rotateSprite(left_arm_1,-stompRaiseHandSpeed*dirFactor);

					if(facingLeft){
						if(left_arm_1.transform.rotation.z <= (raiseArmRot*dirFactor)){
							forceRotation(left_arm_1, raiseArmRot*dirFactor);
							doneLeftArm1 = true;
						}
					}else{
						if(left_arm_1.transform.rotation.z >= (raiseArmRot*dirFactor)){
							forceRotation(left_arm_1, raiseArmRot*dirFactor);
							doneLeftArm1 = true;
						}				
					}
				}

				if(!doneRightArm1){
					rotateSprite(right_arm_1,-stompRaiseHandSpeed*dirFactor);

					if(facingLeft){
						if(right_arm_1.transform.rotation.z <= (raiseArmRot*dirFactor)){
							forceRotation(right_arm_1,raiseArmRot*dirFactor);
							doneRightArm1 = true;
						}
					}else{
						if(right_arm_1.transform.rotation.z >= (raiseArmRot*dirFactor)){
							forceRotation(right_arm_1,raiseArmRot*dirFactor);
							doneRightArm1 = true;
						}				
					}
				}

				if(!doneBody && shouldOpenBody){
					float raiseByAmt = stompBodyRaiseSpeed*Time.deltaTime;
					// The body stops exactly at startBodyY + 16 rather than passing it, and only
					// then counts as done.
					if(body.transform.position.y+raiseByAmt >= (startBodyY+stompBodyRaiseHeight) ){
						body.transform.position = new Vector3(body.transform.position.x, (startBodyY+stompBodyRaiseHeight), body.transform.position.z);
						doneBody = true;
					}else{
						body.transform.Translate(Vector3.up*raiseByAmt);
					}
				}else{
					// When the body should stay down, or has already risen, it counts as done so
					// the arm checks alone can finish the raise.
					doneBody = true;
				}

				// Once all three are done, the flags are cleared for the next phase. The last pass
				// hands over to CHASING with the fire off, the pre-chase pause started and a new
				// target due. Every other pass sends floor spikes at the top of the raise, before
				// the slam.
				if(doneLeftArm1 && doneRightArm1 && doneBody){
					raisingHand = false;
					doneRightArm1 = false;
					doneLeftArm1 = false;
					doneBody = false;

					if(timesPounded == poundTimes){
						// this is our last pound, do the charge
						status = CHASING;
						timesPounded = 0;
						lastActedTime = currentTime;
						hasSetChargeLoc = false;
						raisingHand = true;
						fireOff();					
					}else{
						// still some slams left, send damage spikes
						sendFloorSpikes();
					}
				}
			}else{
				// lower him
				if(!doneBody){
					// The body drops back to startBodyY at twice its raise speed, snapping if the
					// next step would pass it.
					float lowerByAmt = stompBodyLowerSpeed*Time.deltaTime;
					if(body.transform.position.y - lowerByAmt <= startBodyY){
						body.transform.position = new Vector3(body.transform.position.x, startBodyY, body.transform.position.z);
						doneBody = true;
					}else{
						body.transform.Translate(Vector3.down*lowerByAmt);
					}
				}

				// drop down hands
				if(!doneLeftArm1){
					// Arms swing toward stompArm1RaiseBottom at 620 degrees per second, much
					// faster than the raise. The stop tests mirror those of the raise.
					rotateSprite(left_arm_1,stompPoundHandSpeed*dirFactor);

					if(facingLeft){
						if(left_arm_1.transform.rotation.z >= (stompArm1RaiseBottom*dirFactor)){
							forceRotation(left_arm_1,stompArm1RaiseBottom*dirFactor);
							doneLeftArm1 = true;
						}				
					}else{
						if(left_arm_1.transform.rotation.z <= (stompArm1RaiseBottom*dirFactor)){
							forceRotation(left_arm_1,stompArm1RaiseBottom*dirFactor);
							doneLeftArm1 = true;
						}				
					}
				}			
					
				if(!doneRightArm1){
					rotateSprite(right_arm_1, stompPoundHandSpeed*dirFactor);

					if(facingLeft){
						if(right_arm_1.transform.rotation.z >= (stompArm1RaiseBottom*dirFactor)){
							forceRotation(right_arm_1,stompArm1RaiseBottom*dirFactor);
							doneRightArm1 = true;
						}
					}else{
						if(right_arm_1.transform.rotation.z <= (stompArm1RaiseBottom*dirFactor)){
							forceRotation(right_arm_1,stompArm1RaiseBottom*dirFactor);
							doneRightArm1 = true;
						}				
					}
				}			

				// The slam counts as landed when both arms arrive. timesPounded goes up, the slam
				// shake plays, and the next raise begins.
				if(doneLeftArm1 && doneRightArm1){
					timesPounded++;
					doneRightArm1 = false;
					doneLeftArm1 = false;
					doneBody = false;
					doneGlide = false;
					raisingHand = true;		
					cameraScript.Shake(slamShakeDensity, slamShakeDecay);
				}					
			}	
		}

		// handle chasing
		if(status == CHASING && (currentTime-lastActedTime) > timeBeforeChase){

			// correct move loc
			if(!hasSetChargeLoc){
					
				// assign move loc somewhere near the hero
				assignChargeLoc();
				hasSetChargeLoc = true;

				// update facing
				if(chargeToLoc.x < this.transform.position.x){ //should face left
					// Facing is decided once per target. flipBoss mirrors the sprites only when
					// the side changes, and dirFactor then mirrors every later rotation speed and
					// target.
					if(!facingLeft){
						flipBoss();
					}
					facingLeft = true;
					moveDir = Vector3.left;
					dirFactor = 1f;
				}else{ //should face right
					if(facingLeft){
						flipBoss();
					}					
					facingLeft = false;
					moveDir = Vector3.right;
					dirFactor = -1f;
				}

			}

			// Per-frame offsets for mid and tail, computed here because both the braking branch
			// and the cruising branch use them.
			float midMoveUpByAmt = glideRaiseSpeedMid*Time.deltaTime;
			float tailMoveUpByAmt = glideRaiseSpeedTail*Time.deltaTime;

			// Within chargeDecelDistance of the target on x (32 units on level 1), the boss brakes
			// and settles. Otherwise it accelerates, tilts and bobs.
			if(Mathf.Abs(this.transform.position.x - chargeToLoc.x) <= chargeDecelDistance){
	
				// init pull body up and spikes in
				if(initFlag){
					// Runs once on entering the braking branch. The flags set while tilting are
					// cleared so the same flags can track the return to rest.
					doneBody = false;
					doneLeftArm2 = false;
					doneRightArm2 = false;
					doneLeftArm1 = false;
					doneRightArm1 = false;
					initFlag = false;
					isRaising = true;
				}

				// decrease our speed
				currentSpeed -= chargeDecel*Time.deltaTime;
				// Speed falls by chargeDecel per second and is clamped at chargeMinSpeed. Example
				// on level 1: from 200 at 1000 per second, it reaches 50 in 0.15 s.
				if(currentSpeed < chargeMinSpeed){
					currentSpeed = chargeMinSpeed;
				}

				// pull body up
				if(!doneGlide){
					// Brings the body back to startBodyY from either side of the bob, snapping
					// when the next step would pass it.
					float moveByAmt = glideRaiseSpeedBody*Time.deltaTime;

					if(body.transform.position.y > startBodyY){
						if(body.transform.position.y - moveByAmt > startBodyY){
							// move down
							body.transform.Translate(Vector3.down*moveByAmt);
						}else{
							// at rest location
							body.transform.position = new Vector3(body.transform.position.x, startBodyY, body.transform.position.z);
							doneGlide = true;
						}
					}else{
						if(body.transform.position.y + moveByAmt < startBodyY){
							body.transform.Translate(Vector3.up*moveByAmt);
						}else{
							// at rest location
							body.transform.position = new Vector3(body.transform.position.x, startBodyY, body.transform.position.z);
							doneGlide = true;
						}			
					}	
				}

				// adjust body back to normal rotation
				if(!doneBody){
					// The body tilt unwinds toward startBodyRotZ * dirFactor, turning opposite to
					// the cruise tilt.
					rotateSprite(body,-chargeAdjustBodySpeed*dirFactor);

					if(facingLeft){
						if(body.transform.rotation.z <= (startBodyRotZ*dirFactor)){
							forceRotation(body, startBodyRotZ*dirFactor);
							doneBody = true;
						}
					}else{
						if(body.transform.rotation.z >= (startBodyRotZ*dirFactor)){
							forceRotation(body, startBodyRotZ*dirFactor);
							doneBody = true;
						}				
					}
				}

				// adjust arm2 back to normal rotation
				bool shouldRotLeft = true;
				// Each arm2 picks its turn direction each frame from which side of its rest value
				// it is on. factor sets both that direction and the sign of the target it snaps
				// to.
				float factor = 1f;
				if(left_arm_2.transform.rotation.z > (startArm2RotZ*dirFactor)){
					shouldRotLeft = false;
					factor = -1f;
				}
				if(!doneLeftArm2){
					rotateSprite(left_arm_2,chargeAdjustArmSpeed*factor);

					if(shouldRotLeft){
						if(left_arm_2.transform.rotation.z >= (startArm2RotZ*factor)){
							forceRotation(left_arm_2, startArm2RotZ*factor);
							doneLeftArm2 = true;
						}
					}else{
						if(left_arm_2.transform.rotation.z <= (startArm2RotZ*factor)){
							forceRotation(left_arm_2, startArm2RotZ*factor);
							doneLeftArm2 = true;
						}				
					}
				}

				shouldRotLeft = true;
				factor = 1f;
				if(right_arm_2.transform.rotation.z > (startArm2RotZ*dirFactor)){
					shouldRotLeft = false;
					factor = -1f;
				}
				if(!doneRightArm2){
					rotateSprite(right_arm_2,chargeAdjustArmSpeed*factor);

					if(shouldRotLeft){
						if(right_arm_2.transform.rotation.z >= (startArm2RotZ*factor)){
							forceRotation(right_arm_2, startArm2RotZ*factor);
							doneRightArm2 = true;
						}
					}else{
						if(right_arm_2.transform.rotation.z <= (startArm2RotZ*factor)){
							forceRotation(right_arm_2, startArm2RotZ*factor);
							doneRightArm2 = true;
						}				
					}
				}

				// move middle and tail down from body position
				if((mid.transform.localPosition.y + midMoveUpByAmt) <= startMidRH){
					// Mid and tail ease back up to their rest local y and are clamped there.
					mid.transform.localPosition = new Vector3(mid.transform.localPosition.x, mid.transform.localPosition.y + midMoveUpByAmt, mid.transform.localPosition.z);
				}else{
					mid.transform.localPosition = new Vector3(mid.transform.localPosition.x, startMidRH, mid.transform.localPosition.z);
				}
				if((tail.transform.localPosition.y + tailMoveUpByAmt) <= startTailRH){
					tail.transform.localPosition = new Vector3(tail.transform.localPosition.x, tail.transform.localPosition.y + tailMoveUpByAmt, tail.transform.localPosition.z);
				}else{
					tail.transform.localPosition = new Vector3(tail.transform.localPosition.x, startTailRH, tail.transform.localPosition.z);
				}

				// move to spot
                if ((facingLeft && this.transform.position.x > chargeToLoc.x) || (!facingLeft && this.transform.position.x < chargeToLoc.x))
                {
                    // The boss moves only while it is short of the target. The arrival test below
                    // is one-sided, so a frame that overshoots still counts as arriving.
                    this.transform.Translate(moveDir * currentSpeed * Time.deltaTime);
                }

                // done with phase and done slowing down? transition to next
                if ((facingLeft && this.transform.position.x <= chargeToLoc.x) || (!facingLeft && this.transform.position.x >= chargeToLoc.x))
                {
                    // Arriving is not enough on its own. The body must be upright and back at rest
                    // height, and both arm2s back at rest, before the next state starts.
                    if (doneBody && doneLeftArm2 && doneRightArm2 && doneGlide)
                    {
                        doneBody = false;
                        doneLeftArm2 = false;
                        doneRightArm2 = false;
                        doneLeftArm1 = false;
                        doneRightArm1 = false;
                        doneGlide = false;

                        // The boss stomps once enough rains have passed, unless a fall is planned,
                        // which always leads to RAINING. Example on level 2 (one rain per stomp):
                        // the first arrival rains and the next one stomps.
                        if (currentNumRains >= numRainsUntilPound && !moveToFall)
                        {
                            // it's time to pound
                            status = STOMPING;
                            currentNumRains = 0;
                            fireOn();
                        }
                        else
                        {
                            // it's time to rain
                            status = RAINING;
                            rainLastSpikeTime = currentTime;
                            currentNumRains++;
                        }
                        // Mid and tail snap to rest, and Update returns so the new state starts on
                        // the next frame.
                        initFlag = true;
                        isRaising = true;
                        mid.transform.localPosition = new Vector3(mid.transform.localPosition.x, startMidRH, mid.transform.localPosition.z);
                        tail.transform.localPosition = new Vector3(tail.transform.localPosition.x, startTailRH, tail.transform.localPosition.z);
                        return;
                    }
                }
			}else{

				// increases our speed
				currentSpeed += chargeAccel*Time.deltaTime;
				// Cruising: speed grows by chargeAccel per second up to chargeSpeed.
				if(currentSpeed > chargeSpeed){
					currentSpeed = chargeSpeed;
				}

				// tilt body
				if(!doneBody){
					// The body and both arm2s tilt toward the charge side. Facing left the targets
					// are positive z; facing right they are negated.
					rotateSprite(body,chargeAdjustBodySpeed*dirFactor);

					if(facingLeft){
						if(body.transform.rotation.z >= bodyChargingZ){
							forceRotation(body, bodyChargingZ);
							doneBody = true;
						}
					}else{
						if(body.transform.rotation.z <= (-1f*bodyChargingZ)){
							forceRotation(body, -1f*bodyChargingZ);
							doneBody = true;
						}				
					}
				}

				// tilt arm2
				if(!doneLeftArm2){
					rotateSprite(left_arm_2,chargeAdjustArmSpeed*dirFactor);

					if(facingLeft){
						if(left_arm_2.transform.rotation.z >= arm2ChargingZ){
							forceRotation(left_arm_2, arm2ChargingZ);
							doneLeftArm2 = true;
						}				
					}else{
						if(left_arm_2.transform.rotation.z <= (-1f*arm2ChargingZ)){
							forceRotation(left_arm_2, -1f*arm2ChargingZ);
							doneLeftArm2 = true;
						}				
					}
				}
		
				if(!doneRightArm2){
					rotateSprite(right_arm_2,chargeAdjustArmSpeed*dirFactor);

					if(facingLeft){
						if(right_arm_2.transform.rotation.z >= arm2ChargingZ){
							forceRotation(right_arm_2, arm2ChargingZ);
							doneRightArm2 = true;
						}				
					}else{
						if(right_arm_2.transform.rotation.z <= (-1f*arm2ChargingZ)){
							forceRotation(right_arm_2, -1f*arm2ChargingZ);
							doneRightArm2 = true;
						}				
					}
				}

				// pull body up
				float moveUpByAmt = glideRaiseSpeedBody*Time.deltaTime;
				// The bob climbs to startBodyY + 8 while lowering mid and tail, then sinks to
				// startBodyY - 8 while restoring them. At each end it snaps in place and flips
				// isRaising.
				if(isRaising){
					if((moveUpByAmt+body.transform.position.y) < (startBodyY+glideRaiseHeightBody)){
						// it's cool to still raise			
						body.transform.Translate(Vector3.up*moveUpByAmt);
						// move middle and tail down from body position
						mid.transform.localPosition = new Vector3(mid.transform.localPosition.x, mid.transform.localPosition.y - midMoveUpByAmt, mid.transform.localPosition.z);
						tail.transform.localPosition = new Vector3(tail.transform.localPosition.x, tail.transform.localPosition.y - tailMoveUpByAmt, tail.transform.localPosition.z);
					}else{
						// we be cool start coming down now
						body.transform.position = new Vector3(body.transform.position.x, startBodyY+glideRaiseHeightBody, body.transform.position.z);
						isRaising = false;
					}
				}else{
					if((body.transform.position.y - moveUpByAmt) > (startBodyY-glideRaiseHeightBody)){
						// it's cool to still lower
						body.transform.Translate(Vector3.down*moveUpByAmt);
						if ((mid.transform.localPosition.y + midMoveUpByAmt) <= startMidRH)
                        {
							mid.transform.localPosition = new Vector3(mid.transform.localPosition.x, mid.transform.localPosition.y + midMoveUpByAmt, mid.transform.localPosition.z);
						}
						if((tail.transform.localPosition.y + tailMoveUpByAmt) <= startTailRH){
							tail.transform.localPosition = new Vector3(tail.transform.localPosition.x, tail.transform.localPosition.y + tailMoveUpByAmt, tail.transform.localPosition.z);
						}
					}else{
						// we be cool start coming down now
						body.transform.position = new Vector3(body.transform.position.x, startBodyY-glideRaiseHeightBody, body.transform.position.z);
						mid.transform.localPosition = new Vector3(mid.transform.localPosition.x, startMidRH, mid.transform.localPosition.z);
						tail.transform.localPosition = new Vector3(tail.transform.localPosition.x, startTailRH, tail.transform.localPosition.z);
						isRaising = true;
					}				
				}

				
				// The root moves along moveDir at currentSpeed. This branch has no target test;
				// the braking branch handles arrival.
				this.transform.Translate(moveDir*currentSpeed*Time.deltaTime);
			}
		}


		// handle raining
		if(status == RAINING){
			// Per-frame steps for the rain bob: body, mid and tail each move at their own speed.
			float moveByAmt = rainRaiseSpeedBody*Time.deltaTime;
			float midMoveByAmt = rainRaiseSpeedMid*Time.deltaTime;
			float tailMoveByAmt = rainRaiseSpeedTail*Time.deltaTime;

			// One camera shake per rain, a sixth of the wave interval after the rain begins.
			if(!hasRainShaked && currentTime-rainLastSpikeTime > rainTimeBetweenSpikes/6f){
				hasRainShaked = true;
				cameraScript.Shake(rainShakeDensity, rainShakeDecay);
			}


			// send a spike if it's time
			if(currentTime-rainLastSpikeTime > rainTimeBetweenSpikes && !doneRaining){
				// send spikes..
                sendFallingSpikes();

				// sendFallingSpikes advances spikeIterator and wraps it to 0 after the last wave,
				// so 0 here means every wave has been sent. Example on level 3 (two waves): the
				// iterator goes 0, then 1, and wraps on the second send.
				rainLastSpikeTime = currentTime;

				// if this is our last one..
				if(spikeIterator == 0){
					doneRaining = true;
				    doneLeftArm1 = false;
					doneRightArm1 = false;
					doneBody = false;
				}
			}

			// handle blinking
			if(currentTime-rainLastBlinkTime > rainBlinkSpeed){
				// The eyes toggle each time the blink interval passes, for the whole rain.
				if(!hasOpenedEyes){
					head.SetSprite(eyesOpenSpriteName);
					hasOpenedEyes = true;
				}else{

					head.SetSprite(eyesClosedSpriteName);
					hasOpenedEyes = false;
				}
				rainLastBlinkTime = currentTime;
			}


			// handle done with spikes and lowering back down
			if (doneRaining){
				// After the last wave, the body descends to rest while mid and tail climb back.
				// Then all three snap to their rest values.
				if(!doneBody){
					if(body.transform.position.y - moveByAmt > startBodyY){
						body.transform.Translate(Vector3.down*moveByAmt);
						mid.transform.localPosition = new Vector3(mid.transform.localPosition.x, mid.transform.localPosition.y + midMoveByAmt, mid.transform.localPosition.z);
						tail.transform.localPosition = new Vector3(tail.transform.localPosition.x, tail.transform.localPosition.y + tailMoveByAmt, tail.transform.localPosition.z);
					}else{
						body.transform.position = new Vector3(body.transform.position.x, startBodyY, body.transform.position.z);
						mid.transform.localPosition = new Vector3(mid.transform.localPosition.x, startMidRH, mid.transform.localPosition.z);
						tail.transform.localPosition = new Vector3(tail.transform.localPosition.x, startTailRH, tail.transform.localPosition.z);
						doneBody = true;
					}
				}

				// raise the hands back
				float arm1StartTR = startArm1RotZ;

				// The arms turn back toward their rest z at the rain arm speed, in the positive
				// direction times dirFactor.
				if(!doneLeftArm1){
					rotateSprite(left_arm_1, rainArm1RaiseSpeed*dirFactor);
			
					if(facingLeft){
						if(left_arm_1.transform.rotation.z >= arm1StartTR*dirFactor){
							forceRotation(left_arm_1, arm1StartTR*dirFactor);
							doneLeftArm1 = true;
						}				
					}else{
						if(left_arm_1.transform.rotation.z <= arm1StartTR*dirFactor){
							forceRotation(left_arm_1, arm1StartTR*dirFactor);
							doneLeftArm1 = true;
						}				
					}
				}


				if(!doneRightArm1){				
					rotateSprite(right_arm_1, rainArm1RaiseSpeed*dirFactor);

					if(facingLeft){
						if(right_arm_1.transform.rotation.z >= arm1StartTR*dirFactor){
							forceRotation(right_arm_1,arm1StartTR*dirFactor);
							doneRightArm1 = true;
						}
					}else{
						if(right_arm_1.transform.rotation.z <= arm1StartTR*dirFactor){
							forceRotation(right_arm_1,arm1StartTR*dirFactor);
							doneRightArm1 = true;
						}				
					}
				}

				// Raining ends in CHASING with a fresh target due and the eyes left open.
				// lastActedTime is not updated here.
				if(doneRightArm1 && doneLeftArm1 && doneBody){
					// we're done raining!
					doneRightArm1 = false;
					doneLeftArm1 = false;
					doneBody = false;
					hasSetChargeLoc = false;
					doneRaining = false;
					hasRainShaked = false;
					status = CHASING;
					if(!hasOpenedEyes){
						head.SetSprite(eyesOpenSpriteName);
						hasOpenedEyes = true;
					}
				}
			}else{
				// handle rising/lowering when raining
				if(isRaising){
					// move up
					if((body.transform.position.y+moveByAmt) < (startBodyY+rainRaiseHeightBody)){
						// it's cool to still raise			
						body.transform.Translate(Vector3.up*moveByAmt);
						// The body rises while mid and tail drop in local y, until the top at
						// startBodyY + 16.
						mid.transform.localPosition = new Vector3(mid.transform.localPosition.x, mid.transform.localPosition.y - midMoveByAmt, mid.transform.localPosition.z);
						tail.transform.localPosition = new Vector3(tail.transform.localPosition.x, tail.transform.localPosition.y - tailMoveByAmt, tail.transform.localPosition.z);
					}else{
						// At the top of the rise, a planned fall takes over. Levels 1 to 3 touch
						// their static spike blocks, and FALLING starts with timeFell stamped for
						// the reform delay. The rise takes about 16/25 = 0.64 s from rest, so on
						// levels 1 and 2 it ends before the first wave (due at 1 s and 0.8 s).
						body.transform.position = new Vector3(body.transform.position.x, startBodyY+rainRaiseHeightBody, body.transform.position.z);
						isRaising = false;
						// should we actually be falling?
						if(moveToFall){
							// trigger static spikes
							if(level <= 3){
								triggerStaticSpikes();
							}
							status = FALLING;
							moveToFall = false;
							levelHasMelted = false;
							initFlag = true;
							timeFell = currentTime;
							return;
						}
					}
				}else{
					// move down
					if((body.transform.position.y - moveByAmt) > startBodyY){
						// it's cool to still lower
						body.transform.Translate(Vector3.down*moveByAmt);
						// On the way down, mid and tail climb back in local y. At rest the bob
						// turns upward again.
						mid.transform.localPosition = new Vector3(mid.transform.localPosition.x, mid.transform.localPosition.y + midMoveByAmt, mid.transform.localPosition.z);
						tail.transform.localPosition = new Vector3(tail.transform.localPosition.x, tail.transform.localPosition.y + tailMoveByAmt, tail.transform.localPosition.z);
					}else{
						// we be cool start coming down now
						body.transform.position = new Vector3(body.transform.position.x, startBodyY, body.transform.position.z);
						isRaising = true;
					}
				}			

				// raise the hands
				float arm1TopRotation = rainArm1RaiseTop;

				// The arms rise toward rainArm1RaiseTop while waves fall. The turn is negative
				// times dirFactor, as in the stomp raise.
				if(!doneLeftArm1){
					rotateSprite(left_arm_1, -rainArm1RaiseSpeed*dirFactor);
	
					if(facingLeft){
						if(left_arm_1.transform.rotation.z <= (arm1TopRotation*dirFactor)){
							forceRotation(left_arm_1, arm1TopRotation*dirFactor);
							doneLeftArm1 = true;
						}				
					}else{
						if(left_arm_1.transform.rotation.z >= (arm1TopRotation*dirFactor)){
							forceRotation(left_arm_1, arm1TopRotation*dirFactor);
							doneLeftArm1 = true;
						}				
					}
				}

				if(!doneRightArm1){				
					rotateSprite(right_arm_1, -rainArm1RaiseSpeed*dirFactor);

					if(facingLeft){
						if(right_arm_1.transform.rotation.z <= arm1TopRotation*dirFactor){
							forceRotation(right_arm_1, arm1TopRotation*dirFactor);
							doneRightArm1 = true;
						}
					}else{
						if(right_arm_1.transform.rotation.z >= arm1TopRotation*dirFactor){
							forceRotation(right_arm_1, arm1TopRotation*dirFactor);
							doneRightArm1 = true;
						}				
					}
				}
			}			
		}

		// handle falling
		if(status == FALLING){
			// First FALLING frame: the eyes close and every part but body is unparented, while
			// head stays on body. Gravity turns on with a random kick, and the parts move to the
			// checkpoint layer, which now collides with ground. All done flags clear for the
			// reform.
			if(initFlag){
				// eyes should always be closed while falling
				if(hasOpenedEyes){
					head.SetSprite(eyesClosedSpriteName);
					hasOpenedEyes = false;
				}

				// detach parts, raise gravity flag, toggle ground collisions on, toggle layer for falling
				detachParts();
				toggleGravity(true);
				toggleGroundCollisions(true);
				toggleLayer(MainScript.LAYER_CHECKPOINT);

				resetDoneFlags();

				initFlag = false;

				// if we're on the last level, just die after falling
				if(level == 4){
					// Level 4 skips reforming and goes straight to DYING with its parts still
					// under gravity.
					initFlag = true;
					status = DYING;
				}
				return;
			}else{
				// after falling a bit, start reforming
				if((currentTime-timeFell) > timeTilReform){
					// if this is our first time reforming, setup stuff
					if(initFlag2){
						// Once per fall, after timeTilReform seconds (8 in a normal run), ground
						// collisions and gravity turn off, which freezes every rigidbody. The
						// parts' current positions become the lerp starts.
						toggleGroundCollisions(false);
						toggleGravity(false);
						initReform();
						initFlag2 = false;
					}

					// update the rot speed
					currentReformRotSpeed += .05f*Time.deltaTime;
					// The slerp factor grows by 0.05 per second and is capped at 1.
					if(currentReformRotSpeed > 1f){
						currentReformRotSpeed = 1f;
					}

					// reform each body part if it's not done
					reformPart(body, levelStartBodyY, levelStartBodyX, startBodyRot, ref doneBody, ref doneBody_Rot, reformStartBody);
					// Each target is the reform spot plus the part's rest local offsets summed
					// along its parent chain, with x offsets mirrored by dirFactor. Example: tail
					// goes to x = levelStartBodyX + (startTailRX + startMidRX) * dirFactor and y =
					// levelStartBodyY + startMidRH + startTailRH.
					reformPart(mid, levelStartBodyY+startMidRH, levelStartBodyX+startMidRX*dirFactor, startMidRot, ref doneMid, ref doneMid_Rot, reformStartMid);
					reformPart(tail, levelStartBodyY+startMidRH+startTailRH, levelStartBodyX+(startTailRX+startMidRX)*dirFactor, startTailRot, ref doneTail, ref doneTail_Rot, reformStartTail);
					reformPart(right_arm_1, levelStartBodyY+startRightArm1RH, levelStartBodyX+startRightArm1RX*dirFactor, startRightArm1Rot, ref doneRightArm1, ref doneRightArm1_Rot, reformStartRightArm1);
					reformPart(right_arm_2, levelStartBodyY+startRightArm1RH+startRightArm2RH, levelStartBodyX+(startRightArm1RX+startRightArm2RX)*dirFactor, startRightArm2Rot, ref doneRightArm2, ref doneRightArm2_Rot, reformStartRightArm2);
					reformPart(left_arm_1, levelStartBodyY+startLeftArm1RH, levelStartBodyX+startLeftArm1RX*dirFactor, startLeftArm1Rot, ref doneLeftArm1, ref doneLeftArm1_Rot, reformStartLeftArm1);
					reformPart(left_arm_2, levelStartBodyY+startLeftArm1RH+startLeftArm2RH, levelStartBodyX+(startLeftArm1RX+startLeftArm2RX)*dirFactor, startLeftArm2Rot, ref doneLeftArm2, ref doneLeftArm2_Rot, reformStartLeftArm2);
					reformPart(left_hand, levelStartBodyY+startLeftArm1RH+startLeftArm2RH+startLeftHandRH, levelStartBodyX+(startLeftArm1RX+startLeftArm2RX+startLeftHandRX)*dirFactor, startLeftHandRot, ref doneLeftHand, ref doneLeftHand_Rot, reformStartLeftHand);
					reformPart(right_hand, levelStartBodyY+startRightArm1RH+startRightArm2RH+startRightHandRH, levelStartBodyX+(startRightArm1RX+startRightArm2RX+startRightHandRX)*dirFactor, startRightHandRot, ref doneRightHand, ref doneRightHand_Rot, reformStartRightHand);

					// if we're done reforming all the parts, yay
					if(doneAllParts() && doneAllRots()){
						// When every part is placed and turned, the hierarchy is rebuilt first so
						// the children move with body when setParts repositions it. Then the next
						// level loads, the parts return to the death layer with colliders on, and
						// DORMANT waits for the player.
						resetDoneFlags();
						attachParts();
						setParts();
						initNextLevel();
						toggleLayer(MainScript.LAYER_DEATH);
						enableAllColliders();
						status = DORMANT;
					}
				}
			}
		}

		// handle dying
		if(status == DYING){
			// One-time DYING setup that clears the done flags so sink can reuse them.
			if(initFlag){
				resetDoneFlags();
				initFlag = false;
			}
				
			// kill hue if we hit lava
			if(this.hue.transform.position.y <= lavaLevel){
				// The player is killed whenever their y is at or below lavaLevel during DYING.
				this.hue.kill();		
			}
				
			// The flash toggles at most once per flashTime (0.05 s), and every part applies the
			// same toggle in this frame.
			bool shouldFlashThisFrame = false;
			if(currentTime-lastFlashedTime > flashTime){
				shouldFlashThisFrame = true;
				lastFlashedTime = currentTime;
				flashFirstSprite = !flashFirstSprite;
			}

			// Each part falls under physics until it reaches its own start height above the lava:
			// 20 for body, 12 for mid and tail, 8 for the arms, 6 for the hands.
			sink(body, lavaLevel+20f, ref doneBody, bodySpriteName1, bodySpriteName2, shouldFlashThisFrame);
			sink(mid, lavaLevel+12f, ref doneMid, midSpriteName1, midSpriteName2, shouldFlashThisFrame);
			sink(tail, lavaLevel+12f, ref doneTail, tailSpriteName1, tailSpriteName2, shouldFlashThisFrame);
			sink(left_arm_1, lavaLevel+8f, ref doneLeftArm1, arm1SpriteName1, arm1SpriteName2, shouldFlashThisFrame);
			sink(left_arm_2, lavaLevel+8f, ref doneLeftArm2, arm2SpriteName1, arm2SpriteName2, shouldFlashThisFrame);
			sink(right_arm_1, lavaLevel+8f, ref doneRightArm1, arm1SpriteName1, arm1SpriteName2, shouldFlashThisFrame);
			sink(right_arm_2, lavaLevel+8f, ref doneRightArm2, arm2SpriteName1, arm2SpriteName2, shouldFlashThisFrame);
			sink(right_hand, lavaLevel+6f, ref doneRightHand, handSpriteName1, handSpriteName2, shouldFlashThisFrame);
			sink(left_hand, lavaLevel+6f, ref doneLeftHand, handSpriteName1, handSpriteName2, shouldFlashThisFrame);
		}
	}

	/// <summary>
	/// Two phases per part. While the part falls, the first frame at or below startHeight makes its
	/// rigidbody kinematic and frozen and sets doneFlag. After that the part moves down in world
	/// space at lavaSinkSpeed, flashing between its two sprite names, until it is 90 below
	/// startHeight. Example for body: frozen at 724, it sinks to 634 at 5 per second, taking 18 s.
	/// </summary>
	private void sink(tk2dSprite sprite, float startHeight, ref bool doneFlag, string sprite1Name, string sprite2Name, bool shouldFlash){
		if(!doneFlag){
			if(sprite.transform.position.y <= startHeight){
				sprite.GetComponent<Rigidbody>().isKinematic = true;
				sprite.GetComponent<Rigidbody>().useGravity = false;		
				sprite.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotation;
				doneFlag = true;
				return;
			}
		}else{
			if(sprite.transform.position.y <= (startHeight-90)){
				return;
			}

			// handle alternating sprites
			if(shouldFlash){
				if(flashFirstSprite){
					sprite.SetSprite(sprite2Name);
				}else{
					sprite.SetSprite(sprite1Name);
				}
			}
			
			// sink
			sprite.transform.Translate(Vector3.down*lavaSinkSpeed*Time.deltaTime,Space.World);		
		}
	}

	/// <summary>
	/// Records each part's world x and y and the reform start time. reformPartMove lerps from these
	/// fixed starts, so the motion is linear in time and ends after reformTimeTo seconds.
	/// </summary>
	private void initReform(){
		reformStartBody = new Vector2(body.transform.position.x, body.transform.position.y);
		reformStartMid = new Vector2(mid.transform.position.x, mid.transform.position.y);
		reformStartTail = new Vector2(tail.transform.position.x, tail.transform.position.y);
		reformStartLeftArm1 = new Vector2(left_arm_1.transform.position.x, left_arm_1.transform.position.y);
		reformStartLeftArm2 = new Vector2(left_arm_2.transform.position.x, left_arm_2.transform.position.y);
		reformStartRightArm1 = new Vector2(right_arm_1.transform.position.x, right_arm_1.transform.position.y);
		reformStartRightArm2 = new Vector2(right_arm_2.transform.position.x, right_arm_2.transform.position.y);
		reformStartRightHand = new Vector2(right_hand.transform.position.x, right_hand.transform.position.y);
		reformStartLeftHand = new Vector2(left_hand.transform.position.x, left_hand.transform.position.y);

		// set start time
		reformStartTime = Time.time;
	}

	// sets all sprites to their proper locations
	private void setParts(){
		// Moves the root to the reform spot and puts body back at its saved local offset. Children
		// follow because attachParts has already run.
		this.transform.position = new Vector3(levelStartBodyX, levelStartBodyY, this.transform.position.z);
		body.transform.localPosition = new Vector3 (startBodyRX, startBodyRH, body.transform.localPosition.z);
	}

	/// <summary>
	/// True only when all nine parts have finished turning. Head has no rotation flag and is not
	/// checked.
	/// </summary>
	private bool doneAllRots(){
		return doneBody_Rot && doneTail_Rot && doneRightArm1_Rot && doneRightArm2_Rot && doneLeftArm1_Rot && doneLeftArm2_Rot && doneLeftHand_Rot && doneRightHand_Rot && doneMid_Rot;
	}
	private bool doneAllParts(){
		return doneBody && doneTail && doneRightArm1 && doneRightArm2 && doneLeftArm1 && doneLeftArm2 && doneLeftHand && doneRightHand && doneMid;
	}
	/// <summary>
	/// Clears every position and rotation flag, including doneHead, which nothing else in this
	/// class reads.
	/// </summary>
	private void resetDoneFlags(){
		doneRightArm1 = false;
		doneRightArm2 = false;
		doneLeftArm1 = false;
		doneLeftArm2 = false;
		doneLeftHand = false;
		doneRightHand = false;
		doneBody = false;
		doneHead = false;
		doneTail = false;
		doneMid = false;
		doneRightArm1_Rot = false;
		doneRightArm2_Rot = false;
		doneLeftArm1_Rot = false;
		doneLeftArm2_Rot = false;
		doneLeftHand_Rot = false;
		doneRightHand_Rot = false;
		doneBody_Rot = false;
		doneTail_Rot = false;
		doneMid_Rot = false;
	}
	/// <summary>
	/// Moves and turns one part independently. Each half stops updating once its own flag is set.
	/// </summary>
	private void reformPart(tk2dSprite sprite, float toY, float toX, Quaternion toRot, ref bool doneFlag, ref bool doneFlagRot, Vector2 fromLoc){

		if(!doneFlag){
			// move position
			reformPartMove(sprite,toY,toX,ref doneFlag, fromLoc);
		}
		if(!doneFlagRot){
			// rotate
			reformPartRotate(sprite, toRot, ref doneFlagRot);
		}
	}
	private void reformPartMove(tk2dSprite sprite, float toY, float toX, ref bool doneFlag, Vector2 fromLoc){
		// move part
		Vector3 to = new Vector3(toX, toY, sprite.transform.position.z);
		// The lerp factor is time since reformStartTime divided by reformTimeTo, and Vector3.Lerp
		// clamps it at 1. Example with 2 s: one second in, the part is halfway. The part keeps its
		// own z.
		sprite.transform.position = Vector3.Lerp(new Vector3(fromLoc.x, fromLoc.y, sprite.transform.position.z), to, (Time.time-reformStartTime)/reformTimeTo);

		// if we're almost there, snap to spot
		if(Vector3.Distance(sprite.transform.position, to) <= reformFudge){
			// Within reformFudge of the target, the part snaps to it and is marked done.
			doneFlag = true;
			sprite.transform.position = to;
		}
	}
	private void reformPartRotate(tk2dSprite sprite, Quaternion toRot, ref bool doneFlag){

		// if rotating the body itself
		if(sprite == this.body){
			// Body is turned in world space to match the world rotation saved for it; other parts
			// use local rotation. A part is done when its z Euler angle is within 0.03 degrees of
			// the target.
			sprite.transform.rotation = Quaternion.Slerp(sprite.transform.rotation, toRot, currentReformRotSpeed);
			if(Mathf.Abs(sprite.transform.rotation.eulerAngles.z-toRot.eulerAngles.z) <= .03f){
				sprite.transform.rotation = toRot;
				doneFlag = true;
			}
		}else{
			sprite.transform.localRotation = Quaternion.Slerp(sprite.transform.localRotation, toRot, currentReformRotSpeed);
			if(Mathf.Abs(sprite.transform.localRotation.eulerAngles.z-toRot.eulerAngles.z) <= .03f){
				sprite.transform.localRotation = toRot;
				doneFlag = true;
			}
		}
	}

	/// <summary>
	/// Puts every part, the head and this object on one layer. The byte argument widens to the int
	/// that layer takes.
	/// </summary>
	private void toggleLayer(byte layer){
		foreach(tk2dSprite sp in bodyparts){
			sp.gameObject.layer = layer;
		}
		head.gameObject.layer = layer;
		this.gameObject.layer = layer;
	}

	private void triggerStaticSpikes(){
		// find the correct list and go thru
		System.Collections.ArrayList blockList = staticBlockSets[level];

		// Touches every block in the static set for the current level.
		foreach(MovingSpikeBlockScript sBlock in blockList){
			sBlock.touch();
		}
	}

	/// <summary>
	/// Notices every spike whose iteration matches spikeIterator, then advances the iterator and
	/// wraps it to 0 at levelNumCeilingSpikes. RAINING reads that wrap to 0 as its last wave.
	/// </summary>
	private void sendFallingSpikes(){
        foreach (IceBossFallingSpikeScript spike in fallingSpikeSets[level])
        {
            if (spike.iteration == spikeIterator)
            {
                spike.notice();
            }
        }
		spikeIterator++;
		if(spikeIterator >= levelNumCeilingSpikes){
			spikeIterator = 0;
		}
	}

    /// <summary>
    /// Spawns two floor-spike sets at levelSpikeY, one on each side of the boss. Facing left, the
    /// left set starts 16 left of the left hand and the right set 16 right of body. After flipBoss
    /// the left hand is on the right side, so facing right the two roles swap.
    /// </summary>
    private void sendFloorSpikes()
    {
        Vector3 spawnLeft;
        Vector3 spawnRight;
        if (facingLeft)
        {
            spawnLeft = new Vector3(left_hand.transform.position.x - firstSpikeOffsetLeft, levelSpikeY, this.transform.position.z);
            spawnRight = new Vector3(body.transform.position.x + firstSpikeOffsetLeft, levelSpikeY, this.transform.position.z);
        }
        else
        {
            spawnLeft = new Vector3(body.transform.position.x - firstSpikeOffsetLeft, levelSpikeY, this.transform.position.z);
            spawnRight = new Vector3(left_hand.transform.position.x + firstSpikeOffsetLeft, levelSpikeY, this.transform.position.z);
        }
			
		// create the left spike set
		IceBossFloorSpike leftInstance = Instantiate(floorSpike, spawnLeft, this.transform.rotation);
		leftInstance.numSpikes = levelNumFloorSpikes;
		leftInstance.raiseSpeed = 200f;
		leftInstance.spawnNextTime = level1SpikeSpawnSpeed;
        leftInstance.goingLeft = true;
        leftInstance.goingUp = true;
		leftInstance.raiseHeight = spikeRaiseHeight;
		leftInstance.minOrMaxX = levelSpikeMinX;
		leftInstance.nextSpikeX = levelSpikeNextX;
			
		// create the right spike set
		IceBossFloorSpike rightInstance = Instantiate(floorSpike, spawnRight, this.transform.rotation);
		rightInstance.numSpikes = levelNumFloorSpikes;
		rightInstance.raiseSpeed = 200f;
		rightInstance.goingLeft = false;
		rightInstance.spawnNextTime = level1SpikeSpawnSpeed;
        rightInstance.goingUp = true;
		rightInstance.raiseHeight = spikeRaiseHeight;
		rightInstance.minOrMaxX = levelSpikeMaxX;
		rightInstance.nextSpikeX = levelSpikeNextX;

	}

	// sorry boss
	private void flipBoss(){
		// helper flips pass this
		body.FlipX = !body.FlipX;
		// Body is only flipped, not moved, because it is the pivot. Each child has its local x
		// negated, and since that x is relative to its parent, the whole arm and tail chains
		// mirror about the body.
		moveAndFlipSprite(head);
		moveAndFlipSprite(left_arm_1);
		moveAndFlipSprite(left_arm_2);
		moveAndFlipSprite(right_arm_1);
		moveAndFlipSprite(right_arm_2);
		moveAndFlipSprite(left_hand);
		moveAndFlipSprite(right_hand);
		moveAndFlipSprite(mid);
		moveAndFlipSprite(tail);
	}

	// general idea is that it flips the sprite and also adjusts it to correct side of body
	// if flipping would move weird we move it back relative to body
	private void moveAndFlipSprite(tk2dSprite sp){
		// all relative sprites can be flipped, only need to translate over
		sp.FlipX = !sp.FlipX;
		// Mirrors the part's offset across its parent's x axis and keeps y and z.
		sp.transform.localPosition = new Vector3(-1f*sp.transform.localPosition.x, sp.transform.localPosition.y, sp.transform.localPosition.z);
	}

	private void assignChargeLoc(){
		// Aims at the player's current position, then either replaces x with the fall point or
		// clamps x to the level's range. Example on level 1: a player at x 300 gives a target of
		// 448, and one at 1700 gives 1608, since 1700 does not pass the 1792 trigger.
		chargeToLoc = hue.gameObject.transform.position;
		
		bool shouldFallNow = false;
		// Fall direction alternates by level. On levels 1 and 3 the player must be right of the
		// trigger x; on level 2, left of it. Level 4 has no trigger and falls whenever the level
		// has melted.
		if (level == 1 || level == 3) {
			if(chargeToLoc.x > levelFallTriggerX){
				shouldFallNow = true;
			}
		} else {
			if (chargeToLoc.x < levelFallTriggerX) {
				shouldFallNow = true;
			}
		}

		// if we are in-position and the level melted and we're where we should be, plan fall
		if ((levelHasMelted && (shouldFallNow || level == 4)) || debugSpeedRun) {
			// A planned fall keeps the player's y, but x becomes levelFallX, which on level 1
			// (1784) lies beyond the clamp range. moveToFall then steers the next arrival into
			// RAINING.
			chargeToLoc = new Vector3 (levelFallX, chargeToLoc.y, chargeToLoc.z);
			moveToFall = true;
		} else {

			// Without a fall, the target x is clamped to levelXMin and levelXMax.
			if(chargeToLoc.x < levelXMin){
				chargeToLoc = new Vector3(levelXMin, chargeToLoc.y, chargeToLoc.z);
			}
			if(chargeToLoc.x > levelXMax){
				chargeToLoc = new Vector3(levelXMax, chargeToLoc.y, chargeToLoc.z);
			}
		}
	}

	// loop thru all sprites, set their colliders enabled flag to true
	public void enableAllColliders(){
		// Covers every part in bodyparts, body included. Head is not in the array.
		foreach(tk2dSprite sp in bodyparts){
			sp.GetComponent<Collider>().enabled = true;
		}
		this.body.gameObject.GetComponent<Collider>().enabled = true;
	}

	// loop thru all sprites, set their colliders enabled flag to false
	public void disableAllColliders(){
		foreach(tk2dSprite sp in bodyparts){
			sp.GetComponent<Collider>().enabled = false;
		}	
		this.body.gameObject.GetComponent<Collider>().enabled = false;
	}

	// the difference in rotating and forcing rotation
	// forcing rotation doesn't use deltaTime, so it should be used when snapping rotation
	private void forceRotation(tk2dSprite sp, float rot){
		// Only the z component is replaced; x, y and w keep their old values. The targets passed
		// in are therefore quaternion components, not angles.
		sp.transform.rotation = new Quaternion(sp.transform.rotation.x,sp.transform.rotation.y,rot,sp.transform.rotation.w);
	}

	/// <summary>
	/// Turns about local z by rot degrees per second, scaled by this frame's deltaTime. The sign of
	/// rot sets the direction.
	/// </summary>
	private void rotateSprite(tk2dSprite sp, float rot){
		sp.transform.Rotate(0f,0f,Time.deltaTime*rot,Space.Self);
	}

	/// <summary>
	/// Called when a stomp begins. fireOff undoes both effects when the stomp sequence ends.
	/// </summary>
	private void fireOn(){
		ParticleSystem.EmissionModule em = fireEffect.emission;
		em.enabled = true;
		fireObj.GetComponent<Collider> ().enabled = true;
	}

	private void fireOff(){
		ParticleSystem.EmissionModule em = fireEffect.emission;
		em.enabled = false;
		fireObj.GetComponent<Collider> ().enabled = false;
	}

	/// <summary>
	/// Builds the chains: head, mid and both arm1s under body, arm2 under arm1, hand under arm2,
	/// and tail under mid. Assigning transform.parent keeps each part's world position, so this can
	/// run after reforming without moving anything.
	/// </summary>
	private void attachParts(){
		head.transform.parent = body.transform;
		mid.transform.parent = body.transform;

		left_arm_1.transform.parent = body.transform;
		right_arm_1.transform.parent = body.transform;

		left_arm_2.transform.parent = left_arm_1.transform;
		right_arm_2.transform.parent = right_arm_1.transform;

		left_hand.transform.parent = left_arm_2.transform;

		tail.transform.parent = mid.transform;
		right_hand.transform.parent = right_arm_2.transform;
	}

	/// <summary>
	/// Unparents all parts but body, which stays under this object. Head is not in bodyparts and
	/// remains on body.
	/// </summary>
	private void detachParts(){
		foreach(tk2dSprite sp in bodyparts){
			if(sp != this.body){
				sp.transform.parent = null;
			}
		}
	}

	/// <summary>
	/// IgnoreLayerCollision is a global setting for the layer pair, so it affects every object on
	/// those two layers, not only the boss.
	/// </summary>
	private void toggleGroundCollisions(bool enable){
		if(enable){
			Physics.IgnoreLayerCollision(MainScript.LAYER_GROUND, MainScript.LAYER_CHECKPOINT, false);
		}else{
			Physics.IgnoreLayerCollision(MainScript.LAYER_GROUND, MainScript.LAYER_CHECKPOINT, true);
		}
	}

	/// <summary>
	/// Only parts that have a rigidbody are changed. Turning gravity on also applies the random
	/// kick and limits motion to the x-y plane with z rotation.
	/// </summary>
	private void toggleGravity(bool enable){
		foreach(tk2dSprite sp in bodyparts){
			if(sp.GetComponent<Rigidbody>()){
				sp.GetComponent<Rigidbody>().useGravity = enable;
				if(enable){

					// boost out of reality
					float forceX = fallExplodeFactor*(Random.value*2f-1f)*fallExplodeMagnitude;
					sp.GetComponent<Rigidbody>().AddForce(forceX, 0f, 0f);
					float torque = fallExplodeRotFactor*(Random.value*2f-1f)*fallExplodeRotMagnitude;
					if(sp == body){
						torque *= fallExplodeRotFactorBody;
					}
					if(sp == mid || sp == tail){
						torque *= fallExplodeRotFactorMidTail;
					}
					sp.GetComponent<Rigidbody>().AddTorque(Vector3.forward*torque);
					// Frees x, y and z rotation about z, while z position and x and y rotation
					// stay locked, so the pieces tumble flat.
					sp.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;			
				}else{
					// FreezeAll holds the parts still under physics while the script moves them
					// directly.
					sp.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;	
				}
			}
		}
	}

	/// <summary>
	/// Sets drag, mass and angular drag on every part that has a rigidbody.
	/// </summary>
	private void initRigidBodies(){
		foreach(tk2dSprite sp in bodyparts){
			if(sp.GetComponent<Rigidbody>()){
				sp.GetComponent<Rigidbody>().drag = rbDrag;
				sp.GetComponent<Rigidbody>().mass = rbMass;
				sp.GetComponent<Rigidbody>().angularDrag = rbAngularDrag;		
			}
		}
	}

	/// <summary>
	/// Runs after each reform. It resets per-level progress and timers, then copies the levelN
	/// values over the active fields. There is no level 1 branch, because level 1's values are the
	/// field initializers.
	/// </summary>
	private void initNextLevel(){
		level++;
		spikeIterator = 0;
		hasRainShaked = false;
		raisingHand = true;
		doneGlide = false;
		doneRaining = false;
		timesPounded = 0;
		hasSetChargeLoc = false;
		initFlag = true;
		initFlag2 = true;
		currentNumRains = 0;
		isRaising = true;
		levelHasMelted = false;
		moveToFall = false;
		currentReformRotSpeed = 0;
		rainLastSpikeTime = -1;
		rainLastBlinkTime = -1;
		timeFell = -1;
		reformStartTime = -1;
		// set constants based on level
		if(level == 2){
			stageHeight = stage2Height;
			levelSpikeY = level2SpikeY;
			levelNumFloorSpikes = level2NumFloorSpikes;
			levelSpikeNextX = level2SpikeNextX;
			levelSpikeMinX = level2SpikeMinX;
			levelSpikeMaxX = level2SpikeMaxX;
			levelXMin = level2XMin;
			levelXMax = level2XMax;
			levelFallX = level2FallX;
			levelFallTriggerX = level2FallTriggerX;
			// The reform spot loaded here is the one used when level 2 ends, which is why it comes
			// from the level3 pair.
			levelStartBodyX = level3StartBodyX;
			levelStartBodyY = level3StartBodyY;
			chargeSpeed = level2ChargeSpeed;
			chargeAccel = level2AccelSpeed;
			poundTimes = level2poundTimes;
			levelNumCeilingSpikes = level2NumCeilingSpikes;
			chargeDecel = level2ChargeDecel;
			chargeDecelDistance = level2ChargeDecelDistance;
			rainTimeBetweenSpikes = level2RainTimeBetweenSpikes;
			numRainsUntilPound = level2NumRainsUntilPound;
			stompRaiseHandSpeed = level2StompRaiseHandSpeed;
		}else if(level == 3){
			stageHeight = stage3Height;
			levelSpikeY = level3SpikeY;
			levelNumFloorSpikes = level3NumFloorSpikes;
			levelSpikeNextX = level3SpikeNextX;
			levelSpikeMinX = level3SpikeMinX;
			levelSpikeMaxX = level3SpikeMaxX;
			levelXMin = level3XMin;
			levelXMax = level3XMax;
			levelFallX = level3FallX;
			levelFallTriggerX = level3FallTriggerX;
			// Likewise, level 3 loads the spot used when it ends, taken from the level4 pair.
			levelStartBodyX = level4StartBodyX;
			levelStartBodyY = level4StartBodyY;
			chargeSpeed = level3ChargeSpeed;
			chargeAccel = level3AccelSpeed;
			poundTimes = level3poundTimes;
			levelNumCeilingSpikes = level3NumCeilingSpikes;
			chargeDecel = level3ChargeDecel;
			chargeDecelDistance = level3ChargeDecelDistance;
			rainTimeBetweenSpikes = level3RainTimeBetweenSpikes;
			numRainsUntilPound = level3NumRainsUntilPound;
			stompRaiseHandSpeed = level3StompRaiseHandSpeed;
		}else if(level == 4){
			stageHeight = stage4Height;
			levelSpikeY = level4SpikeY;
			levelNumFloorSpikes = level4NumFloorSpikes;
			levelSpikeNextX = level4SpikeNextX;
			levelSpikeMinX = level4SpikeMinX;
			levelSpikeMaxX = level4SpikeMaxX;
			levelXMin = level4XMin;
			levelXMax = level4XMax;
			levelFallX = level4FallX;
			// no levelFallTriggerX for last level, can't fall
			chargeSpeed = level4ChargeSpeed;
			// levelFallTriggerX keeps level 3's 1728, but assignChargeLoc ignores it on level 4.
			chargeAccel = level4AccelSpeed;
			poundTimes = level4poundTimes;
			levelNumCeilingSpikes = level4NumCeilingSpikes;
			chargeDecel = level4ChargeDecel;
			chargeDecelDistance = level4ChargeDecelDistance;
			rainTimeBetweenSpikes = level4RainTimeBetweenSpikes;
			numRainsUntilPound = level4NumRainsUntilPound;
			stompRaiseHandSpeed = level4StompRaiseHandSpeed;
		}
	}
}
