/*
 * Every delay seconds, plays the Fire clip. When the clip completes, it spawns four copies of the
 * bullet prefab heading left, right, up and down at speed, then returns to Idle.
 */
using UnityEngine;

public class ExploderScript : MonoBehaviour {
	private float timer;
	public float delay = 2.0f;

	public float speed = 256;
	
	public BulletScript bullet;
	
	private tk2dSpriteAnimator spriteAnimation;

	void Start () {
		spriteAnimation = GetComponent<tk2dSpriteAnimator>();
	}

	void Update () {
		if (Time.time > timer)
		{
			if (spriteAnimation.IsPlaying("Fire") == false)
			{
				 spriteAnimation.Play("Fire");
				// Bullets are spawned by this completion callback, not when the clip starts.
				spriteAnimation.AnimationCompleted = Idle;
			}
			// timer starts at 0, so the first volley begins almost at once.
			timer = Time.time + delay;
		}
	}

	void Idle(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
	{
		Fire(Vector3.left);
		Fire(Vector3.right);
		Fire(Vector3.up);
		Fire(Vector3.down);
		spriteAnimation.Play("Idle");
	}

	void Fire(Vector3 direction)
	{	
		BulletScript p = Instantiate(bullet, this.transform.position, this.transform.rotation);
		if (p)
		{
			p.Fire (direction);
			p.enabled = true;
			// Speed is set after Fire is called on each new instance.
			p.speed = speed;
		}
	}
}
