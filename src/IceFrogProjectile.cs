/*
 * Launches a projectile once with a fixed force, keeps it on its starting depth, and removes it
 * after a set lifetime. Touching an object whose name contains "Hue" freezes that object's
 * MarioScript. Touching the ground layer spawns a puff particle effect instead. In both cases the
 * projectile hides itself at once, stops its chill particles, and is destroyed a second later.
 */
using UnityEngine;

public class IceFrogProjectile : MonoBehaviour {

	public float lifetimeInSeconds = 15.5f;
	public float minLifeTimeInSeconds = 2.5f;
	public float bornTime = -1;
	public float explodeMagnitude = 100000f;
	public float explodeScaleX = 1f;
	public float explodeScaleY = 1.5f;
	public float minVelocity = 1f;

	public static int numCreated = 0;
	public static int numDestroyed = 0;
	public float timeUntilResting = 2;
	public bool isNowResting = false;
	public float timeRested = -1;
	public float chillFactor = 0.5f;
	public float chillRestoreSpeed = 3f;

	public ParticleSystem chillEffect;

	public float initZ;
	void Start () {
		bornTime = Time.time;

		// With the defaults the push is 1 × 100000 = 100000 on x and 1.5 × 100000 = 150000 on y,
		// applied only once in Start.
		float x = explodeScaleX*explodeMagnitude;
		float y = explodeScaleY*explodeMagnitude;
		GetComponent<Rigidbody>().AddForce(x,y,0);
		initZ = transform.position.z;
	}

	// Update is called once per frame
	void Update () {

		// z is reset to initZ every frame, so collisions cannot move the projectile off the depth
		// it started at.
		transform.position = new Vector3(transform.position.x, 
		                                 transform.position.y,
		                                 initZ);

		float currentTime = Time.time;

		// bornTime comes from Start, so with the default 15.5 s the projectile is destroyed on the
		// first frame after 15.5 s of life.
		if(currentTime-bornTime > lifetimeInSeconds)
		{
			Destroy(gameObject);
		}
		
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.name.Contains("Hue")){
			MarioScript s = (MarioScript)other.gameObject.GetComponent("MarioScript");
			s.freeze();
			// Hiding now but destroying after 1 s leaves time for chill particles already emitted
			// to finish, since only emission is turned off.
			GetComponent<Collider>().enabled = false;
			GetComponent<Renderer>().enabled = false;
			ParticleSystem.EmissionModule em = chillEffect.emission;
			em.enabled = false;
			Destroy(gameObject, 1f );
		}
		if(other.gameObject.layer == MainScript.LAYER_GROUND)
		{	

			GameObject shatter = (GameObject)Instantiate(Resources.Load("SpitterPuffParticles"), transform.position, transform.rotation);
			ParticleSystem shatterEffect = shatter.GetComponent<ParticleSystem>();
			shatterEffect.transform.position = this.transform.position;
			ParticleSystem.EmissionModule emnew = shatterEffect.emission;
			emnew.enabled = true;
			shatterEffect.Play();

			// The puff is parented under MarioScript.junk and removed 1.5 s later, independently
			// of this projectile.
			shatterEffect.transform.parent = MarioScript.junk.transform;
			Destroy(shatterEffect.gameObject, 1.5f);
			GetComponent<Collider>().enabled = false;
			GetComponent<Renderer>().enabled = false;
			emnew = chillEffect.emission;
			emnew.enabled = false;
			Destroy(gameObject, 1f );
		}
	}

}
