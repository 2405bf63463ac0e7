/*
 * Loops one of two animations, chosen by the public bubble flag, and restarts a clip only when it
 * is not already playing.
 */
using UnityEngine;

public class IntroPixieAnimatorScript : MonoBehaviour
{
	private void Start()
	{
		this.spriteAnimation = base.GetComponent<tk2dSpriteAnimator>();
	}

	private void Update()
	{
		if (!this.bubble)
		{
			if (!this.spriteAnimation.IsPlaying("PixieFlash"))
			{
				this.spriteAnimation.Play("PixieFlash");
			}
		}
		else if (!this.spriteAnimation.IsPlaying("PixieBubble"))
		{
			this.spriteAnimation.Play("PixieBubble");
		}
	}

	private tk2dSpriteAnimator spriteAnimation;

	public bool bubble;
}
