/*
 * Animates a blue wizard in the intro. The sprite's scale z acts as a state value: 1 plays idle
 * and 2 plays cast. Start makes one projectile per pixie. On the first cast all projectiles jump
 * to the wizard. Each frame they then fly to their matching pixie, set its bubble flag on arrival,
 * and are destroyed.
 */
using System;
using UnityEngine;

public class IntroWizardAnimatorScript : MonoBehaviour
{
	private void Start()
	{
		// projectiles[i] pairs with pixies_to_bubble[i].
		this.projectiles = new GameObject[this.pixies_to_bubble.Length];
		this.sprite = base.GetComponent<tk2dSprite>();
		this.spriteAnimation = base.GetComponent<tk2dSpriteAnimator>();
		for (int i = 0; i < this.projectiles.Length; i++)
		{
			this.projectiles[i] = UnityEngine.Object.Instantiate<GameObject>(this.projectile);
		}
	}

	private void Update()
	{
		// Objects without "Blue" in their name do nothing here.
		if (base.gameObject.name.Contains("Blue"))
		{
			this.ProcessBlueWizard();
		}
	}

	private void ProcessBlueWizard()
	{
		if (this.sprite.scale.z == 1f && !this.spriteAnimation.IsPlaying("BlueIdle"))
		{
			this.spriteAnimation.Play("BlueIdle");
		}
		if (this.sprite.scale.z == 2f && !this.spriteAnimation.IsPlaying("BlueCast"))
		{
			this.spriteAnimation.Play("BlueCast");
			// Repeated casts do not reset projectiles that are already flying.
			if (!this.has_cast_bubbles)
			{
				this.has_cast_bubbles = true;
				for (int i = 0; i < this.projectiles.Length; i++)
				{
					this.projectiles[i].transform.position = base.transform.position;
				}
			}
		}
		if (this.has_cast_bubbles)
		{
			for (int i = 0; i < this.projectiles.Length; i++)
			{
				// A destroyed projectile compares equal to null in Unity, so each pixie is bubbled
				// only once.
				if (this.projectiles[i] != null && this.pixies_to_bubble[i] != null)
				{
					// At 60 fps the step is 256 / 60 ≈ 4.3 units per frame.
					this.projectiles[i].transform.position = Vector3.MoveTowards(this.projectiles[i].transform.position, this.pixies_to_bubble[i].transform.position, 256f * Time.deltaTime);
					if (Vector3.Distance(this.projectiles[i].transform.position, this.pixies_to_bubble[i].transform.position) < 4f)
					{
						this.pixies_to_bubble[i].bubble = true;
						UnityEngine.Object.Destroy(this.projectiles[i]);
					}
				}
			}
		}
	}

	private tk2dSpriteAnimator spriteAnimation;

	private tk2dSprite sprite;

	public GameObject projectile;

	public IntroPixieAnimatorScript[] pixies_to_bubble;

	private GameObject[] projectiles;

	private bool has_cast_bubbles;
}
