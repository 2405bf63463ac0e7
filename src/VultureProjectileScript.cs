/*
 * Drives one pooled projectile for the vulture-wizard fight. It moves in a straight line, bounces
 * off ground-layer surfaces, damages monsters it touches, and is switched on and off instead of
 * being destroyed. Activate and Deactivate toggle the component, renderer, collider and trail
 * particles together. The spawner treats `enabled == false` as meaning the projectile is free for
 * reuse. The trail particle system is moved under the shared junk object whenever the projectile
 * stops, so it can keep fading on its own.
 */
using UnityEngine;

public class VultureProjectileScript : MonoBehaviour {

	public Vector3 direction;
	public float rate;
	public ParticleSystem particles;
	/// <summary>
	/// Time of the last Activate call; OnTriggerEnter ignores monster contacts for 0.25 s after it.
	/// </summary>
	float timer;
	public GameObject fired;
	public tk2dSprite sprite;
	/// <summary>
	/// Last time the renderer was visible; Update deactivates the projectile 5 s after this stops
	/// being refreshed.
	/// </summary>
	public float timer_deactivate;

	// Use this for initialization
	void Start () {
        sprite = GetComponent<tk2dSprite>();
		timer = Time.time;
        // Pooled instances start hidden and disabled until a spawner calls Activate.
        Deactivate();
        transform.parent = MarioScript.junk.transform;
    }

    void emitDeathParticles()
    {
        // Takes up to 25 particles from the shared pool and stops early when GetNext returns null,
        // so fewer appear if the pool is exhausted.
        int count = 0;
        while (count < 25)
        {
            DeathParticleScript deathParticleScript = DeathParticleScript.GetNext();
            if (deathParticleScript==null)
            {
                break;
            }
            else
            {
                deathParticleScript.activate(transform.position, false, false);
                deathParticleScript.lifetimeInSeconds = 3;
                deathParticleScript.SetColor(new Color(1, Random.Range(.4f, .8f), .2f));
                deathParticleScript.transform.localScale = Vector3.one * Random.Range(0.25f, 0.75f);
                count++;
            }
        }
    }
	// Update is called once per frame
	void Update () {
		// Speed is rate units per second along direction, so direction should be normalized for
		// rate to mean speed.
		transform.Translate (direction * Time.deltaTime * rate);
		// Fire-prefab sprites are flipped vertically while moving upward.
		if (this.name.Contains ("WizardFirePrefab")) {
			if(direction.y>0){
				sprite.FlipY = true;
			}else{
				sprite.FlipY = false;
			}
		}

		RaycastHit hit;
		// Each of the four 8-unit probes pushes the projectile away from the surface by the hit
		// distance and negates the velocity component on that axis. A ceiling 3 units above moves
		// it 3 units down and turns upward motion downward.
		if(Physics.Raycast(this.transform.position, Vector3.up, out hit, 8, 1<<MainScript.LAYER_GROUND)){
			Puff();
			transform.position = new Vector3(
                    this.transform.position.x,
							        this.transform.position.y - hit.distance,
							        0);
			float direction_y = direction.y *-1.0f;
			direction = new Vector3(direction.x,
					direction_y,
					0);
			if(this.GetComponent<Renderer>().isVisible){
				MainScript.PlaySound("BallHit", false, false);
			}
		}
		if(Physics.Raycast(this.transform.position, -Vector3.up, out hit, 8, 1<<MainScript.LAYER_GROUND)){
			Puff();
			transform.position = new Vector3(
					this.transform.position.x,
					this.transform.position.y + hit.distance,
					0);
			float direction_y = direction.y *-1.0f;
			direction = new Vector3(direction.x,
					direction_y,
					0);
			if(this.GetComponent<Renderer>().isVisible){
				MainScript.PlaySound("BallHit", false, false);
			}
		}
		if(Physics.Raycast(this.transform.position, Vector3.left, out hit, 8, 1<<MainScript.LAYER_GROUND)){
			Puff();
			transform.position = new Vector3(this.transform.position.x+hit.distance,
					this.transform.position.y,
					0);
			float direction_x = direction.x *-1.0f;
			direction = new Vector3(direction_x,
					direction.y,
					0);
			if(this.GetComponent<Renderer>().isVisible){
				MainScript.PlaySound("BallHit", false, false);
			}
		}
		if(Physics.Raycast(this.transform.position, Vector3.right, out hit, 8, 1<<MainScript.LAYER_GROUND)){
			Puff();
			transform.position = new Vector3(this.transform.position.x-hit.distance,
					this.transform.position.y,
					0);
			float direction_x = direction.x *-1.0f;
			direction = new Vector3(direction_x,
					direction.y,
					0);
			if(this.GetComponent<Renderer>().isVisible){
				MainScript.PlaySound("BallHit", false, false);
			}
		}

		//Cleanup: shoot only comes out when visible and stops:
		//5 seconds after not visible
		//or when above 2000

		if (this.GetComponent<Renderer> ().isVisible) {
			// Visibility keeps resetting the 5-second cleanup window.
			timer_deactivate = Time.time;
		}else if(Time.time > timer_deactivate + 5.0f){
			Deactivate();
		}else if(transform.position.y > 2000){
			Deactivate();
		}
	}

