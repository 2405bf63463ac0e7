/*
 * Runs the wizard boss as a timed state machine that appears, casts, moves and vanishes while the
 * player fights registered vultures. Awake prebuilds three projectile pools. Update bobs the
 * sprite on a rotating orbit around a movable pivot. When state_timer passes, Update calls the
 * phase for the current state; each phase advances state_seq and sets the next delay. Animation
 * events raised by casts call Fire or FireUp. Invoke schedules the falling-fire patterns by method
 * name. After the first pass, states 13 to 16 repeat forever.
 */
using UnityEngine;

public class VultureWizardScript : MonoBehaviour {

	/// <summary>
	/// orbitPivot is the logical position that phases move; orbit is its child, offset by
	/// orbitHeight, and supplies the drawn y.
	/// </summary>
	GameObject orbitPivot, orbit;
	Vector3 next_position;
	float orbitPivotRotateSpeed = 120.0f;
	float orbitHeight = 10.0f;
	public float orbitHeightOverride = -1.0f;

	BossVultureScript[] vultures ;
	/// <summary>
	/// Counts vultures woken so far; each one raises the speed of aimed bullets by 32.
	/// </summary>
	public int next_vulture;

	tk2dSpriteAnimator spriteAnimation;
	VultureProjectileScript[] bullets;
	VultureProjectileScript[] fire_rain;
	VultureProjectileScript[] wizard_fire;

	public ParticleSystem summonParticles;

	/// <summary>
	/// state selects the phase in Update's chain; state_seq is the step within that phase and is
	/// reset to 0 whenever state advances.
	/// </summary>
	int state, state_seq;

	float movement_rate = 48;

	/// <summary>
	/// Earliest time the current step may run; steps that return without setting it run again on
	/// every frame.
	/// </summary>
	float state_timer;

	//Movement levels:
	// A - starting point
	// B - vulture hover
	// C - vulture hover
    // D - vulture hover
    // E - vulture hover
    // F - Wizard rain fire
	public GameObject position_a;
	public GameObject position_b;
	public GameObject position_c;
	public GameObject position_d;
	public GameObject position_e;
	public GameObject position_f;
	public GameObject position_g;

	/// <summary>
	/// Applied to the renderer at the start of each Update, so Appear shows the wizard only after
	/// the pivot has moved.
	/// </summary>
	bool render_next_frame;

	// Use this for initialization
	void Awake () {
		spriteAnimation = GetComponent<tk2dSpriteAnimator>();
		// Indexed by vulture id through AddVulture, so ids must be 0 to 3.
		vultures = new BossVultureScript[4];
		bullets = new VultureProjectileScript[48];

		for(int i= 0;i<bullets.Length;i++){
			// Colours cycle by (i + 1) % 4: i=0 red, 1 blue, 2 green, 3 purple, giving 12 bullets
			// of each colour.
			if ((i + 1) % 4 == 0) {
				// Subtracting Vector3.back adds 1 to z; each projectile's Start then hides it and
				// parents it to the junk object.
				bullets [i] = ((GameObject)Instantiate (Resources.Load ("WizardPurpleBulletPrefab"), this.transform.position - Vector3.back, Quaternion.identity)).GetComponent<VultureProjectileScript> ();
			} else if ((i + 1) % 4 == 1) {
				bullets [i] = ((GameObject)Instantiate (Resources.Load ("WizardRedBulletPrefab"), this.transform.position - Vector3.back, Quaternion.identity)).GetComponent<VultureProjectileScript> ();
			} else if ((i + 1) % 4 == 2) {
				bullets [i] = ((GameObject)Instantiate (Resources.Load ("WizardBlueBulletPrefab"), this.transform.position - Vector3.back, Quaternion.identity)).GetComponent<VultureProjectileScript> ();
			} else {
				bullets [i] = ((GameObject)Instantiate (Resources.Load ("WizardGreenBulletPrefab"), this.transform.position - Vector3.back, Quaternion.identity)).GetComponent<VultureProjectileScript>();
			}
		}

		fire_rain = new VultureProjectileScript[10];

		for(int i= 0;i<fire_rain.Length;i++){
			fire_rain[i] = ((GameObject)Instantiate(Resources.Load("WizardFireRainPrefab"), this.transform.position - Vector3.back, Quaternion.identity)).GetComponent<VultureProjectileScript>();
		}

		wizard_fire = new VultureProjectileScript[32];

		for(int i= 0;i<wizard_fire.Length;i++){
			wizard_fire[i] = ((GameObject)Instantiate(Resources.Load("WizardFirePrefab"), this.transform.position - Vector3.back, Quaternion.identity)).GetComponent<VultureProjectileScript>();
		}
	}

