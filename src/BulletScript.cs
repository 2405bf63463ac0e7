/*
 * A projectile that flies in a fixed direction. It stops its fire and tail emission at 4.5
 * seconds, fades its sprite over the last second and is destroyed at 5 seconds. Fire must be
 * called after spawning to set the direction and schedule the destroy. On hitting a ground-layer
 * collider it melts destructible blocks and spawns a puff. It then detaches its two particle
 * systems so they outlive it briefly, and destroys itself.
 */
using UnityEngine;

public class BulletScript : MonoBehaviour {

    public float speed = 160;
    private Vector3 direction;
    public ParticleSystem fire;
    public ParticleSystem tail;
    private float killFireTime = 4.5f;
    private float timer;
    private float killTime = 5;
    private tk2dSprite sprite;
    private float firedTime;
    private float fadeTime = 4;

	// Use this for initialization
	void Start () {
        sprite = GetComponent<tk2dSprite>();
        firedTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
        // direction stays zero until Fire is called, so an unfired bullet does not move.
        transform.Translate(direction * Time.deltaTime * speed);
        if (Time.time - killFireTime > firedTime)
        {
            var emission = fire.emission;
            emission.enabled = false;

            emission = tail.emission;
            emission.enabled = false;
        }
        if (Time.time - fadeTime > firedTime)
        {
            // Alpha runs from 1 at 4 seconds to 0 at 5. At 4.5 seconds it is 1 - 0.5/1 = 0.5.
            sprite.color = new Color(1, 1, 1, 1 - (Time.time - (firedTime + fadeTime)) / (killTime - fadeTime));
        }

    }

    public void Fire(Vector3 d)
    {
        MainScript.PlaySound("SpitterFire", false, true);
        // Normalizing makes travel speed depend only on speed, not on the length of d.
        direction = Vector3.Normalize(d);
        Destroy(gameObject, killTime);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == MainScript.LAYER_GROUND)
        {
            if (other.gameObject.name.Contains("DestructBlock"))
            {
                MeltingScript melt = (MeltingScript)other.gameObject.GetComponent("MeltingScript");
                melt.melt();
            }
            if(GetComponent<Renderer>().isVisible)
                MainScript.PlaySound("SpitterHit", false, true);
            // The puff is parented under the shared junk object and removed after 1.5 seconds.
            ParticleSystem puffParticle = ((GameObject)Instantiate(Resources.Load("SpitterPuffParticles"), transform.position, transform.rotation)).GetComponent<ParticleSystem>();
            puffParticle.transform.position = transform.position;
            var emission = puffParticle.emission;
            emission.enabled = true;
            puffParticle.Play();
            puffParticle.transform.parent = MarioScript.junk.transform;
            Destroy(puffParticle.gameObject, 1.5f);

            // Unparenting means the Destroy(gameObject) below does not take the particles with it.
            // Each system is destroyed on its own 1.2 second timer instead.
            fire.transform.parent = null;
            emission = fire.emission;
            emission.enabled = true;
            Destroy(fire.gameObject, 1.2f);

            tail.transform.parent = null;
            emission = tail.emission;
            emission.enabled = true;
            Destroy(tail.gameObject, 1.2f);

            Destroy(gameObject);
        }
    }
}