	public void Activate(Vector3 position){
		this.transform.position = position;
		timer = Time.time;

		if (particles) {
			// Reattaches the trail, which Deactivate and hits leave under the junk object.
			particles.transform.parent = this.gameObject.transform;
			particles.transform.localPosition = Vector3.zero;
			var emission = particles.emission;
			emission.enabled = true;
			particles.Play ();
		}

		this.enabled = true;
		this.gameObject.GetComponent<Renderer> ().enabled = true;
		this.GetComponent<Collider> ().enabled = true;

		sprite.enabled = true;

		timer_deactivate = Time.time;
	}

	public void Deactivate(){
		if (MarioScript.junk) {
			// Detaching first lets the stopped trail stay where it is instead of moving with the
			// hidden projectile.
			particles.transform.parent = MarioScript.junk.transform;
		}
		particles.Stop ();

		var emission = particles.emission;
		emission.enabled = false;

		GetComponent<Collider> ().enabled = false;
		this.enabled = false;
		this.gameObject.GetComponent<Renderer> ().enabled = false;
	}

	void OnTriggerEnter(Collider other){
		// Touching the player only puffs and stops the trail emission; the projectile keeps
		// flying.
		if (other.gameObject.layer == MainScript.LAYER_PLAYER) {
			Puff ();
			particles.transform.parent = MarioScript.junk.transform;
			var emission = particles.emission;
			emission.enabled = false;
		}

		if (other.gameObject.layer == MainScript.LAYER_MONSTER) {
			if(other.gameObject.name.Contains("Projectile"))
				return;
			if(other.gameObject.name.Contains("Wizard"))
				return;
			// Grace period stops a freshly fired shot from hitting something it spawns inside.
			if(Time.time < timer+0.25f)
				return;
			// Objects named Flop are destroyed outright, with shake, sound and 25 death particles.
			if(other.gameObject.name.Contains("Flop")){
				CameraScript.CameraShake(11, 2);
				MainScript.PlaySound("EnemyHit2", false, false);
				emitDeathParticles();
				Puff();
				Deactivate();
				Destroy(other.gameObject);
			}else{
				Transform parent = other.transform.parent;
				BossVultureScript bossVulture = null;
				// Walks up from the collider's parent to find the vulture root and calls its Hit;
				// the projectile is deactivated either way.
				while(parent.parent!=null){
					parent = parent.parent;
					if(parent.gameObject.name.Contains("VulturePrefab")){
						MainScript.PlaySound("EnemyHit", false, false);
						bossVulture = (BossVultureScript)(parent.gameObject.GetComponent(typeof(BossVultureScript)));
						bossVulture.Hit();
						Deactivate();
						break;
					}
				}
				Puff();
				particles.transform.parent = MarioScript.junk.transform;
				var emission = particles.emission;
				emission.enabled = false;
				Deactivate();
			}

		}
	}

	void Puff(){
		// Spawns a one-off puff effect under the junk object and destroys it after 1.5 s.
		ParticleSystem system = ((GameObject)Instantiate(Resources.Load("SpitterPuffParticles"), transform.position, transform.rotation)).GetComponent<ParticleSystem>();
		system.transform.position = transform.position;
		var emission = system.emission;
		emission.enabled = true;
		system.Play ();
		system.transform.parent = MarioScript.junk.transform;
		Destroy (system.gameObject, 1.5f);
	}
}
