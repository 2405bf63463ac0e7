/*
 * Drives Colorful post-process effects on the main, top and parallax cameras. Load must run before
 * Update: it finds the cameras and effects, starts both colour cameras fully desaturated, and sets
 * the static instance. Each Update picks a profile from the active scene's name, then eases the
 * shared effects toward their targets through MoveValue. The shared effects are contrast,
 * brightness, hue, radial blur, gaussian blur and pixelation. In coloured levels a pigment count,
 * taken from the dust list or most_pigment_count, decides how much colour shows. Public calls set
 * one-off values that these easings then pull back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// profile colors script 
public class ColorProfileManagerScript : MonoBehaviour {

	public string profile_name = string.Empty;
	// output of pigments
	public int pigment_count;
	/// <summary>
	/// Acts as a floor: GetPigmentCount returns the larger of this and pigment_count.
	/// </summary>
	public int most_pigment_count = 0;

	// camera references
	Camera cam_main;
	Camera cam_top;
	Camera cam_para;
	// b/w on normal cam
	Colorful.HueSaturationValue main_hueShift;
	Colorful.RadialBlur top_RadialBlur;
	Colorful.Pixelate top_Pixelate;
	Colorful.FastVignette top_FastVignette;
	Colorful.BrightnessContrastGamma top_Brightness;
	Colorful.PhotoFilter top_Photo;
	Colorful.HueFocus main_HueFocus;
	Colorful.GaussianBlur top_Blur;

	/// <summary>
	/// Forward runs the pixel scale down from 255 to below 1. Reverse runs it up past 255 and then
	/// turns the effect off.
	/// </summary>
	bool pixelate_forward = false;
	bool pixelate_reverse = false;

	public MainScript mainScript;

	public System.Collections.Generic.List<DustScript> dust;
	MarioScript player;

	/// <summary>
	/// Target for the top camera's brightness each frame. It stays 0 until ForceBrightness is
	/// called.
	/// </summary>
	float force_brightness;

	/// <summary>
	/// Set in Load. Desaturate reads it, so calling Desaturate before Load throws.
	/// </summary>
	public static ColorProfileManagerScript m_instance;

	Colorful.HueSaturationValue para_saturation;
	float top_Blur_amount = 0f;

	/// <summary>
	/// Both the main and parallax cameras start at saturation -100, and the profiles then ease
	/// colour back in.
	/// </summary>
	public void Load() {
		cam_main = GameObject.Find("MainCamera").GetComponent<Camera>();
		cam_top = GameObject.Find("TopCamera").GetComponent<Camera>();
		cam_para = GameObject.FindGameObjectWithTag("ParallaxCamera").GetComponent<Camera>();

		main_hueShift = cam_main.GetComponent<Colorful.HueSaturationValue>();
		top_RadialBlur = cam_top.GetComponent<Colorful.RadialBlur>();
		top_Pixelate = cam_top.GetComponent<Colorful.Pixelate>();
		top_Brightness = cam_top.GetComponent<Colorful.BrightnessContrastGamma>();
		top_Blur = cam_top.GetComponent<Colorful.GaussianBlur>();
		top_FastVignette = cam_top.GetComponent<Colorful.FastVignette>();
		top_Photo = cam_top.GetComponent<Colorful.PhotoFilter>();
		main_HueFocus = cam_main.GetComponent<Colorful.HueFocus>();

		main_hueShift.MasterSaturation = -100;

		para_saturation = cam_para.GetComponent<Colorful.HueSaturationValue>();
		para_saturation.MasterSaturation = -100;

		m_instance = this;
	}

	// Update is called once per frame
	void Update () 
	{
		// Taken from mainScript whenever it is null, because player.isSuiciding is read below.
		if (player == null) {
			player = mainScript.player;
		}

		// Order matters. A scene whose name contains both "boss" and a colour gets ForceMax. A
		// name that matches nothing only logs, and then the shared easing below still runs.
		if (SceneManager.GetActiveScene ().name.Equals ("World_hub")) {
			WorldHubProfile();

		} else if (SceneManager.GetActiveScene ().name.Contains ("boss")) {
			ForceMax ();
			
		} else if (SceneManager.GetActiveScene ().name.Contains ("Purple")) {
			ProcessPurple ();
			
		} else if (SceneManager.GetActiveScene ().name.Contains ("Demo")) {
			ForceMax ();

		} else if (SceneManager.GetActiveScene ().name.Contains ("Blue")) {
			ProcessBlue ();

		} else if (SceneManager.GetActiveScene ().name.Contains ("Green")) {
			ProcessGreen ();

		} else if (SceneManager.GetActiveScene ().name.Contains ("Red")) {
			ProcessRed ();

		} else {
			Debug.Log ("what is this level???????????");
		}

		// ContrastCoeff is a Vector3, so its components are eased in locals and written back as
		// one new vector.
		float brightness_x = top_Brightness.ContrastCoeff.x;
		float brightness_y = top_Brightness.ContrastCoeff.y;
		float brightness_z = top_Brightness.ContrastCoeff.z;
		// This runs after the profile, so while suiciding it overrides this frame's saturation,
		// pushing it to -100 at rate 200.
		if(player.isSuiciding) {
			top_Brightness.Contrast = MoveValue (top_Brightness.Contrast, 100f, 100f);
			brightness_x = MoveValue (brightness_x, 0, 2);
			brightness_y = MoveValue (brightness_y, 1, 2);
			brightness_z = MoveValue (brightness_z, 1, 2);
			main_hueShift.MasterSaturation = MoveValue (main_hueShift.MasterSaturation, -100, 200);

		}
		else {
			top_Brightness.Contrast = MoveValue (top_Brightness.Contrast, 0f, 100f);
			brightness_x = MoveValue (brightness_x, 0.5f, 1f);
			brightness_y = MoveValue (brightness_y, 0.5f, 1f);
			brightness_z = MoveValue (brightness_z, 0.5f, 1f);
		}

		top_Brightness.ContrastCoeff = new Vector3(brightness_x, brightness_y, brightness_z);
		// In boss and Demo scenes ForceMax has already moved brightness toward 100 this frame.
		// This step pulls it toward force_brightness at the same rate.
		top_Brightness.Brightness = MoveValue (top_Brightness.Brightness, force_brightness, 100f);
		// These undo HueShift and RadialBlur. Hue 180 takes 1.8 s of unscaled time to return to 0.
		// Radial strength 0.4 drops by 1.67 in one 60 fps frame, so it clears at once.
		main_hueShift.MasterHue = MoveValue (main_hueShift.MasterHue, 0f, 100f);
		top_RadialBlur.Strength = MoveValue (top_RadialBlur.Strength, 0f, 100f);

		// At rate 4, the blur goes from 0 to 1 in 0.25 s.
		top_Blur.Amount = MoveValue (top_Blur.Amount, top_Blur_amount, 4);

		if (pixelate_forward) {
			// Scale falls at 256 per second, about one second from 255. Forward leaves the effect
			// enabled, and only the reverse path turns it off.
			top_Pixelate.Scale = MoveValue (top_Pixelate.Scale, 0, 256f);
			if (top_Pixelate.Scale < 1) {
				pixelate_forward = false;
			}
		}

		if (pixelate_reverse) {
			top_Pixelate.Scale = MoveValue (top_Pixelate.Scale, 256f, 256f);

			if (top_Pixelate.Scale > 255) {
				pixelate_reverse = false;
				top_Pixelate.enabled = false;
			}
		}
	} // update


	/// <summary>
	/// The hub turns hue focus off, restores full saturation, and sets its own vignette and
	/// photo-filter levels.
	/// </summary>
	void WorldHubProfile() {
		main_HueFocus.enabled = false;
		top_FastVignette.Sharpness = MoveValue (top_FastVignette.Sharpness, 60f, 100f);
		top_FastVignette.Darkness = MoveValue (top_FastVignette.Darkness, 25f, 100f);
		main_hueShift.MasterSaturation = MoveValue (main_hueShift.MasterSaturation, 0f, 100f);
		top_Photo.Density = MoveValue (top_Photo.Density, .35f, 100f);
		top_Photo.enabled = true;

	}

	/// <summary>
	/// Each colour level sets only its focus hue and the photo filter. AllProfiles does the rest.
	/// </summary>
	void ProcessPurple() {
		main_HueFocus.Hue = 269f;
		top_Photo.enabled = true;
		AllProfiles ();
	}

	void ProcessBlue() {
		main_HueFocus.Hue = 225f;
		top_Photo.enabled = true;
		AllProfiles ();
	}

	void ProcessGreen() {
		main_HueFocus.Hue = 70f;
		top_Photo.enabled = true;
		AllProfiles ();
	}

	void ProcessRed() {
		main_HueFocus.Hue = 360f;
		top_Photo.enabled = true;
		AllProfiles ();
	}

	/// <summary>
	/// Full brightness and saturation with hue focus faded out, for boss and Demo scenes.
	/// </summary>
	void ForceMax() {
		top_Brightness.Brightness = MoveValue (top_Brightness.Brightness, 100f, 100f);
		top_FastVignette.Sharpness = MoveValue (top_FastVignette.Sharpness, 40f, 100f);
		top_FastVignette.Darkness = MoveValue (top_FastVignette.Darkness, 30f, 100f);
		main_HueFocus.Amount = MoveValue (main_HueFocus.Amount, 0, 100f);
		main_HueFocus.Boost = MoveValue (main_HueFocus.Boost, 0, 100f);
		top_Photo.Density = MoveValue (top_Photo.Density, .35f, 100f);
		top_Photo.enabled = true;

		main_hueShift.MasterSaturation = MoveValue (main_hueShift.MasterSaturation, 0f, 100f);
		para_saturation.MasterSaturation = MoveValue (para_saturation.MasterSaturation, 0f, 100f);
	}

	/// <summary>
	/// This is one frame's step at rate 4, so it must be called every frame. Going from 0 to -100
	/// takes 25 s.
	/// </summary>
	public static void Desaturate() {
		m_instance.main_hueShift.MasterSaturation = m_instance.MoveValue (m_instance.main_hueShift.MasterSaturation, -100f, 4f);
	}

	/// <summary>
	/// d_count is dust.Count - 1. One dust gives 0, so 5 pigments. 25 gives 24, so 3. 81 gives 80,
	/// so 0. An empty list gives -1, which counts as 4.
	/// </summary>
	int GetPigmentCount() {
		if (MainScript.m_instance.isDustLevel) {
			int d_count = dust.Count-1;
			if(d_count == 0) {
				pigment_count = 5;
			}
			else if(d_count < 20) {
				pigment_count = 4;
			}
			else if(d_count < 40) {
				pigment_count = 3;
			}
			else if(d_count < 60) {
				pigment_count = 2;
			}
			else if(d_count < 80) {
				pigment_count = 1;
			}
			else {
				pigment_count = 0;
			}
		}

		if (most_pigment_count > pigment_count) {
			return most_pigment_count;
		}
		return pigment_count;

	}

	/// <summary>
	/// GetPigmentCount is called again for each branch. A count outside 0 to 5 matches no branch,
	/// and then only the vignette sharpness is eased. At count 0 the parallax saturation is not
	/// touched.
	/// </summary>
	void AllProfiles() {
		top_FastVignette.Sharpness = MoveValue (top_FastVignette.Sharpness, 40f, 100f);
		if( GetPigmentCount() == 0) {
			main_HueFocus.Range = MoveValue (main_HueFocus.Range, 0f, 100f);
			top_FastVignette.Darkness = MoveValue (top_FastVignette.Darkness, 40f, 5f);
			main_HueFocus.Amount = MoveValue (main_HueFocus.Amount, 0f, 1f);
			main_hueShift.MasterSaturation = MoveValue (main_hueShift.MasterSaturation, -100f, 100f);
		}
		else if(GetPigmentCount() == 1) {
			main_HueFocus.Range = MoveValue (main_HueFocus.Range, 15f, 100f);
			top_FastVignette.Darkness = MoveValue (top_FastVignette.Darkness, 35f, 5f);
            main_HueFocus.Amount = MoveValue (main_HueFocus.Amount, 1f, 1f);
			main_hueShift.MasterSaturation = MoveValue (main_hueShift.MasterSaturation, 0f, 100f);
			para_saturation.MasterSaturation = MoveValue (para_saturation.MasterSaturation, -100f, 100f);
		}
		else if(GetPigmentCount() == 2) {
			main_HueFocus.Range = MoveValue (main_HueFocus.Range, 50f, 100f);
			top_FastVignette.Darkness = MoveValue (top_FastVignette.Darkness, 35f, 5f);
            main_HueFocus.Amount = MoveValue (main_HueFocus.Amount, 1f, 1f);
			main_hueShift.MasterSaturation = MoveValue (main_hueShift.MasterSaturation, 0f, 100f);
			para_saturation.MasterSaturation = MoveValue (para_saturation.MasterSaturation, -100f, 100f);
		}
		else if(GetPigmentCount() == 3) {
			main_HueFocus.Range = MoveValue (main_HueFocus.Range, 100f, 100f);
			top_FastVignette.Darkness = MoveValue (top_FastVignette.Darkness, 30f, 5f);
            main_HueFocus.Amount = MoveValue (main_HueFocus.Amount, 1f, 1f);
			main_hueShift.MasterSaturation = MoveValue (main_hueShift.MasterSaturation, 0f, 100f);
			para_saturation.MasterSaturation = MoveValue (para_saturation.MasterSaturation, -100f, 100f);
		}
		else if(GetPigmentCount() == 4) {
			main_HueFocus.Range = MoveValue (main_HueFocus.Range, 100f, 100f);
			top_FastVignette.Darkness = MoveValue (top_FastVignette.Darkness, 20f, 5f);
            main_HueFocus.Amount = MoveValue (main_HueFocus.Amount, 0f, 1f);

			main_hueShift.MasterSaturation = MoveValue (main_hueShift.MasterSaturation, 0f, 100f);
			para_saturation.MasterSaturation = MoveValue (para_saturation.MasterSaturation, 0f, 100f);
		}
		else if(GetPigmentCount() == 5) {
			main_HueFocus.Range = MoveValue (main_HueFocus.Range, 100f, 100f);
            top_FastVignette.Darkness = MoveValue (top_FastVignette.Darkness, 20f, 5f);
            main_HueFocus.Amount = MoveValue (main_HueFocus.Amount, 0f, 1f);
			main_hueShift.MasterSaturation = MoveValue (main_hueShift.MasterSaturation, 0f, 100f);
			para_saturation.MasterSaturation = MoveValue (para_saturation.MasterSaturation, 0f, 100f);
		}
	}

	/// <summary>
	/// MoveTowards never passes end. Unscaled time keeps effects moving at timeScale 0. For
	/// example, current 0, end -100, rate 200 and dt 0.02 give -4.
	/// </summary>
	float MoveValue(float current, float end, float rate = 100f) {
		return Mathf.MoveTowards (current, end, Time.unscaledDeltaTime * rate);
	}

	public void PixelateForward() {
		// Unity's bool test on the component: nothing happens unless Load found a Pixelate.
		if (top_Pixelate) {
			pixelate_forward = true;
			top_Pixelate.Scale = 255;
			top_Pixelate.enabled = true;
		}
	}

	public void PixelateReverse() {
		if (top_Pixelate) {
			pixelate_reverse = true;
			top_Pixelate.Scale = 0f;
			top_Pixelate.enabled = true;
		}
	}
	/// <summary>
	/// Only the target is set. Update eases Amount toward it at rate 4.
	/// </summary>
	public void SetBlur(bool value) {
		if (value) {
			top_Blur_amount = 1;
		}
		else {
			top_Blur_amount = 0;
		}
	}

	internal void HueShift() {
		main_hueShift.MasterHue = 180;
	}

	internal void RadialBlur() {
		top_RadialBlur.Strength = .4f;
	}

	/// <summary>
	/// The value applies at once, and Update then eases it back toward force_brightness.
	/// </summary>
	internal void FlashBrightness(float brightness) {
		top_Brightness.Brightness = brightness;
	}

	internal void ForceBrightness(float brightness) {
		force_brightness = brightness;
	}
	
	internal float GetBrightness() {
		return top_Brightness.Brightness;
	}
			
}
