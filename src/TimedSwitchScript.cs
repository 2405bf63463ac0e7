/*
 * Runs a switch tied to the spiked walls that share its relatedWallId. activate() calls activate
 * on those walls, plays TimerEnabled with lights and turns off the switch's collider. Update polls
 * the walls and calls deactivate() once all of them are DOWN, which shows TimerActive and turns
 * the collider back on. The switch also bobs vertically through an orbiting child object.
 */
using UnityEngine;

public class TimedSwitchScript : MonoBehaviour {

    public int relatedWallId;
    public float shiftRightPix;

    tk2dSpriteAnimator spriteAnimation;
    GameObject orbitPivot;
    GameObject orbit;
    ParticleSystem lights;
    MainScript mainScript;

    float checkWallsTime = 0.01f;
    /// <summary>
    /// Starting at -1 makes the first Update pass the 0.01 second check.
    /// </summary>
    float lastCheckedWalls = -1.0f;

    public bool initFlag = true;
    float orbitPivotRotateSpeed = 60f;
    float orbitHeight = 10;

    // Use this for initialization
    void Start () {
        spriteAnimation = GetComponent<tk2dSpriteAnimator>();
        transform.Translate(Vector3.right * shiftRightPix);
        mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();

        orbitPivot = new GameObject();
        orbitPivot.transform.position = transform.position;
        orbitPivot.name = "orbitPivot";
        // Update copies the orbit's y onto the switch, giving a bob of up to 10 units that
        // completes a turn every 6 seconds at 60 degrees per second.
        orbitPivot.transform.Rotate(Vector3.forward, UnityEngine.Random.Range(0, 200f));

        orbit = new GameObject();
        orbit.transform.parent = orbitPivot.transform;
        orbit.name = "orbit";
        orbit.transform.localPosition = new Vector3(orbitHeight, 0, 0);

        // The lights system plays from Start with emission off, so enabling emission in activate
        // shows particles without restarting the system.
        lights = ((GameObject)Instantiate(Resources.Load("Prefabs/Particles/CheckpointLightsPrefab"))).GetComponent<ParticleSystem>();
        lights.transform.parent = transform;
        lights.transform.localPosition = new Vector3(0, 0, 0.1f);
        ParticleSystem.EmissionModule emission = lights.emission;
        emission.enabled = false;
        lights.Play();
    }
	
	// Update is called once per frame
	void Update () {
        orbitPivot.transform.Rotate(Vector3.forward, Time.deltaTime * orbitPivotRotateSpeed);
        transform.position = new Vector3(
                    orbitPivot.transform.position.x,
                    orbit.transform.position.y,
                    transform.position.z);


        float currTime = Time.time;
        if (currTime - lastCheckedWalls > checkWallsTime) {
            // If no wall has this id, the flag stays true and deactivate runs on every check.
            bool allDownWall = true;
            foreach (SpikedWallScript spikedWallScript in mainScript.spikeWalls) {
                if (spikedWallScript.wallSetId == relatedWallId && spikedWallScript.status != SpikedWallScript.DOWN) {
                    allDownWall = false;
                }
            }
            if (allDownWall) {
                deactivate();
            }
            lastCheckedWalls = currTime;
        }
    }

    public void deactivate() {
        if (!spriteAnimation.IsPlaying("TimerActive")) {
            ParticleSystem.EmissionModule emission = lights.emission;
            emission.enabled = false;
            spriteAnimation.Play("TimerActive");
        }
        // Re-enabling the collider lets the switch be triggered again. deactivate repeats on each
        // check while the walls stay down, and the IsPlaying guard keeps the clip from restarting.
        GetComponent<Collider>().enabled = true;

        
    }

    public void activate() {

        foreach (SpikedWallScript spikedWallScript in mainScript.spikeWalls) {
            if (spikedWallScript.wallSetId == relatedWallId) {
                spikedWallScript.activate();
            }
        }


        if (!spriteAnimation.IsPlaying("TimerEnabled")) {
            ParticleSystem.EmissionModule emission = lights.emission;
            emission.enabled = true;
            spriteAnimation.Play("TimerEnabled");
        }
        GetComponent<Collider>().enabled = false;
    }
}