	// Use this for initialization
	void Start () {
		orbitPivot = new GameObject();
		orbitPivot.transform.position = this.transform.position;
		orbitPivot.name = "orbitPivot";

		// A random starting angle between 0 and -200 degrees varies the bob phase from one fight
		// to the next.
		orbitPivot.transform.Rotate(Vector3.forward, Random.Range(0.0f, -200.0f));

		orbit = new GameObject();
		orbit.transform.parent = orbitPivot.transform;
		orbit.name = "orbit";
		orbit.transform.localPosition = new Vector3(orbitHeight, 0, 0);

		// Delays the first phase by 2 s.
		state_timer = Time.time+2;

		this.GetComponent<Renderer> ().enabled = false;
	}

	void Update () {
		transform.GetComponent<Renderer> ().enabled = render_next_frame;

		// At 120 degrees per second with orbitHeight 10, the drawn y swings between 10 above and
		// 10 below the pivot every 3 s; x follows the pivot directly.
		orbitPivot.transform.Rotate (Vector3.forward, Time.deltaTime * orbitPivotRotateSpeed);
		this.transform.position = new Vector3(orbitPivot.transform.position.x, orbit.transform.position.y, this.transform.position.z);

		if (Time.time > state_timer) {
			if (state == 0) {
				//Appear a
				//FireSingleAtPlayer
				//Vanish

				Phase0 ();
			} else if (state == 1) {
				Phase1 ();
			}else if (state == 2) {
				Phase2 ();
			} else if (state == 3) {
				WakeVulture (2);
			} else if (state == 4) {
				Phase0();
			} else if (state == 5) {
				Phase1();

			}else if (state == 6) {
				WakeVulture(3);
			} else if (state == 7) {
				Phase0 ();
			} else if (state == 8) {
				Phase2 ();

			}else if (state == 9) {
				WakeVulture (0);
			} else if (state == 10) {
				Phase0();
			} else if (state == 11) {
				Phase1();

			}else if (state == 12) {
				WakeVulture(1);
			} else if (state == 13) {
				Phase0 ();
			} else if (state == 14) {
				Phase2 ();

			}else if (state == 15) {
				Phase0();
			} else if (state == 16) {
				Phase1();
			}

		}

		// After state 16 finishes, state reaches 17 and drops back to 13, repeating Phase0,
		// Phase2, Phase0, Phase1.
		if (state > 16) {
			state = 13;
		}
	}

