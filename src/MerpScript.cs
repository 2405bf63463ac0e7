/*
 * Walks a creature left and right, turning at walls, at others of its kind and at ledges, and has
 * it stand and play its attack animation when the player is close. state 0 faces left and 1 faces
 * right; Flip toggles both state and sprite mirroring. The two facing blocks are separate ifs, so
 * a turn from left to right runs the right-facing checks in the same frame.
 */
using UnityEngine;

public class MerpScript : MonoBehaviour {
	private tk2dSpriteAnimator spriteAnimation;  
	private RaycastHit rayHit; 
	private int state;
	private MainScript mainScript;
	public LayerMask layers;

	private float rate = 50.0f;
	private Vector3 offset = new Vector3(0.0f, -12.0f, 0.0f);
	private Vector3 horz_offset = new Vector3(16.0f, 0.0f, 0.0f);

	// Use this for initialization
	void Start () {
		spriteAnimation = GetComponent<tk2dSpriteAnimator> ();
		mainScript = GameObject.Find ("MainScript").GetComponent<MainScript> ();
	}

	public void Flip() {
		if (state == 0) {
			state = 1;
			spriteAnimation.Sprite.FlipX = true;
		} else if (state == 1) {
			state = 0;
			spriteAnimation.Sprite.FlipX = false;
		}
	}
	
	// Update is called once per frame
	void Update () {

		// Check distance
		float sqrLen = ( transform.position - mainScript.player.transform.position ).sqrMagnitude;
		// 5000 is a squared distance, so the attack plays within about 70.7 units of the player,
		// and the creature does not move meanwhile.
		if (sqrLen < 5000.0f) {
			if (!spriteAnimation.IsPlaying("Merp_Attacking")) {
				spriteAnimation.Play ("Merp_Attacking");
			}
		} else {
			if (!spriteAnimation.IsPlaying("Merp_Walking")) {
				spriteAnimation.Play ("Merp_Walking");
			}
			
			// IS FACING LEFT
			if (state == 0) {
				
				// check left
				if (Physics.Raycast(transform.position + offset, -Vector3.right, out rayHit, MarioScript.RAYCAST_MAX_DIST, layers)) {
					
					// It steps forward only while the wall ahead is over 16 units away. Otherwise
					// it turns, and a blocking creature of the same kind is flipped too, so both
					// walk apart.
					if (rayHit.distance > 16.0f) {
						transform.Translate (-Vector3.right * Time.deltaTime * rate);
					} else {
						if (rayHit.collider.gameObject.layer == MainScript.LAYER_MONSTER) {
							MerpScript script = rayHit.collider.gameObject.GetComponent<MerpScript>();
							if (script) {
								script.Flip();
							}
						}
						Flip ();
					}
				} else {
					// Nothing ahead in range: open space, so keep walking.
					transform.Translate (-Vector3.right * Time.deltaTime * rate);
				}
				
				// check if ledge
				if (Physics.Raycast(transform.position - horz_offset, -Vector3.up, out rayHit, MarioScript.RAYCAST_MAX_DIST, layers)) {
					
					// The ledge probe starts 16 units ahead. Ground over 16 below it, or none in
					// range, counts as a drop and turns the creature.
					if (rayHit.distance > 16.0f) {
						Flip();
					}
				} else {
					// No ground below in range: a pit, so turn.
					Flip();
				}
			}

			// IS FACING RIGHT
			if (state == 1) {
				
				// check right
				if (Physics.Raycast(transform.position + offset, Vector3.right, out rayHit, MarioScript.RAYCAST_MAX_DIST, layers)) {
					
					if (rayHit.distance > 16.0f) {
						transform.Translate (Vector3.right * Time.deltaTime * rate);
					} else {
						if (rayHit.collider.gameObject.layer == MainScript.LAYER_MONSTER) {
							MerpScript script = rayHit.collider.gameObject.GetComponent<MerpScript>();
							if (script) {
								script.Flip();
							}
						}
						Flip ();
					}
				} else {
					transform.Translate (Vector3.right * Time.deltaTime * rate);
				}
				
				// check if ledge
				if (Physics.Raycast(transform.position + horz_offset, -Vector3.up, out rayHit, MarioScript.RAYCAST_MAX_DIST, layers)) {
					
					if (rayHit.distance > 16.0f) {
						Flip();
					}
				} else {
					Flip();
				}
			}
		}
	}
}
