using UnityEngine;

/// <summary>
/// A colour as hue, saturation, brightness and alpha, each 0 to 1.
/// </summary>
public struct HSBColor {
	public float h, s, b, a;

	public HSBColor(float h, float s, float b, float a) {
		this.h = h; this.s = s; this.b = b; this.a = a;
	}

	public static HSBColor FromColor(Color color) {
		float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
		float d = max - min;
		float h = 0;
		if (d > 0) {
			if (max == color.r) { h = (color.g - color.b) / d; }
			else if (max == color.g) { h = 2 + (color.b - color.r) / d; }
			else { h = 4 + (color.r - color.g) / d; }
			h = Mathf.Repeat(h / 6f, 1f);
		}
		return new HSBColor(h, max > 0 ? d / max : 0, max, color.a);
	}

	public static Color ToColor(HSBColor hsb) {
		float h = Mathf.Repeat(hsb.h, 1f) * 6f;
		float c = hsb.b * hsb.s;
		float x = c * (1 - Mathf.Abs(h % 2 - 1));
		float m = hsb.b - c;
		float r = 0, g = 0, b = 0;
		if (h < 1) { r = c; g = x; }
		else if (h < 2) { r = x; g = c; }
		else if (h < 3) { g = c; b = x; }
		else if (h < 4) { g = x; b = c; }
		else if (h < 5) { r = x; b = c; }
		else { r = c; b = x; }
		return new Color(r + m, g + m, b + m, hsb.a);
	}

	/// <summary>Lowers the alpha by rate per second, down to 0.</summary>
	public static Color AlphaDown(Color color, float rate) {
		color.a = Mathf.MoveTowards(color.a, 0, rate * Time.deltaTime);
		return color;
	}

	/// <summary>Raises the alpha by rate per second, up to 1.</summary>
	public static Color AlphaUp(Color color, float rate) {
		color.a = Mathf.MoveTowards(color.a, 1, rate * Time.deltaTime);
		return color;
	}

	public static Color AlphaMin(Color color) {
		color.a = 0;
		return color;
	}
}
