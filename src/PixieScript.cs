/*
 * Runs a collectible pixie as a state machine in Update. State 0 waits bobbing at its spot; 1
 * follows a player touch and bursts particles; 2 flies to hover above the checkpoint with id
 * needsCheckpointId; 3 bobs there; 4 flies into the exit portal; 10 leaves it hidden.
 * OnTriggerEnter moves 0 to 1, Collect sends a pixie at 2 or later toward the portal, and Reset
 * returns any other state to 0. A pivot rotated around z carries an orbit child, and the pixie
 * copies the pivot's x and the orbit's y, so it bobs vertically.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PixieScript : MonoBehaviour {

	public MainScript mainScript;
	MarioScript player;
	private tk2dSpriteAnimator spriteAnimation;
	public int state = 0;
	tk2dSprite sprite;
	private float orbitPivotRotateSpeed = 120f;
	private float orbitHeight = 10f;
	/// <summary>
	/// Replaces the default orbitHeight of 10 in Start when set to anything other than -1.
	/// </summary>
	public float orbitHeightOverride = -1;
	bool facingLeft;
	GameObject orbitPivot;
	GameObject orbit;
	/// <summary>
	/// exit_accel is the travel speed in states 2 and 4. It grows by twice exit_rate per frame, not
	/// per second, until it reaches exit_cap times 10, so with the defaults it climbs 1.8 a frame
	/// up to 350.
	/// </summary>
	public float exit_rate = 0.9f;
	public float exit_accel = 0;
	public float exit_cap = 35;
	ParticleSystem collection_particles;

	private float shiftAmount = 16;
	public bool shiftRight;
	public bool shiftDown;
	private Vector3 startLoc;
	private bool startFlipX;
	public int needsCheckpointId = 0;
	public bool collected;

	MarioScript hue;
	PortalScript exit_portal;

	public int gui_id = 0;

	CheckpointScript checkpoint;
	Vector3 original_orbitPivot_position;
	Quaternion originalRotation;

	/// <summary>
	/// Within slowdownDist of the hover point, speed drops by slowdownRate per second but not below
	/// min_slowdownRate; lockDist is how close counts as arrived.
	/// </summary>
	float slowdownDist = 86;
	float slowdownRate = 328;
	float min_slowdownRate = 70;
	float lockDist = 0.005f;

	float checkpointHoverHeight = 32;

	string alt_color = ""; //default to "red" ~ keyword "red" not used
	/// <summary>
	/// Shared parking spot for a pixie that reached the portal without being collected.
	/// </summary>
	static Vector3 ripLoc = new Vector3(999,999,999);

	ParticleSystem marker_particles;


	void Start () {
		if (orbitHeightOverride != -1)
			orbitHeight = orbitHeightOverride;
		
		// If MainScript or a tagged ExitPortal is missing, the error is printed and exit_portal
		// stays null, and then state 4 does not move the pixie.
		try{
			mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();
			mainScript.pixies.Add(this);
			exit_portal = GameObject.FindGameObjectWithTag("ExitPortal").GetComponent<PortalScript>();
		}catch(Exception e){	
			print("Either GUI level or your ExitPortal probably not tagged " + e.Message);
		}

		startLoc = transform.position;

		sprite = GetComponent<tk2dSprite>();
		spriteAnimation = GetComponent<tk2dSpriteAnimator>();
		startFlipX = sprite.FlipX;//reset after

		//attached collection particles on pixie
		GameObject gParticles = (GameObject)Instantiate(Resources.Load("Prefabs/Particles/PixieCollectionPrefab"));
		collection_particles = gParticles.GetComponent<ParticleSystem>();
		collection_particles.transform.parent = transform;
		collection_particles.transform.localPosition = Vector3.zero;

		//marker particles
		GameObject particle_object = (GameObject)(Instantiate(Resources.Load("Prefabs/Particles/PixieMarkerParticles")));
		marker_particles = particle_object.GetComponent<ParticleSystem>();
		marker_particles.transform.position = startLoc;


		//if this is the purple level, then pixies need to recolor to lime after being found
		Destroy(gameObject.GetComponent("PurpleBossPixieScript"));//remove but for older objects

		//SHIFT
		if(shiftRight){
			transform.Translate(Vector3.right*shiftAmount);
		}
		if(shiftDown){
			transform.Translate(Vector3.down*shiftAmount);
		}

		//Set PIVOT
		orbitPivot = new GameObject();
		orbitPivot.transform.position = transform.position;
		orbitPivot.name = "orbitPivot";

		originalRotation = orbitPivot.transform.rotation;
		// Gives each pixie a random starting phase; originalRotation is read before this, so Reset
		// and arrival restore the unrotated angle.
		orbitPivot.transform.Rotate(Vector3.forward,UnityEngine.Random.Range(0f,200f));

		original_orbitPivot_position = orbitPivot.transform.position;

		//SET orbit
		orbit = new GameObject();
		orbit.transform.parent = orbitPivot.transform;
		orbit.name = "orbit";
		orbit.transform.localPosition = new Vector3(orbitHeight,0,0);

		hue = MainScript.m_instance.player;


		// In scenes whose name contains Purple, animations use the Lime suffix, e.g.
		// PixieBubbleLime instead of PixieBubble.
		if (SceneManager.GetActiveScene().name.Contains("Purple")){
			alt_color = "Lime";//lime
		}

		if (gui_id <= 0)
			Debug.Log("pixie is missing gui_id");

	}



	void Update () {



		// Hard mode points the pixie at checkpoint id 200 on every frame.
		if(mainScript.hardmode){
			needsCheckpointId = 200;
		}

		if(player == null && mainScript){
			player = mainScript.player;	
		}
		// The checkpoint is searched for each frame until one is found; if several share the id,
		// the last in the list wins.
		if(checkpoint == null){
			foreach (CheckpointScript cs in MainScript.m_instance.checkpoints) {
				if (cs == null)
					continue;

				if (cs.checkpointId == needsCheckpointId) {
					checkpoint = cs;
				}
			}
		}
		//awaiting player
		if(state <= 1){
			
			if(hue.transform.position.x < transform.position.x){
				sprite.FlipX = false;
			}
			else{
				sprite.FlipX = true;
			}

			// At 120 degrees per second, the bob repeats every 3 s, with y swinging by up to
			// orbitHeight around the pivot.
			orbitPivot.transform.Rotate(Vector3.forward,Time.deltaTime*orbitPivotRotateSpeed);

			transform.position = new Vector3(orbitPivot.transform.position.x,orbit.transform.position.y, transform.position.z);



		}
		marker_particles.transform.position = transform.position;

		// Marker emission is turned off in every state but 0, which turns it back on below.
		if(state != 0){
			ParticleSystem.EmissionModule emission = marker_particles.emission;
			emission.enabled = false;
		}
		//awaiting player
		if (state == 0){
			if(!spriteAnimation.IsPlaying("PixieBubble" + alt_color)){//bubbly bubbly
				spriteAnimation.Play("PixieBubble" + alt_color);
			}

			ParticleSystem.EmissionModule emission = marker_particles.emission;
			emission.enabled = true;
			return;
		}

		//particle explosion
		if(state == 1){
			// State 1 lasts one frame: the flash starts, the collection burst fires, the GUI slot
			// is marked pending and the state moves to 2.
			if(!spriteAnimation.IsPlaying("PixieFlash" + alt_color)){//Flashy Flash
				spriteAnimation.Play("PixieFlash" + alt_color);
			}

			//particle explosions baby!
			ParticleSystem.EmissionModule emission = collection_particles.emission;
			emission.enabled = true;
			collection_particles.Play();
            state++;

			GUIHandler.SetPending(gui_id);

		}
		
		//orbit
		else if(state == 2){
			if (checkpoint == null)//can happen that all checkpoints are taken
			{
				state = 4; //go to body
				return;
			}

			// Speed grows first, and near the target the slowdown is applied in the same frame, so
			// within 86 units it settles toward the 70 floor.
			if(exit_accel < exit_cap*10)
				exit_accel+=exit_rate*2;

            Vector3 goTo = new Vector3(checkpoint.transform.position.x, checkpoint.transform.position.y + checkpointHoverHeight, checkpoint.transform.position.z);//go to the top of the thing

			//go to destination
			float distance = Vector3.Distance(transform.position,goTo);
			if(distance > lockDist){

	
				if(distance < slowdownDist){
					exit_accel-=slowdownRate*Time.deltaTime;
					if(exit_accel < min_slowdownRate){
						exit_accel = min_slowdownRate;
					}
				}
				transform.position = Vector3.MoveTowards(transform.position,goTo,Time.deltaTime*exit_accel);
            }
			else{ //arrived
				// On arrival the pixie sits one unit in front of the checkpoint in z, and the
				// pivot moves here, so state 3 bobs around the hover point.
				transform.position = new Vector3(goTo.x,goTo.y,checkpoint.transform.position.z-1);
				orbitPivot.transform.position = transform.position;
				orbitPivot.transform.rotation = originalRotation;
				orbit.transform.localPosition = new Vector3(orbitHeight,0,0);

				exit_accel = 0;

				state++;
			}

			//flips
			if(transform.position.x > checkpoint.transform.position.x){
				sprite.FlipX = false;
			}
			else if(transform.position.x < checkpoint.transform.position.x){
				sprite.FlipX = true;
			}

		}
		//orbit checkpoint
		else if(state == 3){
			orbitPivot.transform.Rotate(Vector3.forward,Time.deltaTime*orbitPivotRotateSpeed);

			transform.position = new Vector3(orbitPivot.transform.position.x,orbit.transform.position.y, transform.position.z);

			//flips
			if(transform.position.x > checkpoint.transform.position.x){
				sprite.FlipX = false;
			}
			else if(transform.position.x < checkpoint.transform.position.x){
				sprite.FlipX = true;
			}
		}

		//exit body
		else if(state == 4){
			// The GUI slot is set white on every frame of state 4.
			GUIHandler.SetPixie(gui_id,Color.white);

			if(exit_accel < exit_cap*10)
				exit_accel+=exit_rate*2;

			if(exit_portal != null){
				// Distance is measured before this frame's move. Under 8, the pixie sits just in
				// front of the portal in z; otherwise it sits at local z -4. Under 2, the trip
				// ends.
				float distance = Vector3.Distance(transform.position,exit_portal.GetPivotPosition());
				transform.position = Vector3.MoveTowards(transform.position,exit_portal.GetPivotPosition(),Time.deltaTime*exit_accel);


				if(distance < 8f){
					transform.position = new Vector3(transform.position.x,transform.position.y, exit_portal.GetPivotPosition().z-1);
				}else{
					transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y,-4);
				}

				//exit end
                if (distance < 2f)
                {
					ParticleSystem.EmissionModule emission = collection_particles.emission;
					emission.enabled = true;
					collection_particles.Play();
					// Particles are unparented before the pixie is hidden, so the burst stays at
					// the portal; a collected pixie's burst object goes with it.
					collection_particles.transform.parent = null;

					// A collected pixie is destroyed along with its particles. Otherwise it is
					// parked at ripLoc, hidden and made non-collidable in state 10, where Update
					// only keeps its marker particles following it.
					if(collected){
						Destroy(collection_particles.gameObject);
						Destroy(gameObject);
					}else{ //we not at spawn yet
						transform.position = ripLoc;	
						state = 10;//done drop
						GetComponent<Collider>().enabled = false;
						GetComponent<Renderer>().enabled = false;
					}
                }

				//flips
				if(transform.position.x > exit_portal.GetPivotPosition().x){
					sprite.FlipX = false;
				}
				else if(transform.position.x < exit_portal.GetPivotPosition().x){
					sprite.FlipX = true;
				}
			}
		}else if(state == 10){

		}
	}

	/// <summary>
	/// Returns a pixie in any state but 0 to its start spot. The pivot goes back to its first
	/// position and unrotated angle, the GUI slot turns gray, the particles are re-parented, and
	/// visibility, collision and speed are restored.
	/// </summary>
	public void Reset(){
		if(state == 0)//if it's at start just stop w/o resetting
			return;

		orbitPivot.transform.position = original_orbitPivot_position;
		orbitPivot.transform.rotation = originalRotation;
		orbit.transform.localPosition = new Vector3(orbitHeight,0,0);

		GUIHandler.SetPixie(gui_id,new Color(0.3f,0.3f,0.3f));

		state = 0;
		// As in state 0, x comes from the pivot and y from the orbit, but z comes from startLoc.
		transform.position = new Vector3(orbitPivot.transform.position.x,orbit.transform.position.y, startLoc.z);
		sprite.FlipX = startFlipX;

		//reset particles
		ParticleSystem.EmissionModule emission = collection_particles.emission;
		emission.enabled = false;
		collection_particles.transform.parent = transform;
		collection_particles.transform.localPosition = Vector3.zero;

		//visible,collidable
		GetComponent<Renderer>().enabled = true;
		GetComponent<Collider>().enabled = true;

		exit_accel = 0;

	}

	//GO SIGNAL
	void OnTriggerEnter(Collider other){
		// Only an object whose name contains Hue, touching in state 0, starts collection; the
		// collider is then disabled so this fires once.
		if(other.name.Contains("Hue") && state == 0){
			MainScript.FlashBrightness(100);

			mainScript.Pixie_SetPending(this);
			state = 1;	

			GetComponent<Collider>().enabled = false;
			MainScript.PlaySound("Pixie", false, false);
		}
	}

	internal void Collect()
	{
		// Pixies at state 2 or later turn white in the GUI and head for the portal, except one
		// already parked in state 10, which stays there.
		if (state >= 2) {
			GUIHandler.SetPixie(gui_id,Color.white);

			if(state != 10) //we not dropped yet
				state = 4;//go to body
		}
	}
}