	void WakeVulture(int id){

		BossVultureScript found = null;

		foreach (BossVultureScript item in vultures) {
			if (item==null) {
				continue;
			}
			if(item.id == id){
				found = item;
				break;
			}
		}

		// If no vulture is registered with this id, the summon state is skipped at once.
		if (found == null) {
			state_seq = 0;
			state++;
			return;
		}

		Vector3 target = Vector3.zero;

		// The wizard glides to the hover point for this id (0 to B, 1 to D, 2 to C, 3 to E).
		// Within 16 units it appears in place, casts, wakes the vulture and moves to step 1.
		if(state_seq == 0){
			if (id == 0) {
				target = position_b.transform.position;
			}
			if (id == 1) {
				target = position_d.transform.position;
			}
			if (id == 2) {
				target = position_c.transform.position;
			}
			if (id == 3) {
				target = position_e.transform.position;
			}
			if (id == 2 || id == 0) {
				spriteAnimation.Sprite.FlipX = false;
			}

			if (MoveToward(target) < 16.0f) {
				Appear (this.transform.position);
				spriteAnimation.Play ("BlueCastLong");
				spriteAnimation.AnimationCompleted = this.Idle;

				foreach (BossVultureScript vulture in vultures) {
					if (vulture == null) {
						continue;
					}
					if (vulture.id == id) {
						summonParticles.transform.position = vulture.transform.position + new Vector3 (0, 0, 2);
						var emission = summonParticles.emission;
						emission.enabled = true;
						summonParticles.Play ();

						vulture.WakeUp ();
						next_vulture++;
						break;
					}
				}

				state_seq++;
			}
		}else if(state_seq == 1){
			// Holds the muffle and desaturation every frame until the Idle callback switches to
			// BlueIdle after the cast ends.
			MusicHandlerScript.Muffle ();
			ColorProfileManagerScript.Desaturate ();
			if (spriteAnimation.IsPlaying ("BlueIdle") == true) {
				state_seq++;
			}
		}else if(state_seq == 2){
			MusicHandlerScript.Unmuffle ();
			var emission = summonParticles.emission;
			emission.enabled = false;

			Vanish ();
			// Pauses 1 s before the next state.
			state_timer = Time.time + 1;
			state_seq = 0;
			state++;
		}else {
			state_seq++;
		}
	}
	void ExplodeParticles(Vector3 pos){
		// Spawns the explosion and sparkle effects at pos, both destroyed after 4 s.
		ParticleSystem explosionSystem = ((GameObject)Instantiate(Resources.Load("WizardExplosionParticles"), pos , Quaternion.identity)).GetComponent<ParticleSystem>();
		explosionSystem.transform.position = pos;
		var emission = explosionSystem.emission;
		emission.enabled = true;
		explosionSystem.Play ();
		explosionSystem.transform.parent = MarioScript.junk.transform;
		Destroy (explosionSystem.gameObject, 4.0f);

		explosionSystem = ((GameObject)Instantiate(Resources.Load("WizardSparklesParticles"), pos , Quaternion.identity)).GetComponent<ParticleSystem>();
		explosionSystem.transform.position = pos;
		emission = explosionSystem.emission;
		emission.enabled = true;
		explosionSystem.Play ();
		explosionSystem.transform.parent = MarioScript.junk.transform;
		Destroy (explosionSystem.gameObject, 4.0f);
	}
	void Phase0(){

		// Timeline: appear at A and wait 2 s, fire three single shots 0.7 s apart, then vanish and
		// pause 1 s.
		if(state_seq == 0){
			Appear (position_a.transform.position);
			state_timer = Time.time + 2;
		}else if(state_seq == 1){
			FireSingleAtPlayer ();
			state_timer = Time.time + 0.7f;
		}else if(state_seq == 2){
			FireSingleAtPlayer ();
			state_timer = Time.time + 0.7f;
		}else if(state_seq == 3){
			FireSingleAtPlayer ();
			state_timer = Time.time + 0.7f;
		}else if(state_seq == 4){
			Vanish ();
			state_timer = Time.time + 1;
			state_seq = 0;
			state++;
			return;
		}
		state_seq++;
	}

	void Phase1(){
		if (state_seq == 0) {
			// Faces right, appears at F and casts rain there. It then glides to A and casts,
			// glides to G and casts, and vanishes. The movement steps return early, so they repeat
			// each frame until the pivot is within 16 units.
			spriteAnimation.Sprite.FlipX = true;
			Appear (position_f.transform.position);
			state_timer = Time.time + 2;
		} else if (state_seq == 1) {
			// The cast schedules RainFire_F for 4 s later, so the fire falls after the wizard has
			// started moving toward A.
			CastRainFire ("RainFire_F");
			state_timer = Time.time + 1.5f;
		} else if (state_seq == 2) {
			if (MoveToward (position_a.transform.position) < 16.0f) {
				state_seq++;
			}
			return;
		}else if (state_seq == 3) {
			CastRainFire("RainFire_A");
			state_timer = Time.time + 1.5f;
		}else if (state_seq == 4) {
			//GO TO G
			if (MoveToward (position_g.transform.position) < 16.0f) {
				state_seq++;
			}
			return;
		}else if (state_seq == 5) {
			CastRainFire("RainFire_G");
			state_timer = Time.time + 2.5f;
		}else if (state_seq == 6) {
			Vanish ();
			state_timer = Time.time + 1;
			state_seq = 0;
			state++;
			return;
		}
		state_seq++;
	}

	void Phase2(){
		// Appears at A and triggers the full four-row rain, with 3 s before vanishing.
		if (state_seq == 0) {
			spriteAnimation.Sprite.FlipX = true;
			Appear (position_a.transform.position);
			state_timer = Time.time + 2;
		} else if (state_seq == 1) {
			CastRainFire ("RainFire_ALL");
			state_timer = Time.time + 3f;
		} else if (state_seq == 2) {
			Vanish ();
			state_timer = Time.time + 1;
			state_seq = 0;
			state++;
			return;
		}
		state_seq++;
	}

	float MoveToward(Vector3 pos){
		movement_rate = 128;
		// Returns the distance measured before this frame's move. Beyond 128 units the pivot moves
		// at 128 units per second; closer than that, it eases by a deltaTime fraction of the
		// remaining gap. Callers stop when the result drops below 16.
		float dist = Vector3.Distance (orbitPivot.transform.position, pos);
		if(dist > movement_rate)
			orbitPivot.transform.position = Vector3.MoveTowards (orbitPivot.transform.position, pos, Time. deltaTime * movement_rate);
		else
			orbitPivot.transform.position = Vector3.Lerp (orbitPivot.transform.position, pos, Time. deltaTime);
		return dist;
	}

