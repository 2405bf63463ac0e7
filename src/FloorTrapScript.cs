/*
 * A floor trap arms when the player comes near and fires after killDelay. It stays out while the
 * player remains and retracts when they leave or die. IDLE moves to READY and then FIRE;
 * animation-completion callbacks take FIRE to ACTIVE and RESET to IDLE. Touching the trigger
 * during FIRE or ACTIVE kills the player and jumps to RESET. Clip names take a direction prefix
 * from the object's name, and the script disables itself while off screen.
 */
using UnityEngine;

public class FloorTrapScript : MonoBehaviour {
	private const int IDLE	= 0;
	private const int READY	= 1;
	private const int FIRE	= 2;
	private const int ACTIVE	= 3;
	private const int RESET	= 4;

	private MarioScript player;

	private tk2dSpriteAnimator spriteAnimation;

	/// <summary>
	/// When a name holds several direction words the last check wins, so "UpRight" gives Right.
	/// </summary>
	private string prefix = "Up";

	public float killTimer;

	public float killDelay = 0.4f;
	private int state = IDLE;

	void Awake()
	{
		spriteAnimation = GetComponent<tk2dSpriteAnimator>();
		if (name.Contains("Up")) { prefix = "Up"; }
		if (name.Contains("Down")) { prefix = "Down"; }
		if (name.Contains("Left")) { prefix = "Left"; }
		if (name.Contains("Right")) { prefix = "Right"; }
	}

	void Update () {
		//check if this object is outside of the camera, if so, deactivate it
		if (GetComponent<Renderer>().isVisible == false) {
			this.enabled = false;
			return;
		}

		Vector3 dir = MainScript.m_instance.player.transform.position - transform.position;
		float dist = dir.sqrMagnitude;
		// 2000 is a squared distance, so the trap reacts within about 44.7 units.
		if (dist < 2000 && MainScript.m_instance.player.IsDead () == false && state == IDLE) {

			GetComponent<Collider>().enabled = true;
			killTimer = Time.time + killDelay;
			state = READY;
		}

		if (state == READY && Time.time > killTimer) {
			state = FIRE;
		}

		if (state == FIRE) {
			if (spriteAnimation.IsPlaying(prefix + "Trigger") == false) {
				spriteAnimation.Play(prefix + "Trigger");
				// The callback stays assigned until the RESET branch replaces it with MoveToIdle.
				spriteAnimation.AnimationCompleted = MoveToActive;
			}
		}

		if (state == ACTIVE) {
			if (spriteAnimation.IsPlaying(prefix + "Active") == false) {
				spriteAnimation.Play(prefix + "Active");
			}
			if (dist > 2000 || MainScript.m_instance.player.IsDead()) {
				state = RESET;
			}
		}

		if (state == RESET) {
			if (spriteAnimation.IsPlaying(prefix + "Reset") == false) {
				spriteAnimation.Play(prefix + "Reset");
				spriteAnimation.AnimationCompleted = MoveToIdle;
			}
		}
	}
	
	void MoveToActive(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) {
		MainScript.PlaySound ("FloorTrap", false, true);
		state = ACTIVE;
	}

	void MoveToIdle(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
	{
		state = IDLE;
	}
	
	void OnTriggerStay(Collider other)
	{
		if (other.gameObject == MainScript.m_instance.player.gameObject)
		{
			if (state == FIRE || state == ACTIVE)
			{
				// Jumping to RESET and disabling the collider keeps OnTriggerStay from killing
				// again while the trap retracts.
				state = RESET;
				GetComponent<Collider>().enabled = false;
				MainScript.m_instance.player.kill();
			}
		}
	}

	void OnBecameVisible()
	{
		this.enabled = true;
	}
	
	void OnBecameInvisible()
	{
		this.enabled = false;
	}
}
