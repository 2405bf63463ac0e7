/*
 * Fires a projectile every delay seconds along one axis, after an optional initial_delay, and
 * tells each shot where to stop. Start works out the firing direction and casts a ray along it on
 * the ground layer to find wallLoc, the point where shots end. Update keeps the firing schedule,
 * plays a muzzle puff and a sound, and spawns a projectile of a randomly chosen colour aimed at
 * wallLoc.
 */
using UnityEngine;

public class SpitterScript : MonoBehaviour {

	public float initial_delay = 0;

	private float timer = -1;
	
	public float delay = 2f;
	
	public float speed =  256f;
	
	public bool flip = false;
	
	public float shiftUpPix = 0;
	
	public float shiftRightPix = 0;
	
	public bool isHorz = true;
	
	public float maxDistTiles = 100;
	
	private ParticleSystem puff;
	
	public Vector3 wallLoc;
	
	private RaycastHit rayHit;
	
	public bool printDebug = false;

	private Vector3 correctDir;
	
	// Use this for initialization
	void Start () {
		this.transform.Translate(Vector3.up * shiftUpPix);
		this.transform.Translate(Vector3.right * shiftRightPix);
		// The puff is moved 16 units along the firing direction, but only for horizontal spitters.
		puff = ((GameObject)Instantiate (Resources.Load ("SpitterPuffParticles"), this.transform.position, this.transform.rotation)).GetComponent<ParticleSystem>();
		if (isHorz) {
			if (!flip) {
				puff.transform.position += Vector3.right * 16;
			} else {
				puff.transform.position += Vector3.left * 16;
			}
		}
		correctDir = Vector3.right;
		if (isHorz) {
			if (flip) {
				correctDir = Vector3.left;
			}
		} else {
			if (flip) {
				correctDir = Vector3.down;
			} else {
				correctDir = Vector3.up;
			}
		}
		// Distances are counted in tiles of 32 units, so maxDistTiles 100 allows a ray of 3200
		// units; when nothing is hit, wallLoc is placed at that full distance.
		if (Physics.Raycast (this.transform.position, correctDir, out rayHit, this.maxDistTiles * 32f, MarioScript.mask (MainScript.LAYER_GROUND))) {
			wallLoc = rayHit.point;
		} else {
			if (!flip) {
				if (isHorz) {
					wallLoc = new Vector3(this.transform.position.x + this.maxDistTiles * 32f, this.transform.position.y, this.transform.position.z);
				} else {
					wallLoc = new Vector3(this.transform.position.x, this.transform.position.y + this.maxDistTiles * 32f, this.transform.position.z);
				}
			} else {
				if (isHorz) {
					wallLoc = new Vector3(this.transform.position.x - this.maxDistTiles * 32f, this.transform.position.y, this.transform.position.z);
				} else {
					wallLoc = new Vector3(this.transform.position.x, this.transform.position.y - this.maxDistTiles * 32f, this.transform.position.z);
				}
			}
		}
		if (this.printDebug) {
			print (wallLoc);
		}
    }
	
	// Update is called once per frame
	void Update () {
		
		// The value -1 marks that the schedule has not started; the first frame only sets the time
		// of the first shot.
		if (timer == -1) {
			timer = Time.time + initial_delay;
			return;
		}
		
		if (Time.time > timer) {
			// Subtracting the overshoot keeps shots on a fixed grid: a timer of 5.0 reached at
			// 5.03 gives extra_delay 0.03 and a next timer of 7.0 rather than 7.03.
			float extra_delay = Time.time - this.timer;
			this.timer = Time.time + delay - extra_delay;
			
			ParticleSystem.EmissionModule em = puff.emission;
			em.enabled = true;
			puff.Play ();
			if (GetComponent<Renderer>().isVisible) {
				MainScript.PlaySound ("SpitterFire", false, true);
			}
			
			SpitterProjectileScript pro = null;
			// The integer overload excludes the upper bound, so the values 0 to 3 each pick one of
			// the four colours with equal chance.
			int type = Random.Range (0, 4);
			if (type == 0) {
				pro = ((GameObject)Instantiate (Resources.Load ("SpitterProjGreenPrefab"), this.transform.position, this.transform.rotation)).GetComponent<SpitterProjectileScript>();
			} else if (type == 1) {
				pro = ((GameObject)Instantiate (Resources.Load ("SpitterProjBluePrefab"), this.transform.position, this.transform.rotation)).GetComponent<SpitterProjectileScript>();
			} else if (type == 2) {
				pro = ((GameObject)Instantiate (Resources.Load ("SpitterProjPurplePrefab"), this.transform.position, this.transform.rotation)).GetComponent<SpitterProjectileScript>();
			} else {
				pro = ((GameObject)Instantiate (Resources.Load ("SpitterProjRedPrefab"), this.transform.position, this.transform.rotation)).GetComponent<SpitterProjectileScript>();
			}
			// These fields are set before the projectile's Start runs, so it orients itself from
			// them.
			pro.flip = flip;
			pro.horz = isHorz;
			pro.speed = speed;
			pro.transform.parent = MarioScript.junk.transform;
			// Moves the shot forward by the way it would have flown in the late time.
			pro.transform.Translate (correctDir * extra_delay * speed);
			pro.endLoc = wallLoc;
			// Shots that never reach wallLoc are still removed after ten seconds.
			Destroy (pro.gameObject, 10.0f);
		}
		
	}
}
