/*
 * Moves a projectile straight up until it reaches a ceiling or a height limit, then replaces it
 * with a short-lived explosion.
 */
using UnityEngine;

public class MopzPreojectileScript : MonoBehaviour {
    public float speed = 512.0f;
    public float maxDist = 1500.0f;
    public LayerMask layers;
    private RaycastHit rayHit;
    private float upperY;
    private bool setY;

	// Use this for initialization
	void Start () {
        // The stop height is the first hit above, at most maxDist higher. From y 100, a ceiling at
        // 300 gives 300 and one at 2000 gives 1600; with no hit it is 1600 too.
        if (Physics.Raycast(transform.position, Vector3.up, out rayHit, MarioScript.RAYCAST_MAX_DIST, layers))
        {
            upperY = rayHit.point.y;

            if (upperY - transform.position.y >= maxDist)
            {
                upperY = transform.position.y + maxDist;
            }
            setY = true;
        }
        else
        {
            upperY = transform.position.y + maxDist;
            setY = true;
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (transform.position.y < upperY && setY == true)
        {
            transform.Translate(Vector3.up * Time.deltaTime * speed);
        }
        else
        {
            // The explosion sits 5 units along -z, is parented under MarioScript.junk and is
            // removed after 3 seconds.
            GameObject particle = (GameObject)Instantiate(Resources.Load("Prefabs/Particles/SmallExplosionPrefab"), transform.position + (Vector3.back * 5.0f), transform.rotation);
            ParticleSystem particles = particle.GetComponent<ParticleSystem>();
            particles.gameObject.transform.parent = MarioScript.junk.transform;
            ParticleSystem.EmissionModule emission = particles.emission;
            emission.enabled = true;
            particles.Play();
            
            Destroy(particles.gameObject, 3.0f);
            Destroy(gameObject);
        }
	}
}
