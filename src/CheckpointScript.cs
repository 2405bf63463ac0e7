/*
 * A checkpoint registers itself in MainScript's checkpoint list on Start, attaches three particle
 * systems as children, and bobs up and down. The bob comes from a point that circles a rotating
 * pivot: only that point's height is copied onto the checkpoint. Activate asks MainScript about
 * the pixie collection and about the checkpoint itself, and plays effects for each answer it gets.
 * Clear returns the checkpoint to its idle look. CompareTo orders checkpoints by checkpointId, so
 * the shared list can be sorted.
 */
using UnityEngine;
using System;

public class CheckpointScript : MonoBehaviour, IComparable<CheckpointScript> 
{

	private tk2dSpriteAnimator spriteAnimation;
	/// <summary>
	/// Start warns if this is still negative. CompareTo sorts by it, and id 0 is hidden when the
	/// camera scrolls.
	/// </summary>
	public int checkpointId = -1;
	
	private MainScript mainScript;
	
	public bool hasActivated;

	private GameObject orbitPivot;
	private GameObject orbit;
	private ParticleSystem lights;
	private ParticleSystem lights_explosion;
	private ParticleSystem collection_particles;
	/// <summary>
	/// Degrees per second of pivot rotation, so 60 gives a full turn every 6 seconds.
	/// </summary>
	private float orbitPivotRotateSpeed = 60;
	/// <summary>
	/// Radius of the orbit point. Only its y is used, so the checkpoint swings 10 units above and
	/// below the pivot.
	/// </summary>
	private float orbitHeight = 10;
	public static Vector3 NO_RESPAWN = new Vector3(-1000f, -1000f, -1000f);

	public override string ToString() {
		return "checkPoint: " + checkpointId + " " + hasActivated + " " + transform.position;
	}

	void Start () 
	{
		spriteAnimation = GetComponent<tk2dSpriteAnimator>();
		spriteAnimation.Play("Enabled");
		
		mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();
		// The checkpoint is added here and not removed in this class.
		mainScript.checkpoints.Add(this);
		
		if( checkpointId < 0 ) {
			Debug.LogWarning("checkpointId < 0, check it: " + checkpointId);
		}
		
		GameObject lightsPrefab =  (GameObject)Instantiate(Resources.Load("Prefabs/Particles/CheckpointLightsPrefab"));
		lights = lightsPrefab.GetComponent<ParticleSystem>();
		lightsPrefab.transform.parent = transform;
		lightsPrefab.transform.localPosition = new Vector3(0,0,0.1f);
		// Emission is switched off but the system still plays, so Activate can start the lights
		// just by enabling emission again, and Clear stop them by switching it off.
		var e = lights.emission;
		e.enabled = false;
		lights.Play();
		
		GameObject lightsExplosionPrefab =  (GameObject)Instantiate(Resources.Load("Prefabs/Particles/CheckpointLightsExplosionPrefab"));
		lights_explosion = lightsExplosionPrefab.GetComponent<ParticleSystem>();
		lightsExplosionPrefab.transform.parent = transform;
		lightsExplosionPrefab.transform.localPosition = new Vector3(0,0,0.1f);
		e = lights_explosion.emission;
		e.enabled = false;
		lights_explosion.Play();
		
		// The checkpoint is raised by 16 before the pivot is placed, so the bob is centred on the
		// raised spot.
		transform.position += Vector3.up*16f;
		orbitPivot = new GameObject();
		orbitPivot.transform.position = transform.position;
		orbitPivot.name = "orbitPivot";
		
		// A random start angle of 0 to 200 degrees keeps several checkpoints from bobbing in step.
		orbitPivot.transform.Rotate(Vector3.forward, UnityEngine.Random.Range(0f,200f));
		orbit = new GameObject();
		orbit.transform.parent = orbitPivot.transform;
		orbit.name = "orbit";
		orbit.transform.localPosition = new Vector3(orbitHeight,0,0);
		
		GameObject collectionParticlesPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/Particles/PixieCollectionPrefab"));
		collection_particles = collectionParticlesPrefab.GetComponent<ParticleSystem>();
		collection_particles.transform.parent = this.transform;
		collection_particles.transform.localPosition = Vector3.zero;
		
		// In scroll mode checkpoint 0 is made invisible and its effects stop. Activate skips its
		// visuals for the same case.
		if( mainScript.mainCamera.isScroll() && checkpointId == 0 ) {
			this.GetComponent<Renderer>().enabled = false;
			lights.Stop();
			lights_explosion.Stop();
			collection_particles.Stop();
		}
	}
	
	void Update () {
		// The return keeps Update from moving an object that is already marked for destruction
		// this frame.
		if (mainScript.hardmode) {
			Destroy(this.gameObject);
			return;
		}

		orbitPivot.transform.Rotate(Vector3.forward, Time.deltaTime*orbitPivotRotateSpeed);
		// With the pivot at height Y and angle θ, the orbit point sits at Y + 10·sin θ. x stays
		// the pivot's x and z is unchanged.
		transform.position = new Vector3(orbitPivot.transform.position.x,orbit.transform.position.y,transform.position.z);
	}

	internal bool Activate() {
		// This is checked on every call whatever ActivateCheckpoint returns. A true result gives
		// the collection burst and explosion.
		if( mainScript.Pixie_Collect(this) ) {

			MainScript.PlaySound("Checkpoint", false, false);

			var e = collection_particles.emission;
			e.enabled = true;
			collection_particles.Play();
			
			
			e = lights_explosion.emission;
			e.enabled = true;
			lights_explosion.Play();
			
		}
		// The method returns true only when MainScript accepts the checkpoint.
		if( mainScript.ActivateCheckpoint(this) ) {
			
			
			if( !mainScript.mainCamera.isScroll() || checkpointId > 0 ) {
				var e = collection_particles.emission;
				e.enabled = true;
				collection_particles.Play();
				
				e = lights.emission;
				// The lights system has been playing since Start, so turning emission back on is
				// enough.
				e.enabled = true;
				
				spriteAnimation.Play("Active");
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// This undoes the lights and animation that Activate set. The collection particles are left
	/// alone.
	/// </summary>
	internal void Clear() {
		var e = lights.emission;
		e.enabled = false;

		spriteAnimation.Play("Enabled");
	}
	
	/// <summary>
	/// The collider is on only while the renderer is visible, so off-screen checkpoints cannot be
	/// triggered.
	/// </summary>
	void OnBecameVisible() {
		this.GetComponent<Collider>().enabled = true;
	}
	
	void OnBecameInvisible() {
		this.GetComponent<Collider>().enabled = false;
	}

	/// <summary>
	/// Ascending by checkpointId. Equal ids compare as 0.
	/// </summary>
	public int CompareTo(CheckpointScript other)
	{
		if (checkpointId > other.checkpointId) {
			return 1;
		}
		
		if (checkpointId < other.checkpointId) { 
			return -1;
		}
		return 0;
	}
}
