/*
 * Pools particles that burst out with a random physics impulse, trail, then park at WAIT_LOC until
 * reused. Each instance joins a shared static array in Awake. Callers take a free one from GetNext
 * and call activate. The first Update after activation applies the force, and either the lifetime
 * check or the scheduled Sleep returns it to the pool.
 */
using UnityEngine;

public class DeathParticleScript : MonoBehaviour {
	public static readonly Vector3 WAIT_LOC = new Vector3(-9999.0f, -9999.0f, -9999.0f);
	public float lifetimeInSeconds = 12.0f;
	
	private bool isWater;
	public  bool activated;
	public        float bornTime = -1;
	
	private float explodeMagnitude = 100000.0f;
	private float explodeScaleX = 1.0f;
	private float explodeScaleY = 1.5f;
	
	private float explodeWaterFactor = 0.2f;
	
	public TrailRenderer trailR;

    public static DeathParticleScript[] pool;
    private static int pool_index = 0;
	public bool initFlag = true;
	
	// singleton
	private static DeathParticleScript m_instance;
	
    private tk2dSprite sprite;

    /// <summary>
    /// Searches from pool_index to the end, then the whole array. pool_index moves just past the
    /// returned slot, wrapping to 0. Returns null when every particle is active.
    /// </summary>
    public static DeathParticleScript GetNext()
    {
        // faster loop by searching the rest
        for (int i = pool_index; i < pool.Length; i++)
        {
            if (!pool[i].activated)
            {
                pool_index = i + 1;
                if (pool_index >= pool.Length)
                {
                    pool_index = 0;
                }
                return pool[i];
            }
        }

        // if that fails, search everything else
        for (int i = 0; i < pool.Length; i++)
        {
            if (!pool[i].activated)
            {
                pool_index = i + 1;
                if (pool_index >= pool.Length)
                {
                    pool_index = 0;
                }
                return pool[i];
            }
        }

        return null;
    }

	void Awake() {
		// The first instance to wake starts an empty pool; every instance, that one included, then
		// grows the array by one and appends itself.
		if (m_instance == null) {
			m_instance = this;
			pool = new DeathParticleScript[0];
		}
		System.Array.Resize(ref pool, pool.Length + 1);
		pool[pool.Length - 1] = this;
	}
	
	// Use this for initialization
	void Start () {
		trailR = GetComponent<TrailRenderer>();
		sprite = GetComponent<tk2dSprite>();
		// Idle particles keep Update off; activate switches it back on.
		enabled = false;
	}
	
	public void activate(Vector3 loc, bool isWater = false, bool trail = true) {
		enabled = true;
		transform.position = loc;
		activated = true;
		trailR.enabled = trail;
		this.isWater = isWater;
		// Integer Random.Range excludes the upper bound, so Sleep fires after 1 to 9 whole
		// seconds.
		Invoke("Sleep", Random.Range(1, 10));
	}
	
	// Update is called once per frame
	void Update () {
		if (activated) {
			
            // Runs once per activation. The impulse is random in both axes, up to ±100000 in x and
            // ±150000 in y, cut to a fifth for water.
            if (initFlag)
            {
                GetComponent<Rigidbody>().isKinematic = false;
                bornTime = Time.time;
                float factor = 1.0f;
                if (isWater)
                {
                    factor = explodeWaterFactor;
                    isWater = false;
                }

                float x = explodeScaleX * ((Random.value * 2.0f) - 1.0f) * explodeMagnitude * factor;
                float y = explodeScaleY * ((Random.value * 2.0f) - 1.0f) * explodeMagnitude * factor;
                GetComponent<Rigidbody>().AddForce(x, y, 0.0f);
                initFlag = false;
                return;
            }
            
			// Same reset as Sleep, applied lifetimeInSeconds after the burst.
			if (Time.time - bornTime > lifetimeInSeconds) {
				activated = false;
				GetComponent<Rigidbody>().isKinematic = true;
				trailR.enabled = false;
                initFlag = true;
				transform.position = WAIT_LOC;
			}
		} else {
			enabled = false;
		}
	}
    internal void Sleep()
    {
        activated = false;
        GetComponent<Rigidbody>().isKinematic = true;
        trailR.enabled = false;
        initFlag = true;
        transform.position = WAIT_LOC;
    }
    internal void SetColor(Color color)
    {
        sprite.color = color;
    }
}
