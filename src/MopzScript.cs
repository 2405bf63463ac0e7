/*
 * Makes a stationary shooter play its attack animation every attack_rate seconds and fire a
 * projectile when that clip ends.
 */
using UnityEngine;

public class MopzScript : MonoBehaviour
{
    private tk2dSpriteAnimator spriteAnimation;
    public float attack_rate = 2.0f;
    private float timer;

	// Use this for initialization
	void Start () {
        spriteAnimation = GetComponent<tk2dSpriteAnimator>();
        // The first attack waits a full attack_rate after start.
        timer = Time.time + attack_rate;
	}

    // Update is called once per frame
    void Update()
    {
        if (Time.time > timer && !spriteAnimation.IsPlaying("Mopz_Attacking"))
        {
            spriteAnimation.Play("Mopz_Attacking");
            spriteAnimation.AnimationCompleted = Idle;
        }
    }

    /// <summary>
    /// Attack-completion handler. The projectile starts 6 units above and is parented to this
    /// shooter. The timer restarts here, so the gap is measured from the end of each attack clip.
    /// </summary>
    private void Idle(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clipId)
    {
        // INSTANTIATE A PROJECTILE
        GameObject projectile = (GameObject)Instantiate(Resources.Load("Prefabs/Creatures/MopzProjectilePrefab"));
        if (projectile != null)
        {
            if (this.GetComponent<Renderer>().isVisible)
            {
                MainScript.PlaySound("WeakFiring", false, false);
            }

            projectile.transform.position = new Vector3(transform.position.x, transform.position.y + 6.0f, transform.position.z);
            projectile.transform.parent = transform;
        }

        timer = Time.time + attack_rate;

        if (!spriteAnimation.IsPlaying("Mopz_Idle"))
        {
            spriteAnimation.Play("Mopz_Idle");
        }
    }
}