	void CastRainFire(string name){
		movement_rate = 4;
		// Plays the three-cast animation, whose event sends a hidden shot upward, and schedules
		// the named pattern method 4 s later.
		if (spriteAnimation.IsPlaying ("RedCastThree") == false) {
			spriteAnimation.Play ("BlueCastThree");
			spriteAnimation.AnimationCompleted = this.Idle;
			spriteAnimation.AnimationEventTriggered = this.FireUpEvent;

			Invoke (name, 4.0f);
		}
	}

	void FireSingleAtPlayer(){
			movement_rate = 4;
			if (spriteAnimation.IsPlaying ("RedCastOnce") == false) {
				// Turns to face the player only when the horizontal gap exceeds 32 units, which
				// avoids flipping when the player is almost directly below.
				if (Mathf.Abs (orbitPivot.transform.position.x - MainScript.m_instance.player.transform.position.x) > 32) {
					if (orbitPivot.transform.position.x < MainScript.m_instance.player.transform.position.x) {
						spriteAnimation.Sprite.FlipX = true;
					} else {
						spriteAnimation.Sprite.FlipX = false;
					}
				}
				spriteAnimation.Play ("BlueCastOnce");
				spriteAnimation.AnimationCompleted = this.Idle;
				spriteAnimation.AnimationEventTriggered = this.FireEvent;
			}
	}

	void Appear(Vector3 pos){
		orbitPivot.transform.position = pos;
		ExplodeParticles (pos);
		render_next_frame = true;
	}

	void Vanish(){
		ExplodeParticles (this.transform.position);
		this.GetComponent<Renderer> ().enabled = false;
		render_next_frame = false;
	}
		
	void FireEvent(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2, int arg3){
		Fire ();
	}
	void FireUpEvent(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2, int arg3){
		FireUp ();
	}
	void Idle(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2){
		spriteAnimation.Play ("BlueIdle");
	}
	void NextVulture(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2){
		MusicHandlerScript.Unmuffle ();
		spriteAnimation.Play ("BlueIdle");
		var emission = summonParticles.emission;
		emission.enabled = false;
		vultures[next_vulture].WakeUp ();
		next_vulture++;
	}

	public void Fire(){
		// Takes the first pooled bullet that is not enabled; if all 48 are in flight, no shot is
		// fired.
		Vector3 gun_barrel = this.transform.position - Vector3.back;
		MarioScript simMario = MainScript.m_instance.player;


		for(int i= 0;i<bullets.Length;i++){
			if(!bullets[i].enabled){
				if(spriteAnimation.Sprite.FlipX == true){
					// Muzzle sits 62 units toward the facing side and 50 up from the wizard's
					// centre.
					gun_barrel = gun_barrel + Vector3.right*62.0f;

					gun_barrel = gun_barrel + Vector3.up*50.0f;
					bullets[i].Activate(gun_barrel);
				}else{
					gun_barrel = gun_barrel + Vector3.left*62.0f;

					gun_barrel = gun_barrel + Vector3.up*50.0f;
					bullets[i].Activate(gun_barrel);
				}
				bullets[i].direction = Vector3.Normalize(simMario.transform.position - bullets[i].transform.position);
				// Example: after two vultures are woken, rate = 256 + 2*32 = 320.
				bullets[i].rate = 256+(next_vulture*32);
				MainScript.PlaySound("VultureFire", false, true);
				break;
			}
		}
	}
	public void FireUp(){
		// The upward shot aims at a point 256 units above the wizard and has its renderer and
		// collider turned off after Activate.
		Vector3 sky = this.transform.position + Vector3.up*256;
		Vector3 gun_barrel = this.transform.position - Vector3.back;


		for(int i= 0;i<fire_rain.Length;i++){
			if(!fire_rain[i].enabled){
				fire_rain[i].Activate(gun_barrel);
				fire_rain[i].direction = Vector3.Normalize(sky - fire_rain[i].transform.position);
				fire_rain[i].rate = 256;
				fire_rain[i].GetComponent<Renderer>().enabled = false;
				fire_rain[i].GetComponent<Collider>().enabled = false;
				MainScript.PlaySound("VultureFire", false, true);
				break;
			}
		}
	}

