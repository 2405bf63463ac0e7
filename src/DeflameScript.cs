using UnityEngine;

public class DeflameScript : MonoBehaviour {
    /// <summary>
    /// Fades the sprite from 40% alpha up to full over one second while the player is on fire, and
    /// back to 40% over one second when the fire ends.
    /// </summary>
    Color fade_out = Color.white;
    MarioScript player;
    tk2dSprite sprite;
    float on_timer;
    float off_timer;

	void Start () {
        fade_out.a = 0.4f;
        player = MainScript.m_instance.player;
        sprite = gameObject.GetComponent<tk2dSprite>();
        if (sprite == null) {
            Debug.Log(gameObject.name);
        }
	}
	void Update () {
        if (player.IsOnFire()) {
            off_timer = 0;
            // A timer of zero means the fade has not started yet.
            if (on_timer == 0) {
                on_timer = Time.time;
            }
            sprite.color = Color.Lerp(fade_out, Color.white, Time.time - on_timer);
        } else {
            on_timer = 0;
            if (off_timer == 0) {
                off_timer = Time.time;
            }
            sprite.color = Color.Lerp(Color.white, fade_out, Time.time - off_timer);
        }
	}
}
