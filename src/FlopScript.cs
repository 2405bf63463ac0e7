/*
 * A hopping enemy that faces the player and jumps straight up in place, first after initial_delay
 * and then every jump_rate seconds. Jump plays the take-off clip, whose completion callback
 * PlayInAir records the take-off spot and sets the upward velocity. Update moves the enemy by that
 * velocity and eases it toward its negative, and stops early under a ceiling. Once it is falling
 * within 16 units of the take-off spot, it snaps back there, plays the landing clip and schedules
 * the next jump.
 */
using UnityEngine;
using System;

public class FlopScript : MonoBehaviour
{
	private tk2dSpriteAnimator spriteAnimation;
	private MainScript mainScript;

	public float initial_delay = 2f;
	public float jump_rate = 5f;
	public float jump_force = 16f;
	public float decel = 2.5f;
	/// <summary>
	/// Absolute Time.time after which the next jump may start.
	/// </summary>
	private float timer;
	private bool is_jumping = false;
	private float velocity;
	/// <summary>
	/// Always -jump_force. Velocity eases toward it, so it also caps the fall speed.
	/// </summary>
	private float neg_velocity;
	private RaycastHit rayHit;
	private Vector3 start_position;
	private bool facing_left = true;

	public bool printStartLoc;

	// Use this for initialization
	void Start ()
	{
		spriteAnimation = GetComponent<tk2dSpriteAnimator>();
		mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();
		
		timer = Time.time + initial_delay;

		if(printStartLoc) {
			print("flop at " + this.transform.position);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// FlipX changes only when the player crosses to the other side. facing_left records the
		// current side.
		if (facing_left) {
			if( this.transform.position.x < mainScript.player.transform.position.x ) {
				spriteAnimation.Sprite.FlipX = true;
				facing_left = false;
			}
		}
		else {
			if( this.transform.position.x > mainScript.player.transform.position.x ) {
				spriteAnimation.Sprite.FlipX = false;
				facing_left = true;
			}
		}

		// Jump can be called on every frame until PlayInAir sets is_jumping. The IsPlaying check
		// stops the clip from restarting.
		if(Time.time > timer && !is_jumping) {
			Jump();
		}
		if(is_jumping) {
			// Speed is 32·velocity units per second, so jump_force 16 starts at 512.
			transform.Translate(Vector3.up * Time.deltaTime * 32f * velocity);

			// Easing is halved while rising. With decel 2.5 and dt 0.02, a velocity of 16 becomes
			// 16 + (-32)·0.025 = 15.2.
			if( velocity > 0 ) {
				velocity = Mathf.Lerp(velocity, neg_velocity, decel*Time.deltaTime*.5f);
			}
			else {
				velocity = Mathf.Lerp(velocity, neg_velocity, decel*Time.deltaTime);
			}

			if(velocity < 0) {
				// Landing snaps back to start_position, so the enemy always rests exactly where it
				// took off.
				if(transform.position.y - start_position.y < 16) {
					is_jumping = false;
					velocity = 0;

					timer = Time.time + jump_rate;

					transform.position = start_position;

					if( !spriteAnimation.IsPlaying("FlopLand") ) {
						spriteAnimation.Play("FlopLand");
						// Each play replaces the completion callback. PlayLanded then switches to
						// the idle clip.
						spriteAnimation.AnimationCompleted = new Action<tk2dSpriteAnimator,tk2dSpriteAnimationClip>(PlayLanded);
					}
				}
			}
			else {
				// A ground-layer hit less than 16 above stops the rise. The next frames ease
				// velocity negative, so it falls.
				if (Physics.Raycast(transform.position, Vector3.up, out rayHit, MarioScript.RAYCAST_MAX_DIST, 1 << MainScript.LAYER_GROUND) && rayHit.distance < 16f) {
					velocity = 0;
				}
			}
		}
	}

	void Jump() {
		if( !spriteAnimation.IsPlaying("FlopJump") ) {

			// The sound plays only while the renderer is on screen.
			if( this.GetComponent<Renderer>().isVisible ) {
				MainScript.PlaySound("FlopJump", false, false);
			}

			spriteAnimation.Play("FlopJump");
			spriteAnimation.AnimationCompleted = new Action<tk2dSpriteAnimator,tk2dSpriteAnimationClip>(PlayInAir);
		}
	}

	void PlayLanded(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) {
		if( !spriteAnimation.IsPlaying("FlopIdle") ) {
			spriteAnimation.Play("FlopIdle");
		}
	}

	void PlayInAir(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) {
		if( !spriteAnimation.IsPlaying("FlopInAir") ) {
			spriteAnimation.Play("FlopInAir");
		}
		// The take-off spot and velocity are set only after the jump clip ends, so motion starts
		// then.
		start_position = this.transform.position;
		is_jumping = true;
		velocity = jump_force;
		neg_velocity = -velocity;
	}
}
