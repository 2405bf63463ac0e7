/*
 * Turns a scene object into an invisible tutorial waypoint. Start shifts it right, hides it,
 * stores it in TutorialPixieScript.triggerLocs at triggerID, and raises lastTrigger to the highest
 * id seen.
 */
using UnityEngine;

public class TutorialTriggerScript : MonoBehaviour {

    public static readonly byte TYPE_PASS = 1;
    public static readonly byte TYPE_STOP = 0;
    public int triggerID = -1;
    public byte triggerType;
    public float speedToThis = 150;
    public bool animateFloat = false;
    public bool printStartLoc = false;

    public float shiftRight;
    
    // Use this for initialization
    void Start () {
        transform.Translate(Vector3.right * shiftRight);

        if (printStartLoc) {
            print("trigger at "+ transform.position);
        }
        GetComponent<Renderer>().enabled = false;
        GetComponent<Collider>().enabled = false;
        if (TutorialPixieScript.lastTrigger < triggerID) {
            TutorialPixieScript.lastTrigger = triggerID;
        }
        // The default -1 stores nothing, and ids above 199 fall outside the 200-slot table.
        if (triggerID >= 0) {
            TutorialPixieScript.triggerLocs[triggerID] = this;
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
