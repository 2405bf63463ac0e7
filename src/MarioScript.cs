/*
 * Drives a 2D platformer player frame by frame. Update reads input, integrates horizontal speed
 * and a parabolic vertical arc, checks both against ground, one-way platform and ceiling geometry
 * with pairs of raycasts, and then picks an animation through ProcessAnimations. Portal travel,
 * level exit, bubbles, sleeping and death take over Update early and return before normal
 * movement. Trigger callbacks and public methods such as kill, fire, chill and freeze only set
 * flags and timers that the next Update acts on. Death runs as a chain of animation-completed
 * callbacks: kill sets isDead, ProcessAnimations plays Death with RespawnPlayer attached, that
 * sets isRespawning so Respawn plays, and DoneRespawningPlayer finally re-enables the collider.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System;

public class MarioScript : MonoBehaviour {	
	/// <summary>
	/// Length used for every raycast. The "nothing found" value for nearest-hit distances is this
	/// minus 48, i.e. 9952, so any real hit within range beats it.
	/// </summary>
	public static readonly int RAYCAST_MAX_DIST = 10000;
	private RaycastHit rayHit;
	/// <summary>
	/// Vertical offsets from the body centre for the two horizontal rays (15 down, 3 up) and
	/// horizontal offsets for the two vertical rays (11 each side). They are built from the
	/// matching *Val fields in Start, and again in Update when debugInitOffsets is set.
	/// </summary>
	private Vector3 hBotOffset;
	private Vector3 hTopOffset;
	private Vector3 vLeftOffset;
	private Vector3 vRightOffset;
	/// <summary>
	/// When set in the inspector, the next Update rebuilds the four ray offsets from their *Val
	/// fields and clears the flag, so tuned values apply without restarting.
	/// </summary>
	public bool debugInitOffsets;
	
	/// <summary>
	/// jumpVertInit and vertDecel define the current vertical arc. prevVert is the current vertical
	/// velocity, positive upward.
	/// </summary>
	float jumpVertInit;
	float vertDecel;
	public float prevVert;
	/// <summary>
	/// Signed horizontal speed in units per second, positive to the right. Accel clamps it to plus
	/// or minus speed.
	/// </summary>
	public float horzCurrent;
	float initialBaseSpeedVal;
	
	tk2dSpriteAnimator spriteAnimation;
	tk2dSprite sprite;
	Camera mainCamera;
	int mainCameraMask;
	Camera topCamera;
	int topCameraMask;
	CameraScript cameraScript;
	/// <summary>
	/// parentPlatform is the transform the player stands on and is parented to, so moving platforms
	/// carry the player. anchorPlatform is the parent held at Start and is restored as parent
	/// whenever airborne.
	/// </summary>
	public Transform parentPlatform;
	public Transform anchorPlatform;

	/// <summary>
	/// wallStickLeft records which side the wall is on. wallStickFall marks a stick that just ended
	/// and blocks re-sticking for wallStickReenableTime. wallStickTimer holds the time the current
	/// stick expires.
	/// </summary>
	bool wallStick;
	bool wallStickLeft;
	bool wallStickFall;
	float wallStickTimer;
	Vector3 startPosition;
	
	public bool inAir;
	public bool releasedJump;
	public bool isFalling;
	public bool printStartLoc;
	public bool onMineCart;
	private bool isFrozen;
	private bool onFire;
	private bool isRespawning;
	private bool isDead;
	private float chillRestoreSpeed;
	private float chillFactor;
	private ParticleSystem chillEffect;

	private ParticleSystem fireEffectRed;
	private ParticleSystem fireEffectGreen;
	private ParticleSystem fireEffectBlue;
	private ParticleSystem runningEffect;
	public float emittedDPTime = -1;
	public float emitDPTime = 1.75f;

	private float fireTimer;
	private bool collidingWithMonster;
	public GameObject hitMonster;
	private bool shouldFallThrough;
	float fallThroughY;
	
	/// <summary>
	/// Time.time captured once per normal Update, compared against wallStickLast and stored into
	/// lastGrounded.
	/// </summary>
	float timestamp;

	private float minecart_snap = 16f;
	private float minecartSpeedMod = 0.5f;
	private float minecartAccelMod = 0.5f;

	/// <summary>
	/// Axis magnitude above which checkFlip turns the sprite. It is far below the 0.2 used for
	/// running, so a slight tilt turns the player without running.
	/// </summary>
	private float horzFlipInputVal = 0.009f;
	public bool drawDebugRaycasts = true;
	private float wallStickDelayBetween = 0.1f;
	private float wallStickLast = -1;
	private float wallStickFloatMoveAway = 5f;
	private float wallStickDelay = 0.5f;
	public int fireColor = TorchScript.COLOR_RED;
	
	private float fallThroughNextDist = 32f;
	private GameObject replaySprite;
	
	/// <summary>
	/// A wall jump sets the boost to 2, and Update lowers it by 4 per second back to 1 (0.25 s),
	/// scaling baseSpeedVal meanwhile.
	/// </summary>
	private float wallJumpFactor = 2.0f;
	private float currentWallJumpFactor = 1.0f;
	private float wallJumpFactorDecel = 4.0f;

	/// <summary>
	/// Landing keeps jumpFudgeTimer at Time.time + 0.1 on every grounded frame, so pastJumpFudge
	/// stays true for 0.1 s after leaving a ledge. Jumping sets it to 0 to end that window at once.
	/// </summary>
	private float jumpFudgeDelay = 0.1f;
	private float jumpFudgeTimer;

	private MainScript mainScript;
	public bool isSleeping;
	public float scrollLockTimer = -1;
	public float scrollLockTime = 3.0f;

	private int orbit_count = 0;
	public bool isBossFight;

	private float wallStickEnableDelay = 0.05f;
    private float lastGrounded = -1;
    private float wallStickReenableTime = 0.7f;
    private float wallStickLastStuck = -1;
	
	public static GameObject junk;
	
	private Vector3 dev_respawn = Vector3.zero;

	private bool play_inair;
	
	/// <summary>
	/// Air-control multiplier eased by GetHorzFloat. It persists across frames, so air control
	/// changes gradually.
	/// </summary>
	private float floatHorzLerp = 1f;
	private float floatHorzFactor = 0.45f;
	private float floatMaxFallFactor = 0.25f;
	private float floatHorzLerpRate = 3f;

	/// <summary>
	/// Vertical axis value below which the stick counts as pressing down, for falling through
	/// platforms and for leaving bubbles.
	/// </summary>
	private float fallThroughDownPressFudge = -0.5f;
	public bool swimming = false;
	private float swimmingRate = 0.15f;
	
	private bool lock_player;
	/// <summary>
	/// 0 while playing, 1 while moving into the exit portal, 2 while waiting on the score screen, 3
	/// once the next level is scheduled.
	/// </summary>
	private int exit_level_state = 0;
	
	private AsyncOperation async;
	
	public TutorialPixieScript tutPix;

	private Vector3 portal_to_location = Vector3.zero;

	private bool inBubble = false;
	private bool lockBubble = false;
	private BubbleScript bubs;

	/// <summary>
	/// Placeholder until Start records the real z. That z is restored whenever the player is not on
	/// a minecart or lift.
	/// </summary>
	private float original_z = -999;

	private float mushroomPortTime = -1;
	private float mushroomPortDuration;
	private bool mushroomPorting = false;
	private float bubbleAbsorbPlusY = 4f;
    private bool mushroomPortInit = false;

	private PortalScript exit_portal;

	public bool godMode;
	
	private ParticleSystem smokeEffect;
	private GameObject showLevelTitle;
	private ParticleSystem puff;
	private Vector3 hub_teleport = Vector3.zero;
	
	/// <summary>
	/// The suicide button must be held this many seconds. timeStartedSuicide is pushed 100 s ahead
	/// in Start.
	/// </summary>
	private float timeToSuicide = 1f;
	public float timeStartedSuicide = 1000f;
	public bool isSuiciding;
	
	private bool world_hub;
	
	private ParticleSystem sparkles;
	private ParticleSystem death_particlesPurple;
	private ParticleSystem death_particlesBlue;
	private ParticleSystem death_particlesGreen;
	private ParticleSystem death_particlesRed;
	private ParticleSystem death_particlesWhite;
	private ParticleSystem death_particlesSomething;
	
	/// <summary>
	/// Pool of 30 afterimage sprites drawn while floating. A sprite colored Color.clear counts as
	/// free for reuse.
	/// </summary>
	private tk2dSprite[] float_sprites;
	private float float_sprite_timer;
	private float float_sprite_delay = 0.075f;
	
	/// <summary>
	/// Horizontal speed cap, recomputed each frame from baseSpeedVal. With baseSpeedVal 200 and
	/// turbo 1.7 it is 340.
	/// </summary>
	private float speed = 340f;
	float hBotOffsetVal = 15f;
	float hTopOffsetVal = 3f;
	float vLeftOffsetVal = 11f;
	float vRightOffsetVal = 11f;
	float horzDistanceCheck = 12f;
	
	/// <summary>
	/// Standing height: landing snaps the body centre to exactly 16 above ground. downFudge adds
	/// slack so float rounding does not make a grounded player start falling.
	/// </summary>
	float vertDownDistanceCheck = 16f;
	float downFudge = 0.0001f;
	float vertUpDistanceCheck = 4f;
	
	/// <summary>
	/// Velocity drops by 2 × decel per second. A normal jump starts at 750 upward and loses 1900
	/// per second, so it peaks after about 0.39 s at about 148 units.
	/// </summary>
	float jumpVertInitNormal = 750f;
	float vertDecelNormal = 950f;
	float vertDecelFactorNoJump = 3f;
	float vertDecelWall = 1.2f;
	float maxFallSpeed = 640f;
	float maxFallSpeedWallStick = 130f;
	
	/// <summary>
	/// Recomputed each frame in Update: 800 × 1.5 gives 1200 per second of acceleration.
	/// </summary>
	float accelVal = 350f;
	float horzDecelVal = 1600f;
	float baseAccelVal = 800f;
	float baseSpeedVal = 200f;
	
	/// <summary>
	/// Multiply acceleration when pushing against the current motion, more strongly in the air.
	/// </summary>
	float turnFactorGround = 3.0f;
	float turnFactorAir = 5.0f;

	float turboAccelFactor = 1.5f;
	float turboSpeedFactor = 1.7f;
	
	/// <summary>
	/// Runs before Start. It finds MainScript by object name (GetComponent throws if that object is
	/// absent), registers this as its player, and builds the effects and the afterimage pool.
	/// </summary>
	void Awake() {
		mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();
		mainScript.player = this;
		
		puff = ((GameObject)Instantiate(Resources.Load("HueWallPuffParticles"), transform.position, transform.rotation)).GetComponent<ParticleSystem>();

		// Static, so it is shared through the class. Each Awake replaces it with a new container
		// object.
		junk = new GameObject("Junk");

		// Sparkle trail sits as a child at local z +1. Its emission stays off until a spring
		// launch and is turned off again once the player stops rising.
		sparkles = ((GameObject)Instantiate(Resources.Load("Prefabs/SparkleTrailParticles"), transform.position, transform.rotation)).GetComponent<ParticleSystem>();
		sparkles.transform.parent = this.transform;
		sparkles.transform.localPosition = Vector3.forward;
		var emit = sparkles.emission;
		emit.enabled = false;
		
		// Death bursts are not parented, so they stay where the player died while the body moves
		// to the respawn point.
		death_particlesPurple = ((GameObject)Instantiate(Resources.Load("Prefabs/Hue/HueDeathParticleSystemPurple"))).GetComponent<ParticleSystem>();
		death_particlesBlue = ((GameObject)Instantiate(Resources.Load("Prefabs/Hue/HueDeathParticleSystemBlue"))).GetComponent<ParticleSystem>();
		death_particlesGreen = ((GameObject)Instantiate(Resources.Load("Prefabs/Hue/HueDeathParticleSystemGreen"))).GetComponent<ParticleSystem>();
		death_particlesRed = ((GameObject)Instantiate(Resources.Load("Prefabs/Hue/HueDeathParticleSystemRed"))).GetComponent<ParticleSystem>();
		death_particlesWhite = ((GameObject)Instantiate(Resources.Load("Prefabs/Hue/HueDeathParticleSystemWhite"))).GetComponent<ParticleSystem>();
		death_particlesSomething = ((GameObject)Instantiate(Resources.Load("Prefabs/Hue/HueDeathParticleSystemSomething"))).GetComponent<ParticleSystem>();
		
		// Every pooled sprite starts as Color.clear, which Update treats as free.
		float_sprites = new tk2dSprite[30];
		for (int i = 0; i < float_sprites.Length; i ++){
			float_sprites[i] = ((GameObject)Instantiate(Resources.Load("Prefabs/hue_float_sprite"))).GetComponent<tk2dSprite>();
			float_sprites[i].color = Color.clear;
			float_sprites[i].transform.parent = junk.transform;
		}
	}
	
	void Start() {
		// Pushes the suicide start far ahead, so no hold counts as elapsed before a real press
		// sets it.
		timeStartedSuicide = Time.time + 100;
		hBotOffset = new Vector3(0, hBotOffsetVal, 0);
		hTopOffset = new Vector3(0, hTopOffsetVal, 0);
		vLeftOffset = new Vector3(vLeftOffsetVal, 0, 0);
		vRightOffset = new Vector3(vRightOffsetVal, 0, 0);
		// Unboosted base speed. Update multiplies it by the wall-jump factor every frame.
		initialBaseSpeedVal = baseSpeedVal;
		
		chillEffect = ((GameObject)Instantiate(Resources.Load("Prefabs/Hue/ChilledEffectPrefab"))).GetComponent<ParticleSystem>();
		chillEffect.transform.parent = this.transform;
		chillEffect.transform.localPosition = new Vector3(0, 0, 0.1f);
		
		fireEffectRed = ((GameObject)Instantiate(Resources.Load("Prefabs/Hue/FireEffectPrefab_Red"))).GetComponent<ParticleSystem>();
		fireEffectRed.transform.parent = this.transform;
		fireEffectRed.transform.localPosition = new Vector3(0, 0, 0.1f);
		
		fireEffectGreen = ((GameObject)Instantiate(Resources.Load("Prefabs/Hue/FireEffectPrefab_Green"))).GetComponent<ParticleSystem>();
		fireEffectGreen.transform.parent = this.transform;
		fireEffectGreen.transform.localPosition = new Vector3(0, 0, 0.1f);
		
		fireEffectBlue = ((GameObject)Instantiate(Resources.Load("Prefabs/Hue/FireEffectPrefab_Blue"))).GetComponent<ParticleSystem>();
		fireEffectBlue.transform.parent = this.transform;
		fireEffectBlue.transform.localPosition = new Vector3(0, 0, 0.1f);
		
		smokeEffect = ((GameObject)Instantiate(Resources.Load("Prefabs/Hue/SmokeParticles"))).GetComponent<ParticleSystem>();
		smokeEffect.transform.parent = this.transform;
		smokeEffect.transform.localPosition = new Vector3(0, 0, 0.1f);
		var emit = smokeEffect.emission;
		emit.enabled = false;

        // Running dust sits at local y -16, the player's feet given the 16-unit standing height.
        // ProcessAnimations toggles its emission.
        runningEffect = ((GameObject)Instantiate(Resources.Load("Prefabs/Hue/RunningPurpleParticles"))).GetComponent<ParticleSystem>();
		runningEffect.transform.parent = this.transform;
		runningEffect.transform.localPosition = new Vector3(0, -16, 0);
		emit = runningEffect.emission;
		emit.enabled = false;
		runningEffect.Play();

		sprite = GetComponent<tk2dSprite>();
		spriteAnimation = GetComponent<tk2dSpriteAnimator>();
		
		mainCamera = MainScript.m_instance.mainCamera.GetComponent<Camera>();
		// Cached masks, restored whenever the player is not on a minecart or lift.
		mainCameraMask = mainCamera.cullingMask;
		topCamera = MainScript.m_instance.topCamera.GetComponent<Camera>();
		topCameraMask = topCamera.cullingMask;
		cameraScript = MainScript.m_instance.mainCamera;
		// Only a non-scrolling camera jumps straight to the player at start.
		if(!cameraScript.isScroll()){
			cameraScript.ForceToPosition(transform.position);
		}
		cameraScript.target = gameObject;
		anchorPlatform = transform.parent;
		wallStickTimer = Time.time;
		startPosition = transform.position;
		original_z = transform.position.z;
		
		if(printStartLoc){
			print("startLoc " + transform.position);
		}
		
		try {
			// If no object carries the ExitPortal tag, the lookup returns null and GetComponent
			// throws. The catch leaves exit_portal null.
			exit_portal = GameObject.FindGameObjectWithTag("ExitPortal").GetComponent<PortalScript>();
		}catch {
			
		}
        mainScript.PixelateReverse();
		
		// Turns on the horizontal wraparound in Update.
		if(SceneManager.GetActiveScene().name.Equals("World_hub")){
			world_hub = true;
		}
	}
	
	/// <summary>
	/// Runs on every physics step while overlapping, so touching a torch keeps refreshing the burn
	/// timer.
	/// </summary>
	void OnTriggerStay(Collider other) {
		if (other.gameObject.layer == MainScript.LAYER_CHECKPOINT) {
			// A burning torch lights the player, and a burning player lights the torch and
			// refreshes its own timer. The return skips the remaining checks for torch objects.
			// Frozen players ignore torches.
			if(!isFrozen && other.gameObject.name.Contains("Torch")){
				TorchScript t = other.gameObject.GetComponent<TorchScript>();
				float burnTime = t.hueBurnTime;
				if(t.IsBurning()){
					fire(burnTime, t.color);
				}
				if(onFire){
					t.Ignite();
					fire(burnTime, t.color);
				}
				return;
			}
			if(other.gameObject.name.Contains("Deflame")){
				fireOut();
			}
			if (other.gameObject.name.Contains ("GreyBlock")) {
				GreyBlockScript.touch (other.gameObject.GetComponent<GreyBlockScript> ());
			}
			if (other.gameObject.name.Contains ("Spring")) {
				
			}
		}
		// Water keeps swimming set while overlapping. DoneRespawningPlayer is where it is cleared.
		if (other.gameObject.layer == MainScript.LAYER_WATER) {
			swimming = true;
		}
	}
	
	/// <summary>
	/// Turns a layer index into its layer-mask bit, e.g. layer 8 gives 256.
	/// </summary>
	public static int mask(int layer) {
		return 1 << layer;
	}
	
	/// <summary>
	/// Builds a 32-character binary form, most significant bit first. For example, 5 gives 29 zeros
	/// followed by "101".
	/// </summary>
	private static string GetIntBinaryString(int n) {
		char[] b = new char[32];
		int pos = 31;
		int i = 0;
		while (i < 32){
		      if ((n & (1 << i)) != 0){
		         b[pos] = '1';
		      }
		      else{
		         b[pos] = '0';
		      }
		      pos--;
		      i++;
		}
		return new string(b);
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.gameObject.layer == MainScript.LAYER_WATER) {
			// The splash plays only on first entry, because swimming stays true while in water.
			// The splash object is destroyed after 1 s.
			if (!swimming) {
				GameObject splash = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Particles/SplashPrefab"), transform.position, transform.rotation);
				if (splash) {
					Destroy(splash, 1);
				}
			}
			swimming = true;
		}
		if (other.gameObject.layer == MainScript.LAYER_DEATH) {
			kill();
		}
		
		if (other.gameObject.layer == MainScript.LAYER_PIXIES && other.gameObject.name.Contains("SpitterProj")) {
			kill();
		}
		if(other.gameObject.layer == MainScript.LAYER_CHECKPOINT) {
			// A spring sets the same state as a jump but uses the springboard's launch speed and
			// turns the sparkle trail on. Zeroing jumpFudgeTimer ends the grounded window.
			if (other.gameObject.name.Contains("Spring")) {
				SpringboardScript sp = (SpringboardScript)other.gameObject.GetComponent("SpringboardScript");
				inAir = true;
				isFalling = false;
				play_inair = true;
				
				jumpFudgeTimer = 0;
				jumpVertInit = sp.springVal;
				vertDecel = vertDecelNormal;
				
				prevVert = jumpVertInit;
				sp.spring();
				
				var emit = sparkles.emission;
				emit.enabled = true;
			}
			// A checkpoint hit returns, so later checks for the same object are skipped.
			if (other.gameObject.name.Contains("Checkpoint") || other.gameObject.name.Contains("ScrollPoint")) {
				CheckpointScript c = (CheckpointScript)other.gameObject.GetComponent("CheckpointScript");
				if (c) {
					setCheckpoint(c);
					return;
				}
			}
			if (other.gameObject.name.Contains("TimedSwitch")) {
				if (other.gameObject.name.Contains("Skulls")) {
					TimedSwitchScriptSkulls t = (TimedSwitchScriptSkulls)other.gameObject.GetComponent("TimedSwitchScriptSkulls");
					t.activate();
					cameraScript.Shake(22,1);
					MainScript.PlaySound("TimedSwitch");
				} else {
					TimedSwitchScript t = (TimedSwitchScript)other.gameObject.GetComponent("TimedSwitchScript");
					t.activate();
					cameraScript.Shake(22,1);
					MainScript.PlaySound("TimedSwitch");
				}
			}
			if(other.gameObject.name.Contains("IceBossFire")){
				fire(IceBossScript.hueBurnTime, TorchScript.COLOR_BLUE);
			}
			if(other.gameObject.name.Contains("Deflame")){
				fireOut();
			}
		}
		
		// Only sets a flag. The next Update's monster check turns it into a kill.
		if (other.gameObject.layer == MainScript.LAYER_MONSTER) {
			collidingWithMonster = true;
			hitMonster = other.gameObject;
		}
	}
	
	/// <summary>
	/// While locked, the jump, float, action and suicide predicates return false and Update brakes
	/// horizontal speed. Direction inputs still read through.
	/// </summary>
	public void LockPlayer(){
		if(!lock_player){
			lock_player = true;
		}
	}
	
	public void UnlockPlayer(){
		if(lock_player){
			lock_player = false;
		}
	}
	
	/// <summary>
	/// Loads level_complete with activation held back. Unity stops such a load short of done, so
	/// the yield waits until allowSceneActivation is set on async.
	/// </summary>
	IEnumerator load_level_complete(){
		async = SceneManager.LoadSceneAsync("level_complete");
		async.allowSceneActivation = false;
		yield return async;
	}
	
	/// <summary>
	/// Runs in stages: debug offsets, hub wrap, fire tint, afterimages, then teleport, portal,
	/// exit, pause, sleep, blink, death, bubble, and finally normal movement. Each early return
	/// skips every later stage.
	/// </summary>
	void Update() {
		if(debugInitOffsets){
			hBotOffset = new Vector3(0, hBotOffsetVal, 0);
			hTopOffset = new Vector3(0, hTopOffsetVal, 0);
			vLeftOffset = new Vector3(vLeftOffsetVal, 0, 0);
			vRightOffset = new Vector3(vRightOffsetVal, 0, 0);
			print("init offsets");
			debugInitOffsets = false;
		}
		
		// Past 1646 the player lands at 326, and below 324 at 1644. Each landing spot sits two
		// units inside the opposite edge, so the wrap does not retrigger.
		if(world_hub){
			if(transform.position.x > 1646){
				transform.position = new Vector3(326, transform.position.y, transform.position.z);
			}
			else if(transform.position.x < 324){
				transform.position = new Vector3(1644, transform.position.y, transform.position.z);
			}
		}
		
		// Holding float puts out fire on every frame it is held.
		if (isPressingFloat()){
			fireOut();
		}
		
		if(onFire){
			if(fireColor == TorchScript.COLOR_RED){
				sprite.color = new Color(1f, 0.75f, 0.5f, 1f);
			}
			else if(fireColor == TorchScript.COLOR_BLUE){
				sprite.color = new Color(0.5f, 0.75f, 1f, 1f);
			}
			else if(fireColor == TorchScript.COLOR_GREEN){
				sprite.color = new Color(0.7f, 1f, 0.5f, 1f);
			}
		}else{
			sprite.color = Color.white;
		}
		
		// Visible afterimages fade by 0.5 alpha per second. A free one spawns at most every 0.075
		// s, because the first spawn pushes the shared timer past the rest of the loop. New ones
		// start at alpha 0.2, so they vanish in 0.4 s.
		foreach (tk2dSprite float_sprite in float_sprites) {
			if (float_sprite != null){
				if (float_sprite.color != Color.clear){
					Color c = float_sprite.color;
					c.a -= Time.deltaTime * 0.5f;
					if (c.a < 0){
						c = Color.clear;
					}
					float_sprite.color = c;
				}else{
					if (Time.time > float_sprite_timer && inAir && isPressingFloat()){
						float_sprite_timer = Time.time + float_sprite_delay;
						float_sprite.transform.position = transform.position;
						float_sprite.FlipX = sprite.FlipX;
						Color cc = Color.white;
						cc.a -= 0.8f;
						float_sprite.color = cc;
					}
				}
			}
		}
		
		// Eases 2.5 × dt of the remaining distance per frame and returns, so nothing else moves
		// the player while hub_teleport is non-zero.
		if(hub_teleport != Vector3.zero){
			if(!spriteAnimation.IsPlaying("Float")) {
				spriteAnimation.Play("Float");
			}
			transform.position = Vector3.Lerp(transform.position, hub_teleport, Time.deltaTime * 2.5f);
			return;
		}
		
		// Vector3.zero stands for "no portal". The first frame after PortalTo moves the player
		// (keeping z) and stops all motion. Later frames idle until portTime has passed since the
		// call.
		if(portal_to_location != Vector3.zero || mushroomPorting){
            if (mushroomPortInit)
            {
                transform.position = new Vector3(portal_to_location.x, portal_to_location.y, transform.position.z);
                portal_to_location = Vector3.zero;
                mushroomPortInit = false;
                inAir = false;
                isFalling = false;
                horzCurrent = 0;
                MainScript.StopSound("Run", true);
            }

			if(Time.time - mushroomPortTime < mushroomPortDuration){
				return;
			}
			mushroomPorting = false;
			return;
		}
		
		// Fall-through ends 32 units from where it began, or on landing. It is set later in the
		// frame, and that same frame's ground check ignores one-way platforms and makes the player
		// airborne, so the !inAir test here does not cancel it the next frame.
		if (shouldFallThrough) {
			if(Math.Abs(fallThroughY - transform.position.y) > fallThroughNextDist || !inAir){
				shouldFallThrough = false;
			}
		}
		
		if(exit_level_state > 0){
			if(!spriteAnimation.IsPlaying("Float")) {
				spriteAnimation.Play("Float");
			}
			if(exit_level_state == 1){
				if(!MainScript.m_instance.isDustLevel){
					// Each frame covers 2 × dt of the distance to the portal pivot. Within 8 units
					// it advances to the score screen.
					transform.position = Vector3.Lerp(transform.position, exit_portal.GetPivotPosition(), Time.deltaTime * 2f);
					if(Vector3.Distance(transform.position, exit_portal.GetPivotPosition()) < 8f){
						exit_level_state ++;
						GUIHandler.ShowScoreScreen();
					}
					// FlipX true means facing right (checkFlip sets it when pushing right), so
					// this keeps the sprite facing the pivot.
					sprite.FlipX = !(transform.position.x > exit_portal.GetPivotPosition().x);
				}else{
					// Dust levels skip the approach, and a dead player is hidden.
					if(isDead){
						GetComponent<Renderer>().enabled = false;
					}
					exit_level_state ++;
					GUIHandler.ShowScoreScreen();
				}
			}
			// Schedules LoadNextLevel 2 s after the score screen finishes. In state 3 the method
			// keeps returning here.
			if(exit_level_state == 2 && GUIHandler.ScoreScreenComplete()){
				GUIHandler.Hide();
				MainScript.PlaySound("Portal");
				mainScript.PixelateForward();
				Invoke("LoadNextLevel", 2f);
				exit_level_state ++;
			}
			return;
		}
		
		// Recomputed every frame from the current parent.
		onMineCart = false;
		if (parentPlatform != null) {
			if (parentPlatform.name.Contains("Minecart") || parentPlatform.name.Contains("Lift")) {
				if (parentPlatform.name.Contains("Minecart")) {
					MineCartScript m = (MineCartScript)parentPlatform.gameObject.GetComponent("MineCartScript");
					if (m) {
						m.touch();
					}
					onMineCart = true;
					// Keeps local x within plus or minus 16 of the cart and zeroes speed at the
					// edge, e.g. 18 becomes 16.
					if (transform.localPosition.x > minecart_snap) {
						transform.localPosition = new Vector3(minecart_snap, transform.localPosition.y, 0.1f);
						horzCurrent = 0;
					}
					if (transform.localPosition.x < -minecart_snap) {
						transform.localPosition = new Vector3(-minecart_snap, transform.localPosition.y, 0.1f);
						horzCurrent = 0;
					}
				}
				// Forces local z 0.1 on carts and lifts. The top camera then shows only the Shard
				// and AlwaysColor layers, and the main camera adds the Player layer.
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0.1f);
				topCamera.cullingMask = (1 << LayerMask.NameToLayer("Shard") | 1 << LayerMask.NameToLayer("AlwaysColor"));
				mainCamera.cullingMask |= (1 << LayerMask.NameToLayer("Player"));
			} else {
				topCamera.cullingMask = topCameraMask;
				mainCamera.cullingMask = mainCameraMask;
				if(original_z != transform.position.z){
					transform.position = new Vector3(transform.position.x, transform.position.y, original_z);	
				}
			}
		} else {
			topCamera.cullingMask = topCameraMask;
			mainCamera.cullingMask = mainCameraMask;
			if(original_z != transform.position.z){
				transform.position = new Vector3(transform.position.x, transform.position.y, original_z);	
			}
		}
		
		// Paused: stops after the platform and camera bookkeeping.
		if(Time.timeScale == 0){
			return;
		}
		
		if(isSleeping) {
			if(!spriteAnimation.IsPlaying("Sleeping")) {
				spriteAnimation.Play("Sleeping");
			}
			return;
		}
		
		// The player stays still until Blink ends.
		if(spriteAnimation.IsPlaying("Blink")) {
			return;
		}
		
		// While dead only animations run, and they drive the respawn chain.
		if(isDead) {
			ProcessAnimations();
			return;
		}

		// Boost decay: from 2 at dt 0.02 the factor becomes 1.92, making baseSpeedVal 384.
		currentWallJumpFactor -= wallJumpFactorDecel * Time.deltaTime;
		if(currentWallJumpFactor <= 1){
			currentWallJumpFactor = 1;
		}
        baseSpeedVal = initialBaseSpeedVal * currentWallJumpFactor;
		
		// The bubble parents the player and eases it to local (0, 4). Within 0.3 units it locks
		// in. Once locked, jump leaves the bubble; down plus jump leaves with inAir false, so the
		// ground check decides whether to fall.
		if(inBubble){
			if(bubs && !bubs.shouldPop()){
				transform.parent = bubs.transform;
				Vector3 posTo = new Vector3(0, bubbleAbsorbPlusY, transform.localPosition.z);
            	if (!lockBubble)
            	{
					if(!spriteAnimation.IsPlaying("Float")) {
						spriteAnimation.Play("Float");
					}
					transform.localPosition = Vector3.Lerp(transform.localPosition, posTo, Time.deltaTime * bubs.getAbsorbSpeed());
					if (Vector3.Distance(transform.localPosition, posTo) < 0.3f)
	                {
    	                lockBubble = true;
	                	bubs.lockIn();
	                }
                }else{
	                transform.localPosition = posTo;
					
					if(hasPressedJump()){
						if(Input.GetAxis("Vertical") < fallThroughDownPressFudge || isPressingDown()){
							MainScript.PlaySound("Jump");
							inAir = false;
							isFalling = false;
							releasedJump = false;
							if(spriteAnimation.IsPlaying("Jumping")){
								spriteAnimation.Play("Jumping");
							}
						}else{
							MainScript.PlaySound("Jump");
							jumpFudgeTimer = 0;
							if(spriteAnimation.IsPlaying("InAir")){
								spriteAnimation.Play("InAir");
							}
						}

						play_inair = true;

						lockBubble = false;
						inBubble = false;
						transform.parent = null;
						bubs.touch();
					}
            	}
			}else{
				// Popped or missing bubble: the player drops from rest. jumpVertInit 0 makes the
				// arc a pure fall.
				lockBubble = false;
				inBubble = false;
				jumpVertInit = 0;
				vertDecel = vertDecelNormal;
				prevVert = jumpVertInit;
				inAir = true;
				isFalling = true;
				releasedJump = false;
				transform.parent = null;
				if(spriteAnimation.IsPlaying("InAir")){
					spriteAnimation.Play("InAir");
				}
				var emit = sparkles.emission;
				emit.enabled = false;
			}
			return;
		}

		// Single time value used for this frame's wall-stick and grounded-window bookkeeping.
		timestamp = Time.time;
		
		// Down (axis below -0.5 or the button) plus held jump while grounded, or an action press
		// in any state, starts a fall-through, but only when standing on a one-way platform.
		if (((Input.GetAxis("Vertical") < fallThroughDownPressFudge || isPressingDown()) && isPressingJump() && !inAir) || hasPressedAction()){
			if (parentPlatform != null && parentPlatform.gameObject != null && parentPlatform.gameObject.layer == MainScript.LAYER_ONEWAYPLATFORM){
				fallThroughY = transform.position.y;
				shouldFallThrough = true;
			}
		}
		
		// Holding suicide for more than 1 s kills, except in scenes whose name contains "hub". In
		// dust hard mode the same path is forced once the time limit passes.
		if ((isPressingSuicide() && !SceneManager.GetActiveScene().name.Contains("hub")) || (mainScript.isDustLevel && mainScript.hardmode && Time.timeSinceLevelLoad > mainScript.dustHardTimeLimit)){
			if (!isDead && !isRespawning){
				if(isSuiciding){
					if(Time.time - timeStartedSuicide > timeToSuicide){
						kill();
						isSuiciding = false;
					}
				}else{
					MainScript.PlaySound("SuicideRiser");
					isSuiciding = true;
					timeStartedSuicide = Time.time;
				}
			}
		}else{
			isSuiciding = false;
			MainScript.StopSound("SuicideRiser");
		}
		
		if(isSuiciding){
			// Shake grows by 22 per second held, e.g. 0.5 s gives strength 11.
			cameraScript.Shake(22 * (Time.time - timeStartedSuicide),1);
		}
		
		if (collidingWithMonster) {
			kill();
			collidingWithMonster = false;
			return;
		}
		// Frozen or locked players brake. The input block below is skipped for them too.
		if (isFrozen || lock_player){
			DecelHorz(horzDecelVal);
		}
		// Shows the fire system for the current color and hides the other two. Red is the default
		// pick. The fire goes out once fireTimer passes.
		if (onFire){
			ParticleSystem fireEffect = fireEffectRed;
			
			if (fireColor == TorchScript.COLOR_RED){
				var emit = fireEffectGreen.emission;
				emit.enabled = false;
				emit = fireEffectBlue.emission;
				emit.enabled = false;
			}
			if (fireColor == TorchScript.COLOR_GREEN){
				fireEffect = fireEffectGreen;
				var emit = fireEffectRed.emission;
				emit.enabled = false;
				emit = fireEffectBlue.emission;
				emit.enabled = false;
			}
			if (fireColor == TorchScript.COLOR_BLUE){
				fireEffect = fireEffectBlue;
				var emit = fireEffectRed.emission;
				emit.enabled = false;
				emit = fireEffectGreen.emission;
				emit.enabled = false;
			}
			fireEffect.transform.localPosition = new Vector3(0, -6, 1);
			var emit2 = fireEffect.emission;
			emit2.enabled = true;
			if (!fireEffect.isPlaying){
				fireEffect.Play();
			}
			if (Time.time > fireTimer){
				fireOut();
			}
		}
		
		// Recomputed every frame: 1200 acceleration and, at base, a 340 cap.
		accelVal = baseAccelVal;
		speed = baseSpeedVal;
		
		accelVal = accelVal * turboAccelFactor;
		speed = speed * turboSpeedFactor;
		
		// Records the last frame inside the grounded window. Wall sticking needs 0.05 s since
		// then.
		if(pastJumpFudge()){
			lastGrounded = timestamp;
		}

		// Input is ignored while frozen, locked or stuck to a wall.
		if (!isFrozen && !lock_player && !wallStick) {
			checkFlip();
			if (inAir) {
				//in air! what to do...
			} else {
				//on the ground, what to do...
				if ((Math.Abs(Input.GetAxis("Horizontal")) > 0.2f || isPressingLeft() || isPressingRight()) && pastJumpFudge()) {
					//pressing a direction
					baseSpeedVal = initialBaseSpeedVal;
				} else {
					//not pressing a direction
					if (pastJumpFudge()) {
						// Braking on the ground also drops any leftover wall-jump boost.
						baseSpeedVal = initialBaseSpeedVal;
						DecelHorz(horzDecelVal);
					}
				}
			}

			// On the ground the stick must pass 0.2 to accelerate. Outside the grounded window,
			// any nonzero tilt accelerates.
			if (Math.Abs(Input.GetAxis("Horizontal")) > 0.2f || isPressingLeft() || isPressingRight() || (Input.GetAxis("Horizontal") != 0 && !pastJumpFudge())) {
				//are we moving in the opposite direction we're pushing, if so slow us
				float turnVal = 1f;
				float turnMultiplier = turnFactorGround;
				if (inAir) {
					turnMultiplier = turnFactorAir;
				}
				
				// Pushing against the motion multiplies acceleration. Moving right at 340 on the
				// ground and pushing left gives -1200 × 3 = -3600 per second, stopping in about
				// 0.09 s.
				if (Input.GetAxis("Horizontal") < 0 || isPressingLeft()) {
					turnVal = -1;
					if (horzCurrent > 0) {
						turnVal = -turnMultiplier;
					}
				} else {
					if (horzCurrent < 0) {
						turnVal = turnMultiplier;
					}
				}
				Accel(accelVal * turnVal);
				if (cameraScript.isScroll()) {
					cameraScript.scrollStart = true;
				}
			} else {
				//not going in any direction
				Accel(0);
			}
			
			// A jump is allowed within 0.1 s after leaving a ledge, or whenever not airborne. It
			// is suppressed while falling through, so down plus jump drops the player instead.
			if (hasPressedJump()) {
				if (pastJumpFudge() || !inAir) {
					if (!shouldFallThrough) {
						MainScript.PlaySound("Jump");
						//prevent double or triple jump
						jumpFudgeTimer = 0;
						inAir = true;
						isFalling = false;
						play_inair = true;
						
						jumpVertInit = jumpVertInitNormal;
						vertDecel = vertDecelNormal;

						prevVert = jumpVertInit;
					}
				}
			}
		}
		
		bool canMove = true;
		bool didCollideWall = false;
		bool didCollideGround = false;
		bool hitSomething = false;
		// Starts at the 9952 "no hit" value.
		float closestColliderDist = RAYCAST_MAX_DIST - 48f;
		
		// This frame's sideways step: cap-limited speed × swimming or chill factor × air factor ×
		// dt, e.g. 340 × 1 × 1 × 0.02 = 6.8.
		float horzDist = getMoveMods(horzCurrent) * Time.deltaTime;
		horzDist *= GetHorzFloat();
		
		// +1 when facing right, -1 when facing left.
		float facingVal = 1;
		if (!sprite.FlipX) {
			facingVal = -1;
		}
		
		// When sticking, sprite.FlipX equals wallStickLeft, so this low ray points at the wall. If
		// the wall is missing or more than 14 units away, the stick ends.
		if (wallStick) {
			wallStickLast = timestamp;
			bool turnOff = false;
			
			if (Physics.Raycast(transform.position - hBotOffset, Vector3.left * facingVal, out rayHit, RAYCAST_MAX_DIST, mask(MainScript.LAYER_GROUND))) {
				if (drawDebugRaycasts) {
					Debug.DrawLine(transform.position- hBotOffset, rayHit.point, Color.yellow);
				}
				if (rayHit.distance > horzDistanceCheck + 2) {
					turnOff = true;
				}else{
					checkBlock(rayHit.collider);
				}
			} else {
				turnOff = true;
			}
			
			if(turnOff){
				wallStick = false;
				wallStickFall = true;
				wallStickTimer = Time.time;
				wallStickLastStuck = Time.time;
				checkFlip();
			}
			
			// Wall jump kicks away from the wall at twice the current base speed, e.g. base 200
			// gives a horizontal speed of plus or minus 400, plus a normal jump arc.
			if (hasPressedJump() && !shouldFallThrough) {
				MainScript.PlaySound("WallJump");
				jumpFudgeTimer = 0;

				play_inair = true;

				if(!wallStickLeft){
					currentWallJumpFactor = wallJumpFactor;
					baseSpeedVal = baseSpeedVal * currentWallJumpFactor;
					speed = baseSpeedVal;
					horzCurrent = -speed;
				}else{
					currentWallJumpFactor = wallJumpFactor;
					baseSpeedVal = baseSpeedVal * currentWallJumpFactor;
					speed = baseSpeedVal;
					horzCurrent = speed;
				}
				
				inAir = true;
				isFalling = false;
				
				jumpVertInit = jumpVertInitNormal;
				vertDecel = vertDecelNormal;

				prevVert = jumpVertInit;
				
				wallStick = false;
				wallStickFall = false;
				wallStickTimer = Time.time;
			}
			// The stick times out 0.5 s after it began.
			if (Time.time > wallStickTimer) {
				wallStick = false;
				wallStickFall = true;
				wallStickTimer = Time.time;
				wallStickLastStuck = Time.time;
				play_inair = true;
			}
			// Float releases the wall and pushes the player 5 units away from it.
			if (isPressingFloat()) {
				wallStick = false;
				wallStickFall = true;
				wallStickTimer = Time.time;
				wallStickLastStuck = Time.time;
				Vector3 dir = Vector3.left;
				if (wallStickLeft) {
					dir = Vector3.right;
				}
				transform.Translate(dir * wallStickFloatMoveAway);
			}
		} else {
			// Two rays point along the motion. A hit within 12 plus this frame's step counts (6.8
			// gives 18.8). The top ray (y+3) sets didCollideWall and the bottom ray (y-15) sets
			// didCollideGround.
			if (horzCurrent != 0) {
				if (Physics.Raycast(transform.position + hTopOffset, Vector3.right * horzCurrent, out rayHit, RAYCAST_MAX_DIST, mask(MainScript.LAYER_GROUND))) {
					if (drawDebugRaycasts) {
						Debug.DrawLine(transform.position + hTopOffset, rayHit.point, Color.blue);
					}
					if (horzDistanceCheck + Math.Abs(horzDist) >= rayHit.distance) {
						closestColliderDist = rayHit.distance;
						didCollideWall = true;
						checkBlock(rayHit.collider);
					}
					hitSomething = true;
				}
				if (Physics.Raycast(transform.position - hBotOffset, Vector3.right * horzCurrent, out rayHit, RAYCAST_MAX_DIST, mask(MainScript.LAYER_GROUND))) {
					if (drawDebugRaycasts) {
						Debug.DrawLine(transform.position - hBotOffset, rayHit.point, Color.blue);
					}
					if (horzDistanceCheck + Math.Abs(horzDist) >= rayHit.distance) {
						if (rayHit.distance < closestColliderDist) {
							closestColliderDist = rayHit.distance;
						}
						didCollideGround = true;
						checkBlock(rayHit.collider);
					}
					hitSomething = true;
				}
			}
			
			// Re-sticking is allowed unless a stick just ended less than 0.7 s ago.
			if(!wallStickFall || wallStickLastStuck < Time.time - wallStickReenableTime){
				// Sticks only when airborne, not jumping this frame, outside the grounded window
				// and 0.05 s past it, not floating or frozen, and the bottom ray hit.
				if (inAir && !hasPressedJump() && !pastJumpFudge() && Time.time - wallStickEnableDelay > lastGrounded && !isPressingFloat() && !isFrozen && didCollideGround) {
					if (horzCurrent < 0) {
						wallStickLeft = true;
					}
					if (horzCurrent > 0) {
						wallStickLeft = false;
					}
					sprite.FlipX = wallStickLeft;
					wallStick = true;
					releasedJump = false;
					wallStickTimer = Time.time + wallStickDelay;
					// No wall-land sound if the player was stuck within the last 0.1 s.
					if (timestamp - wallStickLast > wallStickDelayBetween) {
						MainScript.PlaySound("WallLand");
					}
					// Snaps to 12.1 units from the wall. Moving right with the wall 15 away, x
					// grows by 2.9.
					if (wallStickLeft) {
						transform.position = new Vector3(transform.position.x - closestColliderDist + horzDistanceCheck + 0.1f, transform.position.y, transform.position.z);
					} else {
						transform.position = new Vector3(transform.position.x + closestColliderDist - horzDistanceCheck - 0.1f, transform.position.y, transform.position.z);
					}
					//PUFF!!
					puff.transform.position = transform.position;
					var puffE = puff.emission;
					puffE.enabled = true;
					puff.Play();
				}
			}
		}
		
		// Any sideways hit, a lock or a wall stick stops the move and brakes instead.
		if( lock_player || wallStick) {
			canMove = false;
		} else if (didCollideGround || didCollideWall) {
			canMove = false;
		}
		
		if (canMove) {
			//figuring out if we're going to hit something diagonally...
			horzDist = getMoveMods(horzCurrent) * Time.deltaTime;
			horzDist *= GetHorzFloat();
			if (horzDistanceCheck + Math.Abs(horzDist) > closestColliderDist && hitSomething) {
				float littleBitback = horzDistanceCheck - rayHit.distance + 0.1f;
				Vector3 dir = Vector3.right;
				if (horzCurrent > 0) {
					dir = Vector3.left;
				}
				transform.Translate(dir * littleBitback);
				horzCurrent = 0;
				if(rayHit.collider && rayHit.collider.gameObject){
					BubbleScript bs = (BubbleScript)rayHit.collider.gameObject.GetComponent("BubbleScript");
					if(bs){
						touchBubble(bs);
					}
				}
			} else {
				transform.Translate(Vector3.right * horzDist);
			}
		} else {
			// Blocked this frame, so speed bleeds off rather than pushing into the wall.
			DecelHorz(horzDecelVal);
		}
		
		//checking if we should be falling
		float vertDelta = 0;
		// Grounded check: two downward rays at x plus and minus 11, skipping one-way platforms
		// while falling through. With nothing within 16.0001, the player starts falling from rest
		// (prevVert 0).
		if (!inAir) {
			facingVal = 1;
			if (!sprite.FlipX) {
				facingVal = -1;
			}
			
			closestColliderDist = RAYCAST_MAX_DIST - 48f;
			
			int layermask = mask(MainScript.LAYER_GROUND) | mask(MainScript.LAYER_ONEWAYPLATFORM);
			if( shouldFallThrough ){
				layermask = mask(MainScript.LAYER_GROUND);
			}
			
			if (Physics.Raycast(transform.position - vLeftOffset * facingVal, Vector3.down, out rayHit, RAYCAST_MAX_DIST, layermask)) {
				closestColliderDist = rayHit.distance;
				if (drawDebugRaycasts) {
					Debug.DrawLine(transform.position - vLeftOffset * facingVal, rayHit.point);
				}
				if (rayHit.distance <= vertDownDistanceCheck + downFudge) {
					checkBlock(rayHit.collider);
				}
			}
			if (Physics.Raycast(transform.position + vRightOffset * facingVal, Vector3.down, out rayHit, RAYCAST_MAX_DIST, layermask)) {
				if (rayHit.distance < closestColliderDist) {
					closestColliderDist = rayHit.distance;
				}
				if (drawDebugRaycasts) {
					Debug.DrawLine(transform.position + vRightOffset * facingVal, rayHit.point);
				}
				if (rayHit.distance <= vertDownDistanceCheck + downFudge) {
					checkBlock(rayHit.collider);
				}
			}
			if(closestColliderDist > vertDownDistanceCheck + downFudge){
				inAir = true;
				isFalling = true;
				jumpVertInit = jumpVertInitNormal;
				vertDecel = vertDecelNormal;
				prevVert = 0;
			}
		}
		
		// Integrates the arc analytically, treating prevVert as the velocity at time tDelta along
		// it. A jump's first frame at dt 0.02 (prevVert 750, tDelta 0) moves 15 - 0.38 = 14.62 up
		// and leaves prevVert at 712.
		if (inAir) {
			float local_jump_init = jumpVertInit;
			float local_jump_decel = vertDecel;
			float local_max_fall_speed = maxFallSpeed;
			// Releasing jump while rising triples deceleration, which gives shorter hops.
			if(prevVert > 0 && !isPressingJump()){
				local_jump_decel *= vertDecelFactorNoJump;
			}
			// Swimming caps falls at 96. A wall stick raises deceleration by 1.2× and caps falls
			// at 130.
			if (swimming) {
				local_max_fall_speed = local_max_fall_speed * swimmingRate;
			}
			if (wallStick){
				local_jump_decel = local_jump_decel * vertDecelWall;
				local_max_fall_speed = maxFallSpeedWallStick;
			}
			// Solves velocity = init - 2 × decel × t for t.
			float tDelta = (prevVert - local_jump_init) / (2f * -local_jump_decel);
			// With float held and falling faster than a quarter of the cap (160 normally), the
			// step runs backward along the arc. Velocity then rises by 2 × decel × dt each frame,
			// slowing the fall.
			if(!isPressingFloat() || prevVert > -(floatMaxFallFactor * local_max_fall_speed)){
				vertDelta = 2f * -local_jump_decel * tDelta * Time.deltaTime + -local_jump_decel * Time.deltaTime * Time.deltaTime + local_jump_init * Time.deltaTime;
				prevVert = (tDelta + Time.deltaTime) * 2f * -local_jump_decel + local_jump_init;
			}else{
				vertDelta = 2f * -local_jump_decel * (tDelta - Time.deltaTime) * Time.deltaTime + -local_jump_decel * Time.deltaTime * Time.deltaTime + local_jump_init * Time.deltaTime;
				prevVert = (tDelta - Time.deltaTime) * 2f * -local_jump_decel + local_jump_init;
			}
			
			// Clamps to the fall-speed cap, e.g. 640 × 0.02 = 12.8 per frame at most.
			if (vertDelta / Time.deltaTime < -local_max_fall_speed) {
				vertDelta = -local_max_fall_speed * Time.deltaTime;
				prevVert = -local_max_fall_speed;
			}
			//checking if we've hit our the bottom of a block
			if (vertDelta > 0) {
				// Rising: reparent to the anchor, then check the ceiling with two upward rays.
				parentPlatform = anchorPlatform;
				transform.parent = anchorPlatform;
				facingVal = 1;
				if (!sprite.FlipX) {
					facingVal = -1;
				}

				closestColliderDist = RAYCAST_MAX_DIST - 48f;

				if (Physics.Raycast(transform.position - vLeftOffset * facingVal, Vector3.up, out rayHit, RAYCAST_MAX_DIST, mask(MainScript.LAYER_GROUND))) {
					if (rayHit.distance < closestColliderDist) {
						closestColliderDist = rayHit.distance;
					}
					if (drawDebugRaycasts) {
						Debug.DrawLine(transform.position - vLeftOffset * facingVal, rayHit.point, Color.red);
					}
					if (rayHit.distance <= vertDelta + vertUpDistanceCheck) {
						checkBlock(rayHit.collider);
					}
				}
				if (Physics.Raycast(transform.position + vRightOffset * facingVal, Vector3.up, out rayHit, RAYCAST_MAX_DIST, mask(MainScript.LAYER_GROUND))) {
					if (rayHit.distance < closestColliderDist) {
						closestColliderDist = rayHit.distance;
					}
					if (drawDebugRaycasts) {
						Debug.DrawLine(transform.position + vRightOffset * facingVal, rayHit.point, Color.red);
					}
					if (rayHit.distance <= vertDelta + vertUpDistanceCheck) {
						checkBlock(rayHit.collider);
					}
				}
				// Ceiling within this step plus 4: move up to 4 units below it and zero the upward
				// velocity.
				if (closestColliderDist <= vertDelta + vertUpDistanceCheck) {
					transform.Translate(Vector3.up * (closestColliderDist - vertUpDistanceCheck));
					prevVert = 0;
					isFalling = true;
				} else {
					transform.Translate(Vector3.up * vertDelta);
				}
						                
				if (cameraScript.isScroll()) {
					cameraScript.scrollStart = true;
				}
			}
		}
		
		// Runs both when grounded (vertDelta 0) and when falling.
		if (vertDelta <= 0) {
			var emit = sparkles.emission;
			emit.enabled = false;
			
			facingVal = 1;
			if (!sprite.FlipX) {
				facingVal = -1;
			}
			
			closestColliderDist = RAYCAST_MAX_DIST - 48f;
			Collider closestCollider = null;
			
			int layermask = mask(MainScript.LAYER_GROUND) | mask(MainScript.LAYER_ONEWAYPLATFORM);
			if( shouldFallThrough ){
				layermask = mask(MainScript.LAYER_GROUND);
			}
			
			if (Physics.Raycast(transform.position - vLeftOffset * facingVal, Vector3.down, out rayHit, RAYCAST_MAX_DIST, layermask)
			    
			) {
				closestColliderDist = rayHit.distance;
				closestCollider = rayHit.collider;
				if (drawDebugRaycasts) {
					Debug.DrawLine(transform.position - vLeftOffset * facingVal, rayHit.point);
				}
				// Counts a block as touched if it lies within standing height after this frame's
				// step.
				if (rayHit.distance + vertDelta <= vertDownDistanceCheck + downFudge) {
					checkBlock(rayHit.collider);
				}
			}
			if (Physics.Raycast(transform.position + vRightOffset * facingVal, Vector3.down, out rayHit, RAYCAST_MAX_DIST, layermask)
			    
			) {
				if (rayHit.distance < closestColliderDist) {
					closestColliderDist = rayHit.distance;
					closestCollider = rayHit.collider;
				}
				if (drawDebugRaycasts) {
					Debug.DrawLine(transform.position + vRightOffset * facingVal, rayHit.point);
				}
				if (rayHit.distance + vertDelta <= vertDownDistanceCheck + downFudge) {
					checkBlock(rayHit.collider);
				}
			}
			// Still clear after the step: move down. Otherwise land, e.g. ground 12 below with a
			// step of -5 gives 7, which is at most 16, so the player lands and rises 4 to stand at
			// 16.
			if (closestColliderDist + vertDelta > vertDownDistanceCheck + downFudge) {
				transform.Translate(Vector3.up * vertDelta);
				
				parentPlatform = anchorPlatform;
				transform.parent = anchorPlatform;
			} else {
				if (inAir) {
					inAir = false;
					releasedJump = false;
					isFalling = false;
					//landing sound
					if (timestamp - wallStickLast > wallStickDelayBetween && !isRespawning) {
						MainScript.PlaySound("Land");
					}
				}

				// Refreshes the grounded window every grounded frame. closestCollider is always
				// set here, because landing needs a real hit within range.
				jumpFudgeTimer = Time.time + jumpFudgeDelay;
				float distanceToBounds = vertDownDistanceCheck - closestColliderDist;
				transform.Translate(Vector3.up * distanceToBounds);
				parentPlatform = closestCollider.transform;
				transform.parent = parentPlatform;
				wallStick = false;
				wallStickFall = false;
				wallStickTimer = Time.time;
			}
		}
		// Swimmers are drawn at local z 1.
		if (swimming && !isDead && !isRespawning) {
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 1f);
		}
		ProcessAnimations();
		
		// Run loop plays only while pushing, grounded, not swimming, not locked and not frozen.
		if ((Math.Abs(Input.GetAxis("Horizontal")) > 0.2f || isPressingLeft() || isPressingRight()) && pastJumpFudge() && !swimming && !lock_player && !isFrozen){
			MainScript.PlaySound("Run", true);
		}else{
			MainScript.StopSound("Run", true);
		}
	}
	
	/// <summary>
	/// On the ground, the flip waits for the Turn animation to finish (FlipToLeft/FlipToRight). In
	/// the air, while floating, or while dead or respawning, the sprite flips at once. Each Play
	/// replaces the completion callback.
	/// </summary>
	void checkFlip() {
		if (Input.GetAxis("Horizontal") < -horzFlipInputVal || isPressingLeft()) {
			if (sprite.FlipX) {
				if (isDead || isRespawning) {
					sprite.FlipX = false;
				} else if (isPressingFloat()) {
					sprite.FlipX = false;
					if (!spriteAnimation.IsPlaying("TurnFloat")) {
						spriteAnimation.Play("TurnFloat");
						spriteAnimation.AnimationCompleted = TurnToFloat;
					}
				} else if (inAir) {
					sprite.FlipX = false;
					if (!spriteAnimation.IsPlaying("TurnAir")) {
						spriteAnimation.Play("TurnAir");
						spriteAnimation.AnimationCompleted = TurnToAir;
					}
				} else if (!spriteAnimation.IsPlaying("Turn")) {
					//grounded
					spriteAnimation.Play("Turn");
					spriteAnimation.AnimationCompleted = FlipToLeft;
				}
			}
		}
		if (Input.GetAxis("Horizontal") > horzFlipInputVal || isPressingRight()) {
			if (!sprite.FlipX) {
				if (isDead || isRespawning) {
					sprite.FlipX = true;
				} else if (isPressingFloat()) {
					sprite.FlipX = true;
					if (!spriteAnimation.IsPlaying("TurnFloat")) {
						spriteAnimation.Play("TurnFloat");
						spriteAnimation.AnimationCompleted = TurnToFloat;
					}
				} else if (inAir) {
					sprite.FlipX = true;
					if (!spriteAnimation.IsPlaying("TurnAir")) {
						spriteAnimation.Play("TurnAir");
						spriteAnimation.AnimationCompleted = TurnToAir;
					}
				} else if (!spriteAnimation.IsPlaying("Turn")) {
					//grounded
					spriteAnimation.Play("Turn");
					spriteAnimation.AnimationCompleted = FlipToRight;
				}
			}
		}
	}
	
	/// <summary>
	/// Completion callback for TurnFloat: resumes the Float loop.
	/// </summary>
	private void TurnToFloat(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
        if (!spriteAnimation.IsPlaying("TurnFloat"))
        {
            spriteAnimation.Play("Float");
        }
	}
	
	/// <summary>
	/// Completion callback for TurnAir: resumes the InAir loop.
	/// </summary>
	private void TurnToAir(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
        if (!spriteAnimation.IsPlaying("InAir"))
        {
            spriteAnimation.Play("InAir");
        }
	}
	
	/// <summary>
	/// Completion callbacks for the grounded Turn: apply the flip that checkFlip deferred.
	/// </summary>
	private void FlipToLeft(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		sprite.FlipX = false;
	}
	
	private void FlipToRight(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		sprite.FlipX = true;
	}
	
	/// <summary>
	/// A freeze lasts exactly one Frozen animation, because this callback clears it.
	/// </summary>
	private void UnfreezePlayer(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		isFrozen = false;
	}
	
	/// <summary>
	/// Runs when the Death animation ends. Dust levels end the run instead of respawning; boss
	/// fights and endless runs reload the scene.
	/// </summary>
	private void RespawnPlayer(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		if(MainScript.m_instance.isDustLevel){
			ExitLevel();
			return;
		}
		if(isBossFight || SceneManager.GetActiveScene().name.ToLower().Contains("endless")){
			//restart level
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}
		// Detaches from any platform before moving, so the new position is in world space.
		parentPlatform = null;
		transform.parent = null;
		// This position is the one getRespawnPosition picks.
		transform.position = getRespawnPosition();
		
		var emit = sparkles.emission;
		emit.enabled = false;
		
		isDead = false;
		isRespawning = true;
		wallStick = false;
		wallStickFall = false;
		isFrozen = false;
		shouldFallThrough = false;
		
		// Zero makes getChill return 1, so movement is unchilled.
		chillFactor = 0.0f;

		mainScript.Pixie_ResetPending();
		
		// A scrolling camera restarts from the checkpoint's point, and scrollLockTimer is set 3 s
		// ahead.
		if(!cameraScript.isScroll()){
			cameraScript.ForceToPosition(transform.position);
		}else{
			cameraScript.currentPoint = mainScript.currentCheckpoint.checkpointId;
			cameraScript.resetScroll();
			cameraScript.scrollStart = false;
			scrollLockTimer = Time.time + scrollLockTime;
		}
		
		inAir = false;
		isFalling = false;
		prevVert = 0;
		releasedJump = false;
		horzCurrent = 0;
		
		// Returns every registered moving hazard to its starting state so the retry matches the
		// first attempt.
		if(mainScript.crushers != null){
			for(int i=0; i<mainScript.crushers.Count; i++){
				CrusherScript c = mainScript.crushers[i];
				c.reset();
			}
		}
		
		if(mainScript.lifts != null){
			for(int i=0; i<mainScript.lifts.Count; i++){
				LiftScript l = mainScript.lifts[i];
				l.reset();
			}
		}
		
		if(mainScript.carts != null){
			for(int i=0; i<mainScript.carts.Count; i++){
				MineCartScript m = mainScript.carts[i];
				m.reset();
			}
		}
		
		if(mainScript.movingSpikes != null){
			for(int i=0; i<mainScript.movingSpikes.Count; i++){
				MovingSpikeBlockScript m = mainScript.movingSpikes[i];
				m.reset();
			}
		}
		
		if(mainScript.melts != null){
			for(int i=0; i<mainScript.melts.Count; i++){
				MeltingScript m = mainScript.melts[i];
				m.respawn();
			}
		}
	}
	
	/// <summary>
	/// Last link of the death chain: collisions resume and swimming is cleared.
	/// </summary>
	private void DoneRespawningPlayer(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		isRespawning = false;
		gameObject.GetComponent<Collider>().enabled = true;
		swimming = false;
	}
	
	/// <summary>
	/// Animation priority: Turn, Frozen, Death, Respawn, grounded running or standing, wall stick,
	/// float, in-air, then a Jumping clip that hands off to InAir.
	/// </summary>
	void ProcessAnimations() {
		if(spriteAnimation.IsPlaying("Turn")) {
			return;
		}
		
		if(isFrozen) {
			if(!spriteAnimation.IsPlaying("Frozen")) {
				spriteAnimation.Play("Frozen");
				spriteAnimation.AnimationCompleted = UnfreezePlayer;
			}
			return;
		}
		
		if(isDead) {
			// Swimmers are drawn in front (z -1) while dying.
			if (swimming) {
				transform.position = new Vector3(transform.position.x, transform.position.y, -1f);
			}
			if(!spriteAnimation.IsPlaying("Death")) {
				spriteAnimation.Play("Death");
				spriteAnimation.AnimationCompleted = RespawnPlayer;
				// Darkens the screen during the death animation except on dust levels. Respawn
				// restores brightness to 0.
				if (!MainScript.m_instance.isDustLevel){
					MainScript.ForceBrightness(-100);
				}
			}
			return;
		}
		
		if(isRespawning) {
			if(!spriteAnimation.IsPlaying("Respawn")) {
				MainScript.ForceBrightness(0);
				if(tutPix){
					tutPix.reset();
				}
				spriteAnimation.Play("Respawn");
				spriteAnimation.AnimationCompleted = DoneRespawningPlayer;
			}
			return;
		}

		// Running dust is on only while the running branch below is taken.
		var emitR = runningEffect.emission;
		emitR.enabled = false;

        
        //no in air, not frozen, all things good
		if (pastJumpFudge() && !wallStick) {
			if ((Math.Abs(Input.GetAxis("Horizontal")) > 0.2f || isPressingRight() || isPressingLeft()) && !lock_player) {
				if (!spriteAnimation.IsPlaying("Running")) {
					spriteAnimation.Play("Running");
				}

                emitR = runningEffect.emission;
                emitR.enabled = true;
			} else {
				if (!spriteAnimation.IsPlaying("Standing")) {
					spriteAnimation.Play("Standing");
				}
			}
		} else if(wallStick) {
			if(!spriteAnimation.IsPlaying("WallJump")) {
				spriteAnimation.Play("WallJump");
			}
			return;
		} else if(isPressingFloat()) {
			if(!spriteAnimation.IsPlaying("Float") && !spriteAnimation.IsPlaying("TurnFloat")) {
				spriteAnimation.Play("Float");
			}
			return;
		} else if(play_inair) {
			if(!spriteAnimation.IsPlaying("InAir") && !spriteAnimation.IsPlaying("TurnAir")) {
				spriteAnimation.Play("InAir");
			}
			return;
		} else {
			// Walking off a ledge without jumping plays Jumping once, and PlayInAir then takes
			// over.
			if (!spriteAnimation.IsPlaying("Jumping")) {
				spriteAnimation.Play("Jumping");
				spriteAnimation.AnimationCompleted = PlayInAir;
			}
		}
	}
	
	/// <summary>
	/// After this, play_inair keeps the in-air branch from restarting Jumping.
	/// </summary>
	private void PlayInAir(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		spriteAnimation.Play("InAir");
		play_inair = true;
	}
	
	/// <summary>
	/// True within 0.1 s of the last grounded frame, meaning the player is grounded or just left
	/// the ground.
	/// </summary>
	private bool pastJumpFudge() {
		if (Time.time < jumpFudgeTimer) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Smoke and sound play only if the player was burning. All three fire systems are always
	/// silenced.
	/// </summary>
	private void fireOut() {
		if (onFire){
			var emit = smokeEffect.emission;
			emit.enabled = true;
			smokeEffect.Play();
			MainScript.PlaySound("FireOut");
		}
		onFire = false;
		var emit2 = fireEffectRed.emission;
		emit2.enabled = false;
		emit2 = fireEffectGreen.emission;
		emit2.enabled = false;
		emit2 = fireEffectBlue.emission;
		emit2.enabled = false;
	}
	
	/// <summary>
	/// Swimming's 0.15 factor replaces chill rather than stacking with it.
	/// </summary>
	public float getMoveMods(float currentVal) {
		if(swimming){
			return currentVal * swimmingRate;
		}
		return currentVal * getChill();
	}
	
	/// <summary>
	/// In the air it eases toward 0.45 while floating, 1 when pushing past 0.5, and 0.5 otherwise.
	/// On the ground it returns 1 but keeps the eased value for the next time airborne.
	/// </summary>
	public float GetHorzFloat(){
		if(inAir){
			if(isPressingFloat()){
				floatHorzLerp = Mathf.Lerp(floatHorzLerp, floatHorzFactor, Time.deltaTime * floatHorzLerpRate);
			}else if (Math.Abs(Input.GetAxis("Horizontal")) > 0.5f || isPressingLeft() || isPressingRight()){
				floatHorzLerp = Mathf.Lerp(floatHorzLerp, 1f, Time.deltaTime * floatHorzLerpRate);
			}else{
				floatHorzLerp = Mathf.Lerp(floatHorzLerp, 0.5f, Time.deltaTime * floatHorzLerpRate);
			}
			
			return floatHorzLerp;
		}
		return 1f;
	}
	
	/// <summary>
	/// Returns 1 unless chillFactor lies strictly between 0 and 1 with a positive restore speed.
	/// Each call also raises chillFactor, so every query advances recovery.
	/// </summary>
	public float getChill() {
		float f = chillFactor;
		if (f <= 0 || f >= 1 || chillRestoreSpeed <= 0) {
			return 1f;
		}
		chillFactor += chillRestoreSpeed * Time.deltaTime;
		return f;
	}
	
	/// <summary>
	/// Adds val × dt, halved on a minecart, then clamps to the cap. The cap is also halved on
	/// carts, e.g. 340 becomes 170.
	/// </summary>
	public void Accel(float val) {
		float accelAndDecelMod = 1;
		float moveMod = 1;
		if (onMineCart) {
			accelAndDecelMod = minecartAccelMod;
			moveMod = minecartSpeedMod;
		}
		
		float deltaVal = val * Time.deltaTime * accelAndDecelMod;
		horzCurrent += deltaVal;
		
		float realSpeed = speed * moveMod;
		if (horzCurrent > realSpeed) {
			horzCurrent = realSpeed;
		}
		if (horzCurrent < -realSpeed) {
			horzCurrent = -realSpeed;
		}
	}
	
	/// <summary>
	/// Moves horzCurrent toward zero by horzDecelVal per second without crossing it. At 1600 and dt
	/// 0.02 that is 32 per frame, so 340 stops in 11 frames.
	/// </summary>
	public void DecelHorz(float val) {
		if (horzCurrent <= 0) {
			horzCurrent += horzDecelVal * Time.deltaTime;
			if (horzCurrent >= 0) {
				horzCurrent = 0;
			}
		} else {
			horzCurrent -= horzDecelVal * Time.deltaTime;
			if (horzCurrent <= 0) {
				horzCurrent = 0;
			}
		}
	}
	
	private KeyCode getKeyCode(CONTROL_TYPE type, BUTTON butt){
		return PlayerConfig.m_instance.getJoystickKey(type, butt);
	}
	
	/// <summary>
	/// True if either the keyboard binding or the current controller binding fired.
	/// </summary>
	private bool hasPressedEither(BUTTON butt){
		return Input.GetKeyDown(getKeyCode(CONTROL_TYPE.KEYBOARD, butt)) || Input.GetKeyDown(getKeyCode(PlayerConfig.m_instance.currentControl, butt));
	}
	
	private bool isPressingEither(BUTTON butt){
		return Input.GetKey(getKeyCode(CONTROL_TYPE.KEYBOARD, butt)) || Input.GetKey(getKeyCode(PlayerConfig.m_instance.currentControl, butt));
	}
	
	public bool hasPressedSuicide() {
		if(lock_player){
			return false;
		}
		return hasPressedEither(BUTTON.SUICIDE);
	}
	
	public bool isPressingSuicide() {
		if(lock_player){
			return false;
		}
		return isPressingEither(BUTTON.SUICIDE);
	}

	/// <summary>
	/// Float, jump and action read false while frozen, swimming or locked.
	/// </summary>
	public bool isPressingFloat(){
		if(isFrozen || swimming){
			return false;
		}
		if(lock_player){
			return false;
		}
		return isPressingEither(BUTTON.FLOAT);
	}
	
	public bool hasPressedJump() {
		if(isFrozen || swimming){
			return false;
		}
		if(lock_player){
			return false;
		}
		return hasPressedEither(BUTTON.JUMP);
	}

	public bool isPressingAction() {
		if(isFrozen || swimming){
			return false;
		}
		if(lock_player){
			return false;
		}
		return isPressingEither(BUTTON.ACTION);
	}
	
	public bool isPressingJump() {
		if(isFrozen || swimming){
			return false;
		}
		if(lock_player){
			return false;
		}
		return isPressingEither(BUTTON.JUMP);
	}
	
	/// <summary>
	/// Directions are not blocked by lock, freeze or swimming.
	/// </summary>
	public bool isPressingLeft() {
		return isPressingEither(BUTTON.LEFT);
	}
	
	public bool isPressingRight() {
		return isPressingEither(BUTTON.RIGHT);
	}
	
	public bool isPressingUp() {
		return isPressingEither(BUTTON.UP);
	}
	
	public bool isPressingDown() {
		return isPressingEither(BUTTON.DOWN);
	}
	
	public bool hasPressedAction() {
		if(isFrozen || swimming){
			return false;
		}
		if(lock_player){
			return false;
		}
		return hasPressedEither(BUTTON.ACTION);
	}
	
	/// <summary>
	/// A dev respawn point wins, then the checkpoint's x and y with the starting z, and the start
	/// position when there is no checkpoint.
	/// </summary>
	public Vector3 getRespawnPosition() {
		if (dev_respawn != Vector3.zero) {
			return dev_respawn;
		}
		if (mainScript.currentCheckpoint == null) {
			return startPosition;
		}
		return new Vector3(mainScript.currentCheckpoint.transform.position.x, mainScript.currentCheckpoint.transform.position.y, startPosition.z);
	}
	
	/// <summary>
	/// Feedback only when Activate returns true, and not for checkpoint 0 on a scrolling camera.
	/// </summary>
	private void setCheckpoint(CheckpointScript c) {
		if (c.Activate()) {
			if(!cameraScript.isScroll() || c.checkpointId > 0){
				cameraScript.Shake(22, 1);
				MainScript.PlaySound("Checkpoint");
			}
		}
	}
	
	/// <summary>
	/// A suicide bursts all four colors. Otherwise Random.Range(1, 5) picks one of 1 to 4, so
	/// exactly one color plays. White and the last system always play.
	/// </summary>
	private void emitDeathParticles(){
		ParticleSystem c = null;
		ParticleSystem.EmissionModule em;
		if(isSuiciding){
			death_particlesPurple.transform.position = transform.position;
			death_particlesPurple.Play();
			em = death_particlesPurple.emission;
			em.enabled = true;
			
			death_particlesBlue.transform.position = transform.position;
			death_particlesBlue.Play();
			em = death_particlesBlue.emission;
			em.enabled = true;
			
			death_particlesGreen.transform.position = transform.position;
			death_particlesGreen.Play();
			em = death_particlesGreen.emission;
			em.enabled = true;
			
			death_particlesRed.transform.position = transform.position;
			death_particlesRed.Play();
			em = death_particlesRed.emission;
			em.enabled = true;
		}else{
			int rand = UnityEngine.Random.Range(1, 5);
			if(rand == 1){
				c = death_particlesPurple;
			}else if(rand == 2){
				c = death_particlesBlue;
			}else if(rand == 3){
				c = death_particlesGreen;
			}else if(rand == 4){
				c = death_particlesRed;
			}
			c.transform.position = transform.position;
			c.Play();
			em = c.emission;
			em.enabled = true;
		}

        death_particlesWhite.transform.position = transform.position;
        death_particlesWhite.Play();
        em = death_particlesWhite.emission;
        em.enabled = true;

		death_particlesSomething.transform.position = transform.position;
        death_particlesSomething.Play();
        em = death_particlesSomething.emission;
		em.enabled = true;
	}
	
	/// <summary>
	/// Tells every spiked wall of either kind to lower on death.
	/// </summary>
	private void notifyWallsofKill(){
		if(mainScript.spikeWalls != null && mainScript.spikeWalls.Count > 0){
			foreach(SpikedWallScript spikedWallScript in mainScript.spikeWalls){
				spikedWallScript.deathLower(true);
			}
		}
		
		if(mainScript.spikeWallsSkulls != null && mainScript.spikeWallsSkulls.Count > 0){
			foreach(SpikedWallScriptSkulls spikedWallScriptSkulls in mainScript.spikeWallsSkulls){
				spikedWallScriptSkulls.deathLower(true);
			}
		}
	}
	
	/// <summary>
	/// Ignored in god mode and while already dead or respawning, so repeated hazard contacts kill
	/// once. Animations then carry the respawn.
	/// </summary>
	public void kill() {
		
		if (godMode) {
			return;
		}
		
		if (isDead || isRespawning) {
			return;
		}
		
		notifyWallsofKill();
		
		parentPlatform = null;
		transform.parent = null;

		MainScript.StopSound("SuicideRiser");
		MainScript.PlaySound("Death");
		
		cameraScript.Shake(22, 1);
		
		isDead = true;
		horzCurrent = 0;
		inAir = false;
		isFalling = false;
		prevVert = 0;
		releasedJump = false;
		
		emitDeathParticles();
		
		// Disabling the collider stops further triggers until DoneRespawningPlayer.
		gameObject.GetComponent<Collider>().enabled = false;
		fireOut();

		onFire = false;
		isFrozen = false;

		var emit = sparkles.emission;
		emit.enabled = false;
		emit = fireEffectRed.emission;
		emit.enabled = false;
		emit = fireEffectGreen.emission;
		emit.enabled = false;
		emit = fireEffectBlue.emission;
		emit.enabled = false;

        MainScript.StopSound("Run", true);
	}
	
	/// <summary>
	/// ProcessAnimations plays Frozen, which ends the freeze.
	/// </summary>
	internal void freeze() {
		isFrozen = true;
		fireOut();
	}
	
	/// <summary>
	/// Sets a speed factor that recovers toward 1, e.g. chill(0.5, 0.25) halves speed and recovers
	/// over about 2 s if queried once per frame.
	/// </summary>
	public void chill(float chillFactor, float restoreSpeed) {
		this.chillFactor = chillFactor;
		this.chillRestoreSpeed = restoreSpeed;
		cameraScript.Shake(4,1);
		fireOut();
		if(!chillEffect.isPlaying){
			chillEffect.Play();
		}
		var emit = chillEffect.emission;
		emit.enabled = true;
	}
	
	/// <summary>
	/// Every call restarts the burn timer. The sound plays only when newly lit.
	/// </summary>
	public void fire(float burnTime, int color) {
		if(!onFire){
			MainScript.PlaySound("FireOn");
		}
		fireTimer = Time.time + burnTime;
		onFire = true;
		this.fireColor = color;
	}
	
	/// <summary>
	/// Stops the chill effect once movement is back to normal. It also advances recovery through
	/// getChill.
	/// </summary>
	public bool isChilled() {
		if (getChill() == 1) {
			var emit = chillEffect.emission;
			emit.enabled = false;
			if(chillEffect.isPlaying){
				chillEffect.Stop();
			}
			return false;
		}
		return true;
	}
	
	private bool checkMonster(GameObject g) {
		if (g.layer == MainScript.LAYER_MONSTER) {
			return true;
		}
		return false;
	}
	
	public bool IsOnFire() {
		return onFire;
	}
	
	/// <summary>
	/// Called for each ray hit within range. Fading blocks melt on touch, or only while burning if
	/// meltsFireOnly is set. Bubbles capture the player.
	/// </summary>
	private void checkBlock(Collider c){
		if(c == null || c.gameObject == null){
			print("null block");
			return;
		}
		if(c.gameObject.name.Contains("FadingBlock")){
			MeltingScript meltScript = (MeltingScript)c.gameObject.GetComponent("MeltingScript");
			if(!meltScript.meltsFireOnly || onFire){
				meltScript.melt();	
			}
		}
		BubbleScript bs = (BubbleScript)c.gameObject.GetComponent("BubbleScript");
		if(bs){
			touchBubble(bs);
		}
	}
	
	/// <summary>
	/// Captures the player once per bubble, zeroing motion and parenting to it. Update's bubble
	/// stage then takes over.
	/// </summary>
	private void touchBubble(BubbleScript bs){
		if (!bs.touched){
			inBubble = true;
			bubs = bs;
			lockBubble = false;
			inAir = false;
			isFalling = false;
			prevVert = 0;
			releasedJump = false;
			horzCurrent = 0;
			this.transform.parent = bs.transform;
		}
	}

	internal bool IsDead() {
		return isDead;
	}

	internal bool IsRespawning() {
		return isRespawning;
	}
	/// <summary>
	/// Update stops all movement while Blink plays.
	/// </summary>
	internal void Blink() {
		spriteAnimation.Play("Blink");
	}
	/// <summary>
	/// Update moves the player on the next frame, then idles for portTime seconds.
	/// </summary>
	internal void PortalTo(Vector3 location, float portTime) {
		var emit = runningEffect.emission;
		emit.enabled = false;

		portal_to_location = location;
		mushroomPorting = true;
		mushroomPortTime = Time.time;
        mushroomPortInit = true;
		mushroomPortDuration = portTime;
		if(!spriteAnimation.IsPlaying("Standing")) {
			spriteAnimation.Play("Standing");
		}
	}
	
	/// <summary>
	/// Runs once. It records time, pigments and dust in the normal or hard slots, updates
	/// achievements, saves, and starts the exit sequence in Update.
	/// </summary>
	internal void ExitLevel() {
		if(exit_level_state == 0){
        	MainScript.m_instance.CollectPendingPixies();
			if(!MainScript.m_instance.hardmode){
				MainScript.SetNormalTime(Time.timeSinceLevelLoad);
				MainScript.m_instance.saveHandler.SetNormalPigments(MainScript.m_instance.pixiesCollected);
				MainScript.m_instance.saveHandler.SetNormalDust(MainScript.m_instance.dust_collected);
			}else{
				MainScript.SetHardTime(Time.timeSinceLevelLoad);
				MainScript.m_instance.saveHandler.SetHardPigments(MainScript.m_instance.pixiesCollected);
				MainScript.m_instance.saveHandler.SetHardDust(MainScript.m_instance.dust_collected);
			}
			
			MainScript.m_instance.achievementHandler.calculateAllAchievements(MainScript.m_instance.saveHandler.Levels, false);
			
			MainScript.Save();
			
			exit_level_state = 1;
		}
	}
	
	/// <summary>
	/// After the score screen the level's hub loads, as the menus load it.
	/// </summary>
	void LoadNextLevel() {
		MainMenuScript.m_instance.SendMessage("LoadHub");
	}
	
	/// <summary>
	/// Any non-zero position makes Update ease the player toward it and skip all other movement.
	/// </summary>
	internal void HubLevel(Vector3 pos) {
		hub_teleport = pos;
	}
	
	/// <summary>
	/// Toggles a debug respawn point at the current position. getRespawnPosition prefers it over
	/// checkpoints.
	/// </summary>
	internal void SetDevRespawn(){
		if(dev_respawn != Vector3.zero){
			Debug.Log("dev_respawn cleared");
			dev_respawn = Vector3.zero;
		}else{
			Debug.Log("dev_respawn set");
			dev_respawn = transform.position;
		}
	}
}
