/*
 * A skull enemy that wakes when the player comes within activateDist and flies straight at the
 * player at rate units per second. Once it strays beyond tetherRange from its start, it returns
 * home and goes idle on arrival. Overlapping chasers push each other apart through a list filled
 * by the trigger callbacks. Killing it only clears isAlive; the next Update hides it and disables
 * its collider, and a player respawn restores it at its start. It registers itself in MainScript's
 * skulls list in Start and plays a turn animation when it changes facing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChaserScript : MonoBehaviour {

	public float rate = 128;
    public float activateDist = 150;
    public bool activated;
    private Vector3 start_position;
    public bool isAlive = true;
    private tk2dSprite sprite;
    private tk2dSpriteAnimator spriteAnimation;
    List<GameObject> collisions;
    public bool tethering;
    public float tetherRange = 1000;
    private MainScript mainScript;
    private MarioScript player;
    public int wallSetId = -1;
    public ParticleSystem vanish;
    public ParticleSystem particles1;
    public ParticleSystem particles2;
    
    void Awake()
    {
        collisions = new List<GameObject>();
        sprite = GetComponent<tk2dSprite>();
        spriteAnimation = GetComponent<tk2dSpriteAnimator>();
    }
	// Use this for initialization
	void Start () {
        mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();
        mainScript.skulls.Add(this);
        player = mainScript.player;
        // start_position keeps this z, and every move reapplies it, so chasing never changes
        // depth.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -5);
        start_position = transform.position;
	}
	
    void Update()
    {
        // A dead skull's collider is off, which sends no exit, so it leaves the list here.
        collisions.RemoveAll(ob => ob && !ob.GetComponent<Collider>().enabled);
        if (collisions.Count > 0)
        {
            foreach (GameObject ob in collisions)
            {
                // The test skips colliders that have been destroyed but are still in the
                // list.
                if (ob)
                {
                    Vector3 dir = transform.position - ob.transform.position;
                    // Each neighbour pushes this skull away along the line between their centres,
                    // in proportion to distance. A neighbour 10 units off moves it 10*deltaTime,
                    // so closer overlaps push less.
                    transform.position += dir * Time.deltaTime;
                }
            }
        }

        if (activated){
			if (isAlive){
                Vector3 target = player.transform.position;
                if (tethering) {
                    target = start_position;
                    // Home counts as reached within 0.01; both flags are cleared, so the skull can
                    // be woken again.
                    if (Vector3.Distance(target, transform.position) < 0.01f) {
                        transform.position = new Vector3(target.x, target.y, start_position.z);
                        activated = false;
                        tethering = false;
                    }
                }
                else if (Vector3.Distance(transform.position, start_position) > tetherRange) {
                    tethering = true;
                }
                // MoveTowards never overshoots, so the skull stops exactly on its target.
                transform.position = Vector3.MoveTowards(transform.position, target, Time.deltaTime * rate);
                transform.position = new Vector3(transform.position.x, transform.position.y, start_position.z);
            } 			
		}
        else
        {
            
            if (Vector3.Distance(player.transform.position, transform.position) < activateDist)
            {
                activated = true;
            }
        }

        var emission = particles1.emission;
        // The particles stop while the skull is dead or the player is dead.
        emission.enabled = (isAlive & !player.IsDead());
        emission = particles2.emission;
        emission.enabled = (isAlive & !player.IsDead());
        // The renderer and collider follow isAlive every frame; a disabled collider sends no exit
        // to neighbours, which the removal at the top handles.
        GetComponent<Renderer>().enabled = isAlive;
        GetComponent<Collider>().enabled = isAlive;
        // This reset runs every frame the player is respawning and overrides the movement above.
        if (player.IsRespawning()) {
            transform.position = start_position;
            activated = false;
            isAlive = true;
            tethering = false;
        }

        Vector3 chaserTarget;
        if (tethering) {
            chaserTarget = start_position;
        } else {
            chaserTarget = player.transform.position;
        }        
        // A turn plays only when facing must change and no turn is already playing.
        // AnimationCompleted then returns the sprite to "SkullIdle".
        if (chaserTarget.x > transform.position.x) {
            if (!sprite.FlipX && !spriteAnimation.IsPlaying("SkullTurn")) {
                sprite.FlipX = true;
                spriteAnimation.Play("SkullTurn");
                spriteAnimation.AnimationCompleted = ToIdle;
            }
        }
        else {
            if (sprite.FlipX && !spriteAnimation.IsPlaying("SkullTurn")) {
                sprite.FlipX = false;
                spriteAnimation.Play("SkullTurn");
                spriteAnimation.AnimationCompleted = ToIdle;
            }            
        }
    }

    public void kill() {
        isAlive = false;
        // The vanish effect restarts only if it is not already playing.
        if (!vanish.isPlaying) {
            vanish.Play();
        }
        var emission = vanish.emission;
        emission.enabled = true;
    }

    void ToIdle(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
        spriteAnimation.Play("SkullIdle");
    }

    /// <summary>
    /// Only objects whose names contain "Chaser" are tracked, and each is added once.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.name.Contains("Chaser"))
        {
            if (!collisions.Contains(other.gameObject)) collisions.Add(other.gameObject);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (collisions.Contains(other.gameObject))
        {
            collisions.Remove(other.gameObject);
        }
    }
}
