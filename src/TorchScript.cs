/*
 * Tracks a torch's colour and whether it is burning by reading which clip its sprite animator
 * plays, and lets callers light it or put it out. The component and its collider run only while
 * the torch is on screen. A lit torch with canGoOut returns to its idle clip after timeToStayLit
 * seconds.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TorchScript : MonoBehaviour {

    public float startShiftY;
    public string id;
    public int color;
    public int state;
    public tk2dSpriteAnimator spriteAnimation;
    public bool canGoOut;
    public float timeToStayLit;
    public float hueBurnTime;
    public float shiftRightVal;

    public static readonly int COLOR_RED = 0;
    public static readonly int COLOR_GREEN = 1;
    public static readonly int COLOR_BLUE = 2;
    public static readonly int STATE_IDLE = 0;
    public static readonly int STATE_PLAYING = 1;

    public float litTime = -1;
    
    // Use this for initialization
    void Start () {
        // The component stays off until OnBecameVisible enables it, so Update does not run for
        // torches that are off screen.
        enabled = false;
        GetComponent<Collider>().enabled = false;
        spriteAnimation = GetComponent<tk2dSpriteAnimator>();
        transform.Translate(Vector3.right * shiftRightVal);
        transform.Translate(startShiftY * Vector3.up);
    }
	
	// Update is called once per frame
	void Update () {
		if (canGoOut && state == STATE_PLAYING) {
            float time = Time.time;
            // Example: timeToStayLit 3 and litTime 10 put the torch out on the first frame after
            // 13. Because Update stops off screen, a torch that used up its time unseen goes out
            // as soon as it reappears.
            if (time - litTime > timeToStayLit) {
                goOut();
            }
        }

        if (GetComponent<Renderer>().isVisible) {
            GetComponent<Collider>().enabled = true;
            // The checks are independent, so the last matching clip wins, and no match leaves
            // color and state unchanged.
            if (spriteAnimation.IsPlaying("RedIdle")) {
                color = COLOR_RED;
                state = STATE_IDLE;
            }
            if (spriteAnimation.IsPlaying("RedPlaying")) {
                color = COLOR_RED;
                state = STATE_PLAYING;
            }
            if (spriteAnimation.IsPlaying("GreenIdle")) {
                color = COLOR_GREEN;
                state = STATE_IDLE;
            }
            if (spriteAnimation.IsPlaying("GreenPlaying")) {
                color = COLOR_GREEN;
                state = STATE_PLAYING;
            }
            if (spriteAnimation.IsPlaying("BlueIdle")) {
                color = COLOR_BLUE;
                state = STATE_IDLE;
            }
            if (spriteAnimation.IsPlaying("BluePlaying")) {
                color = COLOR_BLUE;
                state = STATE_PLAYING;
            }
        }
    }

    void OnBecameVisible() {
        // In scenes whose name contains mainMenu, the torch stays disabled.
        if (!SceneManager.GetActiveScene().name.Contains("mainMenu")) {  //main menu hack
            enabled = true;
            GetComponent<Collider>().enabled = true;
        }
    }
    void OnBecameInvisible() {
        enabled = false;
        GetComponent<Collider>().enabled = false;
    }

    internal bool IsBurning() {
        if (state == STATE_PLAYING) {
            return true;
        }
        return false;
    }

    internal bool IsIdle() {
        if (state == STATE_IDLE) {
            return true;
        }
        return false;
    }

    internal void Ignite() {
        if (color == COLOR_BLUE) {
            spriteAnimation.Play("BluePlaying");
        }
        if (color == COLOR_GREEN) {
            spriteAnimation.Play("GreenPlaying");
        }
        if (color == COLOR_RED) {
            spriteAnimation.Play("RedPlaying");
        }
        // Re-igniting a burning torch restarts its burn time.
        litTime = Time.time;
        // state still holds the value read in an earlier Update, so the sound plays only when the
        // torch was not already burning.
        if (!IsBurning()) {
            MainScript.PlaySound("FireOn");
        }
    }

    internal void goOut() {
        // state changes at once here, while Ignite leaves it for Update to read from the clip.
        state = STATE_IDLE;
        if (color == COLOR_BLUE) {
            spriteAnimation.Play("BlueIdle");
        }
        if (color == COLOR_GREEN) {
            spriteAnimation.Play("GreenIdle");
        }
        if (color == COLOR_RED) {
            spriteAnimation.Play("RedIdle");
        }
    }
}
