/*
 * Keeps a springboard sprite on its resting clip and plays the spring clip whenever spring() is
 * called. Update puts the resting clip back once the spring clip has stopped.
 */
using System;
using UnityEngine;

public class SpringboardScript : MonoBehaviour {
    tk2dSpriteAnimator spriteAnimation;
    public float springVal = 1500;

    string restingAnimation = "SpringIdle";
    string springAnimation = "Spring";

    void Start() {
        // Objects whose name contains "Red" use the red pair of clips instead.
        if (name.Contains("Red")) {
            restingAnimation = "SpringIdleRed";
            springAnimation = "SpringRed";
        }

        spriteAnimation = GetComponent<tk2dSpriteAnimator>();
        if (!spriteAnimation.IsPlaying(restingAnimation)) {
            spriteAnimation.Play(restingAnimation);
        }
    }

    void Update() {
        if (!spriteAnimation.IsPlaying(springAnimation)) {
            spriteAnimation.Play(restingAnimation);
        }
    }

    public void spring() {
        spriteAnimation.Play(springAnimation);
    }
}
