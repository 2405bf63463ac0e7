/*
 * Acts as a one-shot lock. activate() sets was_activated, calls activate on the skull spiked walls
 * and kill on the chasers that share relatedWallId, then hides the switch behind a vanish burst.
 * While activated, Update polls: with hasWall it waits for every matching wall to be RISEN,
 * otherwise for the player to respawn. deactivate() then shows the switch, its collider and
 * LockEnabled again and clears the flag.
 */
using UnityEngine;

public class TimedSwitchScriptSkulls : MonoBehaviour {
    
    public int relatedWallId;
    public float shiftRightPix;

    tk2dSpriteAnimator spriteAnimation;
    GameObject orbitPivot;
    GameObject orbit;
    ParticleSystem lights;
    MainScript mainScript;
    public ParticleSystem vanish;
    /// <summary>
    /// Gates the polling in Update; activate sets it and deactivate clears it.
    /// </summary>
    bool was_activated = false;

    float checkWallsTime = 0.01f;
    float lastCheckedWalls = -1.0f;

    public bool initFlag = true;
    /// <summary>
    /// Chooses what ends an activation: all matching walls RISEN, or the player respawning.
    /// </summary>
    public bool hasWall = true;
    float orbitPivotRotateSpeed = 60f;
    float orbitHeight = 10;
    
    void Start () {
        spriteAnimation = GetComponent<tk2dSpriteAnimator>();
        transform.Translate(Vector3.right * shiftRightPix);
        mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();

        orbitPivot = new GameObject();
        orbitPivot.transform.position = transform.position;
        orbitPivot.name = "orbitPivot";
        orbitPivot.transform.Rotate(Vector3.forward, Random.Range(0, 200f));

        orbit = new GameObject();
        orbit.transform.parent = orbitPivot.transform;
        orbit.name = "orbit";
        orbit.transform.localPosition = new Vector3(orbitHeight, 0, 0);

        // The lights play with emission off, and within this class their emission is only ever
        // switched off.
        lights = ((GameObject)Instantiate(Resources.Load("Prefabs/Particles/CheckpointLightsPrefab"))).GetComponent<ParticleSystem>();
        lights.transform.parent = transform;
        lights.transform.localPosition = new Vector3(0, 0, 0.1f);
        ParticleSystem.EmissionModule emission = lights.emission;
        emission.enabled = false;
        lights.Play();

        if (!spriteAnimation.IsPlaying("LockEnabled")) {
            spriteAnimation.Play("LockEnabled");
        }
    }
	
	// Update is called once per frame
	void Update () {
        orbitPivot.transform.Rotate(Vector3.forward, Time.deltaTime * orbitPivotRotateSpeed);
        transform.position = new Vector3(
                    orbitPivot.transform.position.x,
                    orbit.transform.position.y,
                    transform.position.z);


        float currTime = Time.time;
        // The early return comes after the bob, so an inactive switch still moves but never polls.
        if (!was_activated) {
            return;
        }
        if (currTime - lastCheckedWalls > checkWallsTime) {
            if (hasWall) {
                bool allRisenWall = true;
                foreach (SpikedWallScriptSkulls spikedWallScript in mainScript.spikeWallsSkulls) {
                    if (spikedWallScript.wallSetId == relatedWallId && spikedWallScript.status != SpikedWallScriptSkulls.RISEN) {
                        allRisenWall = false;
                    }
                }
                if (allRisenWall) {
                    deactivate();
                }
                lastCheckedWalls = currTime;
            } else {
                // This branch leaves lastCheckedWalls unchanged, so the respawn check runs every
                // frame rather than every 0.01 seconds.
                if (mainScript.player.IsRespawning()) {
                    deactivate();
                }
            }
        }

        
    }

    public void deactivate() {
        if (!spriteAnimation.IsPlaying("LockEnabled")) {
            spriteAnimation.Play("LockEnabled");
        }

        // vanish is started if idle and its emission switched on both when the switch appears and
        // when it hides.
        if (!vanish.isPlaying) {
            vanish.Play();
        }
        ParticleSystem.EmissionModule emis = vanish.emission;
        emis.enabled = true;


        ParticleSystem.EmissionModule emission = lights.emission;
        emission.enabled = false;
        
        GetComponent<Renderer>().enabled = true;
        GetComponent<Collider>().enabled = true;
        was_activated = false;

    }

    public void activate() {

        was_activated = true;

        foreach (SpikedWallScriptSkulls spikedWallScript in mainScript.spikeWallsSkulls) {
            if (spikedWallScript.wallSetId == relatedWallId) {
                spikedWallScript.activate();
            }
        }

        foreach (ChaserScript skull in mainScript.skulls) {
            if (skull.wallSetId == relatedWallId) {
                skull.kill();
            }
        }

        if (!vanish.isPlaying) {
            vanish.Play();
        }
        ParticleSystem.EmissionModule emis = vanish.emission;
        emis.enabled = true;

        // Hiding the renderer and collider removes the switch until deactivate turns both back on.
        GetComponent<Renderer>().enabled = false;
        GetComponent<Collider>().enabled = false;

    }
}
