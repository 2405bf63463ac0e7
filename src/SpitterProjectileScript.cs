/*
 * Moves a spitter shot in a straight line along one world axis at speed until it passes endLoc,
 * then removes it with a particle puff. SpitterScript sets flip, horz, speed and endLoc right
 * after spawning, before Start runs. Start uses flip and horz only to orient the sprite.
 */
using UnityEngine;

public class SpitterProjectileScript : MonoBehaviour {

	private ParticleSystem particles;

	public bool flip;
	
	public bool horz;
	
	public float speed;
	
	public Vector3 endLoc;

	public float timeTilCollide = 0.1f;
	
	// Use this for initialization
	void Start () {
		// Keeps the first child that has a ParticleSystem as the trail that die detaches.
		foreach (Transform child in this.transform) {
			if (child.GetComponent<ParticleSystem>()) {
				particles = child.GetComponent<ParticleSystem>();
				break;
			}
		}
		// The collider stays off until the end of the first Update, after the shot has made its
		// first move.
		GetComponent<Collider>().enabled = false;
		if (horz) {
			if (flip) {
				transform.localScale = new Vector3(-1, 1, 1);
			}
		} else {
			// Vertical shots are turned a quarter turn, one way or the other, so they face up or
			// down.
			if (!flip)
				transform.Rotate(0, 0, 90);
			else
				transform.Rotate(0, 0, -90);
		}
    }
	
	// Update is called once per frame
	void Update () {
		
        if (horz) {
            if (!flip) {
                transform.Translate(Vector3.right * Time.deltaTime * this.speed, Space.World);
                // Only the coordinate on the movement axis is compared, so endLoc's other
                // coordinates have no effect.
                if (this.transform.position.x > this.endLoc.x) {
                    die();
                }
            } else {
                transform.Translate(Vector3.left * Time.deltaTime * this.speed, Space.World);
                if (this.transform.position.x < this.endLoc.x) {
                    die();
                }
            }
        } else {
            if (!flip) {
                transform.Translate(Vector3.up * Time.deltaTime * this.speed, Space.World);
                if (this.transform.position.y > this.endLoc.y) {
                    die();
                }
            } else {
                transform.Translate(Vector3.down * Time.deltaTime * this.speed, Space.World);
                if (this.transform.position.y < this.endLoc.y) {
                    die();
                }
            }
        }
        // Destroy in die takes effect later in the frame, so this line still runs on the frame the
        // shot dies.
        GetComponent<Collider>().enabled = true;
	}
	
	private void die() {
		if (GetComponent<Renderer>().isVisible) {
			MainScript.PlaySound ("SpitterHit", false, true);
		}
		ParticleSystem system = ((GameObject)Instantiate (Resources.Load ("SpitterPuffParticles"), this.transform.position, this.transform.rotation)).GetComponent<ParticleSystem>();
		system.transform.position = this.transform.position;
		ParticleSystem.EmissionModule em = system.emission;
		em.enabled = true;
		system.Play ();
		system.transform.parent = MarioScript.junk.transform;
		Destroy (system.gameObject, 1.5f);
		// The trail is detached and its emission is stopped before it is destroyed, so particles
		// already emitted can fade over the next second instead of vanishing with the shot.
		particles.transform.parent = MarioScript.junk.transform;
		em = particles.emission;
		em.enabled = false;
		Destroy (particles.gameObject, 1.0f);
		Destroy (this.gameObject);
	}
	
	
	void OnTriggerEnter(Collider other) {

	}
}
