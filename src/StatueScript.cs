/*
 * Drives a bobbing statue enemy that wakes, attacks and goes back to sleep depending on which side
 * the player is on and whether the line to the player is clear. Update checks the facing side each
 * frame and calls Fire once the fire_timer cooldown has passed and the sprite is on screen. Fire
 * steps the animator through Idle, Wake, Awake and Attack, with completion callbacks moving
 * between clips. A frame event in the attack clip calls FireEvent, which spawns the bullet and
 * restarts the cooldown.
 */
using System;
using UnityEngine;

public class StatueScript : MonoBehaviour {

    public float fireRate = 1.0f;
    /// <summary>
    /// Shots start only while the muzzle point is closer than this to the player.
    /// </summary>
    float noticeDist = 400.0f;
    public float bulletSpeed = 160.0f;
    float orbitPivotRotateSpeed = 80f;
    float orbitHeight = 3;


    ParticleSystem fire;
    tk2dSprite sprite;
    tk2dSpriteAnimator spriteAnimation;
    public bool flip = false;
    MainScript mainScript;
    public BulletScript bullet;
    /// <summary>
    /// Holds the Time.time after which the next shot may start; 0 lets the first check pass at
    /// once.
    /// </summary>
    float fire_timer = 0;
    MarioScript player;
    GameObject orbitPivot;
    GameObject orbit;

    void Start() {
        mainScript = MainScript.m_instance;
        player = mainScript.player;

        sprite = GetComponent<tk2dSprite>();
        spriteAnimation = GetComponent<tk2dSpriteAnimator>();

        if (flip) {
            sprite.FlipX = !sprite.FlipX;
        }

        // The first child that has a ParticleSystem becomes the fire effect, whose emission is
        // toggled on attack and on sleep.
        foreach (Transform child in transform) {
            if (child != null && child.GetComponent<ParticleSystem>() != null) {
                fire = child.GetComponent<ParticleSystem>();
                break;
            }
        }

        // The pivot turns 80 degrees per second and carries the orbit child 3 units out. Update
        // copies the orbit's y and the pivot's x, so the statue bobs up to 3 units, one cycle
        // every 4.5 seconds. The random start angle keeps statues out of step.
        orbitPivot = new GameObject();
        orbitPivot.transform.position = transform.position;
        orbitPivot.name = "orbitPivot";
        orbitPivot.transform.Rotate(Vector3.forward, UnityEngine.Random.Range(0, 200f));

        orbit = new GameObject();
        orbit.transform.parent = orbitPivot.transform;
        orbit.name = "orbit";
        orbit.transform.localPosition = new Vector3(orbitHeight, 0, 0);
    }



    void Update() {
        // Unflipped statues react only when the player is to their left, and flipped ones only
        // when the player is to their right.
        if (!flip && mainScript.player.transform.position.x < transform.position.x
            || flip && mainScript.player.transform.position.x > transform.position.x) {
            if (Time.time > fire_timer && GetComponent<Renderer>().isVisible) {
                Fire();
            }
        } else {
            ParticleSystem.EmissionModule emission = fire.emission;
            emission.enabled = false;
            if (spriteAnimation.IsPlaying("Awake")) {
                spriteAnimation.Play("Sleep");
                spriteAnimation.AnimationCompleted = ToIdle;
            }
            if (!spriteAnimation.IsPlaying("Idle") && !spriteAnimation.IsPlaying("Sleep")) {
                spriteAnimation.Play("Idle");
            }
        }

        orbitPivot.transform.Rotate(Vector3.forward, Time.deltaTime * orbitPivotRotateSpeed);
        transform.position = new Vector3(
                    orbitPivot.transform.position.x,
                    orbit.transform.position.y,
                    transform.position.z);
    }

    private void Fire() {
        RaycastHit hit;
        // The linecast stops at the first Ground or Player collider, so ground between the muzzle
        // and the player blocks the shot.
        int layer_mask = 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Player");

        if (Physics.Linecast(getBulletPosition(), player.transform.position, out hit, layer_mask) &&
            Vector3.Distance(getBulletPosition(), player.transform.position) < noticeDist) {
            // Wake plays once and ToAwake then holds Awake. Only from Awake does Attack start, and
            // when Attack finishes it also returns to Awake.
            if (hit.transform.gameObject.name.Contains("Hue")) {
                if (spriteAnimation.IsPlaying("Idle")) {
                    print("idle");
                    spriteAnimation.Play("Wake");
                    spriteAnimation.AnimationCompleted = ToAwake;
                } else if (spriteAnimation.IsPlaying("Awake")) {
                    print("awake");
                    print(Time.time + " " + fire_timer);
                    if (Time.time > fire_timer) {
                        ParticleSystem.EmissionModule emission = fire.emission;
                        emission.enabled = true;
                        spriteAnimation.Play("Attack");
                        spriteAnimation.AnimationCompleted = ToAwake;
                        spriteAnimation.AnimationEventTriggered = FireEvent;
                    }
                }
            } else {
                // Something other than the player blocked the line, so the statue goes back to
                // sleep the same way as when the player is behind it.
                ParticleSystem.EmissionModule emission = fire.emission;
                emission.enabled = false;
                if (spriteAnimation.IsPlaying("Awake")) {
                    spriteAnimation.Play("Sleep");
                    spriteAnimation.AnimationCompleted = ToIdle;
                }
                if (!spriteAnimation.IsPlaying("Idle") && !spriteAnimation.IsPlaying("Sleep")) {
                    spriteAnimation.Play("Idle");
                }
            }
        }
    }

    private void FireEvent(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2, int arg3) {
        // The direction is the player position minus the spawn point, so the bullet heads to where
        // the player stood at the frame event. The cooldown restarts only if the bullet was
        // created.
        BulletScript temp_bullet = Instantiate(bullet, getBulletPosition(), transform.rotation);
        if (temp_bullet) {
            ParticleSystem.EmissionModule emission = fire.emission;
            emission.enabled = true;


            temp_bullet.Fire(mainScript.player.transform.position - temp_bullet.transform.position);
            temp_bullet.enabled = true;
            temp_bullet.speed = bulletSpeed;
            fire_timer = Time.time + fireRate;
            print("fire");
        }
    }
    private void ToAwake(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
        spriteAnimation.Play("Awake");
    }
    private void ToIdle(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
        spriteAnimation.Play("Idle");
    }

    private Vector3 getBulletPosition() {
        // The muzzle sits 8 units toward the facing side: to the left unless flipped.
        return !flip ? transform.position + Vector3.left * 8f : transform.position + Vector3.right * 8f;
    }



}