	void RainFire_A(){
		
		// Drops up to six fireballs in a rising diagonal that starts 128 above A and 86 to the
		// left. Each one is 48 higher and 32 further right, so the third is at (-22, 224) relative
		// to A, and they land one after another.
		Vector3 fire_point = position_a.transform.position + Vector3.up*128;

		int fire_item_count = 0;
		for(int i= 0;i<wizard_fire.Length;i++){
			if(!wizard_fire[i].enabled){
				wizard_fire[i].Activate(fire_point + Vector3.up*48*fire_item_count
					+ Vector3.right*32*fire_item_count + Vector3.left*86);
				wizard_fire[i].direction = Vector3.down;
				wizard_fire[i].rate = 384;

				fire_item_count++;
				if(fire_item_count > 5)
					break;
			}
		}
	}

	void RainFire_F(){

		Vector3 fire_point = position_f.transform.position + Vector3.up*128;

		int fire_item_count = 0;
		for(int i= 0;i<wizard_fire.Length;i++){
			if(!wizard_fire[i].enabled){
				wizard_fire[i].Activate(fire_point + Vector3.up*48*fire_item_count
					+ Vector3.right*32*fire_item_count + Vector3.left*32);
				wizard_fire[i].direction = Vector3.down;
				wizard_fire[i].rate = 384;

				fire_item_count++;
				if(fire_item_count > 5)
					break;
			}
		}
	}

	void RainFire_G(){

		Vector3 fire_point = position_g.transform.position + Vector3.up*128;

		int fire_item_count = 0;
		for(int i= 0;i<wizard_fire.Length;i++){
			if(!wizard_fire[i].enabled){
				wizard_fire[i].Activate(fire_point + Vector3.up*48*fire_item_count
					+ Vector3.left*32*fire_item_count + Vector3.right*32);
				wizard_fire[i].direction = Vector3.down;
				wizard_fire[i].rate = 384;

				fire_item_count++;
				if(fire_item_count > 5)
					break;
			}
		}
	}

	void RainFire_ALL(){

		// Builds four rows of up to five fireballs, so 20 of the 32 pooled ones. They are 160
		// apart horizontally and each row is 160 higher and 32 further right than the last. The
		// break fires once the count passes 4.
		Vector3 start_fire_point = position_f.transform.position + Vector3.up*128 + Vector3.left * 64;
		int fire_item_count = 0;
		int wave_count = 4;
		float wave_spacing = 160;
		float wave_height_spacing = 160;
		for(int i= 0;i<wizard_fire.Length;i++){
			if(!wizard_fire[i].enabled){
				wizard_fire[i].Activate(start_fire_point
					+ Vector3.right*wave_spacing*fire_item_count);
				wizard_fire[i].direction = Vector3.down;
				wizard_fire[i].rate = 384;

				fire_item_count++;
				if(fire_item_count > wave_count)
					break;
			}
		}

		fire_item_count = 0;
		for(int i= 0;i<wizard_fire.Length;i++){
			if(!wizard_fire[i].enabled){
				wizard_fire[i].Activate(start_fire_point
					+ Vector3.up*wave_height_spacing
					+ Vector3.right*wave_spacing*fire_item_count
					+ Vector3.right*32);
				wizard_fire[i].direction = Vector3.down;
				wizard_fire[i].rate = 384;

				fire_item_count++;
				if(fire_item_count > wave_count)
					break;
			}
		}

		fire_item_count = 0;
		for(int i= 0;i<wizard_fire.Length;i++){
			if(!wizard_fire[i].enabled){
				wizard_fire[i].Activate(start_fire_point
					+ Vector3.up*wave_height_spacing*2.0f
					+ Vector3.right*wave_spacing*fire_item_count
					+ Vector3.right*64);
				wizard_fire[i].direction = Vector3.down;
				wizard_fire[i].rate = 384;

				fire_item_count++;
				if(fire_item_count > wave_count)
					break;
			}
		}

		fire_item_count = 0;
		for(int i= 0;i<wizard_fire.Length;i++){
			if(!wizard_fire[i].enabled){
				wizard_fire[i].Activate(start_fire_point
					+ Vector3.up*wave_height_spacing*3.0f
					+ Vector3.right*wave_spacing*fire_item_count
					+ Vector3.right*96);
				wizard_fire[i].direction = Vector3.down;
				wizard_fire[i].rate = 384;

				fire_item_count++;
				if(fire_item_count > wave_count)
					break;
			}
		}
	}

	internal void AddVulture (BossVultureScript bossVultureScript)
	{
		// The vulture's id is used directly as the slot, so a duplicate id replaces the earlier
		// entry.
		vultures[bossVultureScript.id] = bossVultureScript;
	}
}
