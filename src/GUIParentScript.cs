using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the HUD and menu scripts: the shared colours, colour easing and one-step menu navigation.
/// </summary>
public class GUIParentScript : MonoBehaviour {

	public Color color_clear = Color.clear;
	public Color color_gray = Color.gray;
	public Color pixie_color_1, pixie_color_2, pixie_color_3, pixie_color_4, pixie_color_5;

	/// <summary>
	/// Moves each channel toward the target by rate per second and lands exactly on it, so callers
	/// can compare the result with ==.
	/// </summary>
	public Color UpdateColor(Color current, Color target, float rate) {
		float step = rate * Time.deltaTime;
		return new Color(Mathf.MoveTowards(current.r, target.r, step), Mathf.MoveTowards(current.g, target.g, step),
			Mathf.MoveTowards(current.b, target.b, step), Mathf.MoveTowards(current.a, target.a, step));
	}

	/// <summary>
	/// Fades the graphic out, its alpha falling by rate per second.
	/// </summary>
	public void FadeAlpha(Graphic graphic, float rate) {
		Color c = graphic.color;
		c.a = Mathf.MoveTowards(c.a, 0, rate * Time.deltaTime);
		graphic.color = c;
	}

	// One menu step per press: the arrow key or the key bound to that direction on the current device.
	public bool PressedUp() { return Pressed(BUTTON.UP, KeyCode.UpArrow); }
	public bool PressedDown() { return Pressed(BUTTON.DOWN, KeyCode.DownArrow); }
	public bool PressedLeft() { return Pressed(BUTTON.LEFT, KeyCode.LeftArrow); }
	public bool PressedRight() { return Pressed(BUTTON.RIGHT, KeyCode.RightArrow); }

	// The key pressed down this frame, or none; Escape stays the cancel key of the binding pages.
	protected KeyCode PressedKey() {
		foreach (KeyCode k in System.Enum.GetValues(typeof(KeyCode)))
			if (k != KeyCode.Escape && Input.GetKeyDown(k)) return k;
		return 0;
	}

	bool Pressed(BUTTON button, KeyCode arrow) {
		PlayerConfig config = PlayerConfig.m_instance;
		return Input.GetKeyDown(arrow) || (config && Input.GetKeyDown(config.getJoystickKey(config.getPluggedInController(), button)));
	}
}
