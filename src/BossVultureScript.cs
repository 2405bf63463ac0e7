using UnityEngine;

/// <summary>
/// One of the vulture boss's four vultures (id 0 to 3): it registers with the wizard, sleeps until
/// the wizard wakes it, then takes the hits of the wizard's shots until it falls.
/// </summary>
public class BossVultureScript : MonoBehaviour {
	public int id;
	public int health = 3;
	public bool awake;
	tk2dSpriteAnimator spriteAnimation;

	void Start() {
		spriteAnimation = GetComponent<tk2dSpriteAnimator>();
		FindObjectOfType<VultureWizardScript>().AddVulture(this);
	}

	internal void WakeUp() {
		awake = true;
		spriteAnimation.Play("Wake");
	}

	internal void Hit() {
		if (!awake) { return; }
		health--;
		if (health <= 0) {
			MainScript.PlaySound("EnemyHit2", false, false);
			Destroy(gameObject);
		}
	}
}
