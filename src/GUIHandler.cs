/*
 * Runs the in-level HUD: level title, timer, five pigment slots, dust counter, tutorial prompts,
 * FPS readout, save icon and a black swipe overlay. Other scripts drive it through static methods
 * that write fields on the shared instance, and Update reads those fields each frame to animate.
 * Update works in a fixed order: save icon, pause toggle, title, swipe, pending-load fade, FPS,
 * outro hand-off, dust and timer, pigment pulses, instructions, and input last. Pausing, a pending
 * load, the outro and a retry each return early and skip the later sections for that frame. Start
 * passes sprites and bar images to the outro handler, and ShowScoreScreen depends on that.
 */
using System;
using PigmentNS;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUIHandler : GUIParentScript {

    /// <summary>
    /// Set by Awake or OnEnable; the static members other than Initialized use it without a null
    /// check, so they need a live GUIHandler.
    /// </summary>
    public static GUIHandler m_instance;

    private bool m_bInitialized;
    /// <summary>
    /// False when no instance exists, otherwise the instance's own m_bInitialized flag.
    /// </summary>
    public static bool Initialized {
        get { return m_instance ? m_instance.m_bInitialized : false; }
    }
	private string current_level_name;
	/// <summary>
	/// Seconds that SkipDelay adds to unscaled time; ProcessInput ignores input until that moment
	/// passes.
	/// </summary>
	private float skip_delay = 0.2f;
	public EventSystem event_system;
	public Canvas canvas;
	public RectTransform panel_level;
    public bool paused;
    public GameObject bars_top, bars_bot;

    // instructions
    public Image image_instruction_jump;
	public Image image_instruction_float;
	public Image image_instruction_drop;
	public Text text_instruction;
	public Text text_fps;

	// pigments
	public Sprite pixie_enabled, pixie_disabled;
	public Image pixie_1;
	public Image pixie_2;
	public Image pixie_3; 
	public Image pixie_4;
	public Image pixie_5;
    /// <summary>
    /// Per-slot state: 0 is settled and eases toward the stored pixie_color, 1 fades toward white,
    /// and 2 fades toward gray. Update switches between 1 and 2 only when the color exactly equals
    /// the target, which makes the slot pulse.
    /// </summary>
    private int pixie_pending_1, pixie_pending_2, pixie_pending_3, pixie_pending_4, pixie_pending_5;
	public Text text_timer;
	public Text dust_count;
	public Image image_dust;
	private float skip_timer;

	/// <summary>
	/// Scene name queued by RestartLevel. While it is non-null, Update fades the HUD and returns
	/// early and ProcessInput ignores input; DelayedLevelLoad clears it before loading.
	/// </summary>
	private string level_to_load;

	public RectTransform outro_panel;
	public Image black_bar_top, black_bar_bot, black_screen;
	private GUIOutroHandler outroScript;

	/// <summary>
	/// Set by RestartLevel; once true, Update returns before the dust, timer, pigment and
	/// instruction sections.
	/// </summary>
	private bool retry_level;
	private float fps_timer;
	/// <summary>
	/// Starts at 60, so only frames slower than 60 fps are recorded and logged.
	/// </summary>
	private float lowest_fps = 60f;
	/// <summary>
	/// Last 100 per-frame fps samples, newest at index 0. They start at zero, so the shown average
	/// climbs over the first 100 frames: after 50 frames at 60 fps it reads 50*60/100 = 30.
	/// </summary>
	private float[] moving_average = new float[100];

    // swipe black
    public Image image_black_swipe;
	/// <summary>
	/// Target for the overlay width: true grows it to twice the screen width, false shrinks it to
	/// zero.
	/// </summary>
	private bool swipe_black = false;

    // level title display
    public Text level_name, level_name_ds;
    public Text level_mode;


    /// <summary>
    /// Local position of text_instruction captured in the JUMP zone. It is the base for the raised
    /// "COLLECT PIGMENTS" position and is restored once the text is fully clear.
    /// </summary>
    private Vector3 instruction_position;
	/// <summary>
	/// Unscaled time until which the save icon shows; TripSaveIcon sets it 2 s ahead.
	/// </summary>
	private float floppy_timer;
	public Image image_floppy_top, image_floppy_bot;

	/// <summary>
	/// Keeps the first instance and destroys the whole game object of any later one; the return
	/// stops a duplicate from resetting the shared pigment slots.
	/// </summary>
	void Awake() {
		if (m_instance != null) {
			Destroy(this.gameObject);
			return;
		} else if (m_instance == null) {
			m_instance = this;
		}

        ResetGUIPixies();

        if (MainScript.IsHub()) {panel_level.gameObject.SetActive(false);}

        // The overlay starts covering the screen with swipe_black false, so after the first 0.1 s
        // of the level Update shrinks it to zero and reveals the scene.
        image_black_swipe.rectTransform.sizeDelta = new Vector2(2560, 0);
	}

	void Start () {
		panel_level.gameObject.SetActive(true);
		outro_panel.gameObject.SetActive(false);
		// ShowScoreScreen and Update's outro branch both use outroScript, which is only assigned
		// here.
		outroScript = outro_panel.GetComponent<GUIOutroHandler>();

		outroScript.panel = outro_panel;
		outroScript.pigment_enabled = pixie_enabled;
		outroScript.pigment_disabled = pixie_disabled;
		outroScript.black_bar_top = black_bar_top;
		outroScript.black_bar_bot = black_bar_bot;
		outroScript.black_screen = black_screen;

		// Instructions start transparent; Update fades them in only inside tutorial zones.
		text_instruction.color = color_clear;
		image_instruction_jump.color = color_clear;
		image_instruction_float.color = color_clear;
		image_instruction_drop.color = color_clear;

		text_timer.text = "00.0";

        level_name.gameObject.SetActive(true);
        level_name.color = Color.white;

        level_name_ds.gameObject.SetActive(true);
        level_name_ds.color = Color.black;

        level_mode.gameObject.SetActive(true);

        image_black_swipe.rectTransform.sizeDelta = new Vector2(2560, 0);
    }

    /// <summary>
    /// Fills the instance slot only when it is empty, so it never replaces a live instance.
    /// </summary>
    internal void OnEnable() {
        if (m_instance == null) { m_instance = this; }
    }


    /// <summary>
    /// Per-scene reset: slots go gray, bars are hidden, and the level panel shows only outside the
    /// hub. Setting timeScale back to 1 undoes the 0 set by pausing.
    /// </summary>
    void OnLevelWasLoaded(int level) {
        ResetGUIPixies();

        bars_bot.SetActive(false);
        bars_top.SetActive(false);

		if (!MainScript.IsHub()) {
			panel_level.gameObject.SetActive(true);
		} else {
			panel_level.gameObject.SetActive(false);
		}

		// Clears the UI selection so a button focused in the previous scene is not kept.
		event_system.SetSelectedGameObject(null);
        Time.timeScale = 1f;
    }


    /// <summary>
    /// The pixie_color fields are reset too, so settled slots ease back toward gray rather than
    /// toward a previous level's color.
    /// </summary>
    private void ResetGUIPixies() {

        // begin grey
        pixie_1.sprite = pixie_disabled;
        pixie_2.sprite = pixie_disabled;
        pixie_3.sprite = pixie_disabled;
        pixie_4.sprite = pixie_disabled;
        pixie_5.sprite = pixie_disabled;
        
        pixie_1.color = pixie_color_1 = color_gray;
        pixie_2.color = pixie_color_2 = color_gray;
        pixie_3.color = pixie_color_3 = color_gray;
        pixie_4.color = pixie_color_4 = color_gray;
        pixie_5.color = pixie_color_5 = color_gray;

        pixie_pending_1 = pixie_pending_2 = pixie_pending_3 = pixie_pending_4 = pixie_pending_5 = 0;
    }


    /// <summary>
    /// Update sets text_timer.enabled to true on every frame that reaches the timer section, so
    /// turning it off here lasts only while Update returns earlier.
    /// </summary>
    public static void ShowTimer(bool timer_on = true) {
        m_instance.text_timer.enabled = timer_on;
	}


	/// <summary>
	/// Advances the hue by unscaled frame time, so a full hue cycle takes about one second even
	/// while time is stopped; the hue wraps to 0 once it passes 1.
	/// </summary>
	private void PulseFloppy() {
		HSBColor h = HSBColor.FromColor (image_floppy_bot.color);
		h.h = h.h + Time.unscaledDeltaTime;
		if (h.h > 1) { h.h = 0; }
		image_floppy_bot.color = HSBColor.ToColor (h);
	}


	void Update () {
		// save icon
		if (floppy_timer > Time.unscaledTime) {
			image_floppy_top.enabled = true;
			image_floppy_bot.enabled = true;
			PulseFloppy ();
		} else {
			image_floppy_top.enabled = false;
			image_floppy_bot.enabled = false;
		}

		// The pause input is ignored while the outro panel is visible.
		if (!outro_panel.gameObject.activeSelf && PlayerConfig.m_instance.PressedUIPause() ) {
			paused = !paused;
		}

        // The object deactivates itself and returns, so Update stops running here and nothing in
        // this class sets paused back to false.
        if (paused) {
			Time.timeScale = 0;
			MainScript.m_instance.player.LockPlayer ();
			MainScript.m_instance.SetBlur (true);
			MainMenuScript.m_instance.SetPaused ();

			// hide GUI
			this.enabled = false;
			this.gameObject.SetActive (false);
			return;
		}

        // Outside hard mode the mode label is cleared every frame, so "HARD" never shows.
        if (!MainScript.m_instance.hardmode) {
            level_mode.text = string.Empty;
        }

		// turn off if at scene select, level map or outro_panel
		if (MainScript.IsHub() || outro_panel.gameObject.activeSelf) {
			panel_level.gameObject.SetActive(false);
            level_name.text = string.Empty;
            level_name_ds.text = string.Empty;
            level_mode.text = string.Empty;

        } else if (Time.timeSinceLevelLoad < 3f) {
            level_name.text = LevelMappingScript.GetDisplayName(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            level_name_ds.text = LevelMappingScript.GetDisplayName(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

            // hard mode string
            if (MainScript.m_instance.hardmode) {
                level_mode.text = "HARD";
            }

        } else {
            level_name.color = HSBColor.AlphaDown(level_name.color, 1f);
            level_name_ds.color = HSBColor.AlphaDown(level_name_ds.color, 1f);
            level_mode.color = HSBColor.AlphaDown(level_mode.color, 1f);
        }


        // fade in screen
        if (Time.timeSinceLevelLoad > 0.1f) {
            float swipe_speed = (Time.unscaledDeltaTime * Screen.width);
            Vector2 r = image_black_swipe.rectTransform.sizeDelta;
            if (swipe_black) {
                image_black_swipe.rectTransform.sizeDelta = Vector2.MoveTowards(r, new Vector2(Screen.width*2, 0), swipe_speed * 6);
            } else {
                image_black_swipe.rectTransform.sizeDelta = Vector2.MoveTowards(r, new Vector2(0,0), swipe_speed * 4);
            }
        }


		// A queued load fades the HUD and skips FPS, outro, timer, pigments, instructions and
		// input. Outside the editor the FPS text is always disabled.
		if (level_to_load != null) {
			FadeGUI ();
			return;
		} else if (!Application.isEditor) {
			text_fps.enabled = false;
		}

		// update FPS
		if (text_fps.IsActive() && text_fps.enabled) {
            float current_fps = (1.0f / Time.unscaledDeltaTime);
			// Slow frames in the first 3 s after a load are not recorded.
			if (current_fps < lowest_fps) {

                // first couple of frames in Unity 5 normally have a low framerate
                if (Time.timeSinceLevelLoad > 3) {
                    lowest_fps = current_fps;
                    if (lowest_fps < 60) {
                        Debug.Log("FPS drop: " + lowest_fps);
                    }
                }
			}
			float average_fps = 0;
			// Shifts each sample up one slot and drops the oldest. The sum covers the 99 kept
			// samples, and adding current_fps makes a total of 100 samples.
			for (int i=moving_average.Length-1; i>0; i--) {
				moving_average[i] = moving_average[i-1];
				average_fps += moving_average[i];
			}
			moving_average[0] = (current_fps);
			average_fps += current_fps;

			// The text refreshes at most every 0.5 s of scaled time and shows the mean over all
			// 100 slots, clamped at 0.
			if (Time.time > fps_timer) {
				int fps = Mathf.RoundToInt(average_fps/moving_average.Length);
				if (fps < 0) { fps = 0; }
				text_fps.text = fps + " FPS";
				fps_timer = Time.time + 0.5f;
			}
		}

        // if end of level and if outro panel appearing
        if (outro_panel.gameObject.activeSelf && !retry_level) {

            if (!outroScript.enabled) {
                panel_level.gameObject.SetActive(false);
                dust_count.enabled = false;
                image_dust.enabled = false;
                panel_level.gameObject.SetActive(false);

                outroScript.InitShowScoreScreen();
                outroScript.enabled = true;
            }
            return;
        } else if(retry_level){
			return;
		}

		if (MainScript.m_instance.isDustLevel) {
            dust_count.enabled = true;
            image_dust.enabled = true;
			dust_count.text = MainScript.m_instance.dust_collected + "";
		} else {
			dust_count.enabled = false;
			image_dust.enabled = false;
		}

		text_timer.enabled = true;

		// On hard dust levels the time limit is appended after " \n/ ". The (int) cast drops
		// fractional seconds, so its tenths digit is always 0.
		TimeSpan total_span = new System.TimeSpan();
		String total_time = string.Empty;
		bool show_timelimit = false;
		if (MainScript.m_instance.hardmode && MainScript.m_instance.isDustLevel) {
			show_timelimit = true;
			total_span = System.TimeSpan.FromSeconds( (int) MainScript.m_instance.dustHardTimeLimit);
			total_time += " \n/ ";
			if (total_span.Hours > 0) {
				total_time += String.Format("{0}:{1:D2}:{2:D2}", total_span.Hours, total_span.Minutes, total_span.Seconds);
			} else if (total_span.Minutes > 0) {
				total_time += String.Format("{0:D2}:{1:D2}", total_span.Minutes, total_span.Seconds);
			} else {
				total_time += String.Format("{0:D2}.{1:0}", total_span.Seconds, total_span.Milliseconds/100);
			}
		}

		// Elapsed time uses the larger unit available. For example, 75.3 s gives "01:15", and 9.46
		// s gives "09.4" because Milliseconds/100 truncates to tenths. With a 60 s limit, both
		// parts read "01:00" once the limit is reached.
		System.TimeSpan display_span = System.TimeSpan.FromMilliseconds( Time.timeSinceLevelLoad * 1000 );
		// Clamping keeps the timer from counting past the limit.
		if (show_timelimit && display_span.TotalMilliseconds >= total_span.TotalMilliseconds) {
			display_span = total_span;
		}
		if (display_span.Hours > 0) {
			text_timer.text = String.Format("{0}:{1:D2}:{2:D2}", display_span.Hours, display_span.Minutes, display_span.Seconds);
		} else if (display_span.Minutes > 0) {
			text_timer.text = String.Format("{0:D2}:{1:D2}", display_span.Minutes, display_span.Seconds);
		} else {
			text_timer.text = String.Format("{0:D2}.{1:0}", display_span.Seconds, display_span.Milliseconds/100);
		}

		if (show_timelimit) {
			text_timer.text += total_time;
		}


		// Pending slots use the enabled sprite and bounce between white and gray at rate 2;
		// settled slots ease toward their stored color at 0.4. The other four slots repeat this
		// pattern.
		if (pixie_pending_1 != 0) {
			pixie_1.sprite = pixie_enabled;
			if (pixie_pending_1 == 1) {
				pixie_1.color = UpdateColor (pixie_1.color, Color.white, 2);
				if (pixie_1.color == Color.white) { pixie_pending_1 = 2; }
			} else if (pixie_pending_1 == 2) {
				pixie_1.color = UpdateColor (pixie_1.color, color_gray, 2);
				if (pixie_1.color == color_gray) { pixie_pending_1 = 1; }
			}
		} else {
			pixie_1.color = UpdateColor (pixie_1.color, pixie_color_1, 0.4f);
		}
		if (pixie_pending_2 != 0) {
			pixie_2.sprite = pixie_enabled;
			if (pixie_pending_2 == 1) {
				pixie_2.color = UpdateColor (pixie_2.color, Color.white, 2);
				if (pixie_2.color == Color.white) { pixie_pending_2 = 2; }
			} else if (pixie_pending_2 == 2) {
				pixie_2.color = UpdateColor (pixie_2.color, color_gray, 2);
				if (pixie_2.color == color_gray) { pixie_pending_2 = 1; }
			}
		} else {
			pixie_2.color = UpdateColor (pixie_2.color, pixie_color_2, 0.4f);
		}
		if (pixie_pending_3 != 0) {
			pixie_3.sprite = pixie_enabled;
			if (pixie_pending_3 == 1) {
				pixie_3.color = UpdateColor (pixie_3.color, Color.white, 2);
				if (pixie_3.color == Color.white) { pixie_pending_3 = 2; }
			} else if (pixie_pending_3 == 2) {
				pixie_3.color = UpdateColor (pixie_3.color, color_gray, 2);
				if (pixie_3.color == color_gray) { pixie_pending_3 = 1; }
			}
		} else {
			pixie_3.color = UpdateColor (pixie_3.color, pixie_color_3, 0.4f);
		}
		if (pixie_pending_4 != 0) {
			pixie_4.sprite = pixie_enabled;
			if (pixie_pending_4 == 1) {
				pixie_4.color = UpdateColor (pixie_4.color, Color.white, 2);
				if (pixie_4.color == Color.white) { pixie_pending_4 = 2; }
			} else if (pixie_pending_4 == 2) {
				pixie_4.color = UpdateColor (pixie_4.color, color_gray, 2);
				if (pixie_4.color == color_gray) { pixie_pending_4 = 1; }
			}
		} else {
			pixie_4.color = UpdateColor (pixie_4.color, pixie_color_4, 0.4f);
		}
		if (pixie_pending_5 != 0) {
			pixie_5.sprite = pixie_enabled;
			if (pixie_pending_5 == 1) {
				pixie_5.color = UpdateColor (pixie_5.color, Color.white, 2);
				if (pixie_5.color == Color.white) { pixie_pending_5 = 2; }
			} else if (pixie_pending_5 == 2) {
				pixie_5.color = UpdateColor (pixie_5.color, color_gray, 2);
				if (pixie_5.color == color_gray) { pixie_pending_5 = 1; }
			}
		} else {
			pixie_5.color = UpdateColor (pixie_5.color, pixie_color_5, 0.4f);
		}


		// update instructions
		if (SceneManager.GetActiveScene().name.Contains("Purple_01")) {
			image_instruction_jump.sprite = PlayerConfig.m_instance.getIcon(BUTTON.JUMP);
			image_instruction_jump.SetNativeSize();

			image_instruction_float.sprite = PlayerConfig.m_instance.getIcon(BUTTON.FLOAT);
			image_instruction_float.SetNativeSize();

			image_instruction_drop.sprite = PlayerConfig.m_instance.getIcon(BUTTON.ACTION);
			image_instruction_drop.SetNativeSize();

			float pos_x = MainScript.m_instance.player.transform.position.x;
			float pos_y = MainScript.m_instance.player.transform.position.y;
			// Zones are tested in order and the first match wins. At x = 5400 exactly, both
			// neighbouring ranges exclude the value, so no zone matches and the prompts fade.
			if (pos_x > 1400 && pos_x < 1800) {
				text_instruction.text = "JUMP";
				text_instruction.color = UpdateColor (text_instruction.color, Color.white, 2);
				image_instruction_jump.color = UpdateColor (image_instruction_jump.color, Color.white, 2);
				image_instruction_float.color = color_clear;
				image_instruction_drop.color = color_clear;
				instruction_position = text_instruction.transform.localPosition;
			} else if (pos_x > 3200 && pos_x < 3800) {
				text_instruction.text = "COLLECT PIGMENTS";
				text_instruction.color = UpdateColor (text_instruction.color, Color.white, 2);
				// COLLECT PIGMENTS sits 160 units above the JUMP position.
				text_instruction.transform.localPosition = instruction_position + Vector3.up*160f;
				image_instruction_jump.color = color_clear;
				image_instruction_float.color = color_clear;
				image_instruction_drop.color = color_clear;
			} else if (pos_x > 4100 && pos_x < 4300 && pos_y > 1436) {
				text_instruction.text = "DROP";
				text_instruction.color = UpdateColor (text_instruction.color, Color.white, 2);
				image_instruction_drop.color = UpdateColor (image_instruction_drop.color, Color.white, 2);
				image_instruction_jump.color = color_clear;
				image_instruction_float.color = color_clear;
			} else if (pos_x > 4700 && pos_x < 4900 && pos_y < 1504) {
				text_instruction.text = "WALL JUMP";
				text_instruction.color = UpdateColor (text_instruction.color, Color.white, 2);
				image_instruction_jump.color = UpdateColor (image_instruction_jump.color, Color.white, 2);
				image_instruction_float.color = color_clear;
				image_instruction_drop.color = color_clear;
			} else if (pos_x > 5100 && pos_x < 5400 && pos_y < 1754) {
				text_instruction.text = "WALL JUMP";
				text_instruction.color = UpdateColor (text_instruction.color, Color.white, 2);
				image_instruction_jump.color = UpdateColor (image_instruction_jump.color, Color.white, 2);
				image_instruction_float.color = color_clear;
				image_instruction_drop.color = color_clear;
			} else if (pos_x > 5400 && pos_x < 6200) {
				text_instruction.text = "FLOAT";
				text_instruction.color = UpdateColor (text_instruction.color, Color.white, 2);
				image_instruction_float.color = UpdateColor (image_instruction_float.color, Color.white, 2);
				image_instruction_jump.color = color_clear;
				image_instruction_drop.color = color_clear;
			} else {
				// The text moves back only once it is fully clear, so the jump in position is
				// never visible.
				if (text_instruction.color == color_clear) {
					text_instruction.transform.localPosition = instruction_position;
				}
				text_instruction.color = UpdateColor (text_instruction.color, color_clear, 2);
				image_instruction_jump.color = UpdateColor (image_instruction_jump.color, color_clear, 2);
				image_instruction_drop.color = UpdateColor (image_instruction_drop.color, color_clear, 2);
				image_instruction_float.color = UpdateColor (image_instruction_float.color, color_clear, 2);
			}
		}

		ProcessInput();
	}

	/// <summary>
	/// Fades the pigment slots, timer and dust counter while a level load is queued.
	/// </summary>
	void FadeGUI() {
		FadeAlpha (pixie_1, 2);
		FadeAlpha (pixie_2, 2);
		FadeAlpha (pixie_3, 2);
		FadeAlpha (pixie_4, 2);
		FadeAlpha (pixie_5, 2);
		FadeAlpha (text_timer, 2);
		FadeAlpha (dust_count, 2);
		FadeAlpha (image_dust, 2);
	}

	/// <summary>
	/// Runs 1 s after RestartLevel. It clears level_to_load first, so the next scene starts with
	/// the HUD in its normal path.
	/// </summary>
	private void DelayedLevelLoad() {
		String scene_to_load = level_to_load;
		level_to_load = null;
		SceneManager.LoadScene(scene_to_load);
	}

	private void ProcessInput() {

		// Input is ignored during the skip delay and while a load is queued. The menu sound plays
		// only while time is stopped.
		if (Time.unscaledTime <= skip_timer) {
			return;
		}
		if (level_to_load != null) {
			return;
		}

		if (PressedDown () || PressedUp ()) {
			if (Time.timeScale == 0) {
				MainScript.PlaySound ("Menu", false, true);
			}
		}
	}

	/// <summary>
	/// Invoke finds DelayedLevelLoad by name and runs on scaled time, so renaming the method breaks
	/// the restart, and the load waits while timeScale is 0.
	/// </summary>
	public static void RestartLevel() {
		m_instance.retry_level = true;
		m_instance.level_to_load = SceneManager.GetActiveScene().name;
		MainScript.m_instance.PixelateForward();
		m_instance.Invoke("DelayedLevelLoad", 1f);
		MainScript.PlaySound("Portal", false , false);
	}

	private void SkipDelay() {
		skip_timer = Time.unscaledTime + skip_delay;
	}

	/// <summary>
	/// Starts the skip delay only when the selection actually changes, so the same press does not
	/// act on the new button.
	/// </summary>
	private void FocusButton(GameObject focus_gameobject) {
		if (event_system.currentSelectedGameObject != focus_gameobject) {
			event_system.SetSelectedGameObject(focus_gameobject);
			SkipDelay();
		}
	}

	/// <summary>
	/// Hide and Show toggle only the canvas; Update keeps running underneath.
	/// </summary>
	internal static void Hide() {
		m_instance.canvas.enabled = false;
	}

	internal static void Show() {
		m_instance.canvas.enabled = true;
	}

	/// <summary>
	/// Ids 1 to 5 pick a slot; other ids do nothing. White uses the enabled sprite and any other
	/// color the disabled one. The color becomes the settled target, and pending is cleared so
	/// Update eases toward it.
	/// </summary>
	internal static void SetPixie(int gui_id, Color color) {
		if (gui_id > 0) {
		    if (gui_id == 1 && color == Color.white) { m_instance.pixie_1.sprite = m_instance.pixie_enabled; }
		    if (gui_id == 2 && color == Color.white) { m_instance.pixie_2.sprite = m_instance.pixie_enabled; }
		    if (gui_id == 3 && color == Color.white) { m_instance.pixie_3.sprite = m_instance.pixie_enabled; }
		    if (gui_id == 4 && color == Color.white) { m_instance.pixie_4.sprite = m_instance.pixie_enabled; }
		    if (gui_id == 5 && color == Color.white) { m_instance.pixie_5.sprite = m_instance.pixie_enabled; }
		    if (gui_id == 1 && color != Color.white) { m_instance.pixie_1.sprite = m_instance.pixie_disabled; }
		    if (gui_id == 2 && color != Color.white) { m_instance.pixie_2.sprite = m_instance.pixie_disabled; }
		    if (gui_id == 3 && color != Color.white) { m_instance.pixie_3.sprite = m_instance.pixie_disabled; }
		    if (gui_id == 4 && color != Color.white) { m_instance.pixie_4.sprite = m_instance.pixie_disabled; }
		    if (gui_id == 5 && color != Color.white) { m_instance.pixie_5.sprite = m_instance.pixie_disabled; }

			if (gui_id == 1) { m_instance.pixie_color_1 = color; }
			if (gui_id == 2) { m_instance.pixie_color_2 = color; }
			if (gui_id == 3) { m_instance.pixie_color_3 = color; }
			if (gui_id == 4) { m_instance.pixie_color_4 = color; }
			if (gui_id == 5) { m_instance.pixie_color_5 = color; }

            if (gui_id == 1) { m_instance.pixie_pending_1 = 0; }
            if (gui_id == 2) { m_instance.pixie_pending_2 = 0; }
            if (gui_id == 3) { m_instance.pixie_pending_3 = 0; }
            if (gui_id == 4) { m_instance.pixie_pending_4 = 0; }
            if (gui_id == 5) { m_instance.pixie_pending_5 = 0; }

        }
    }


    /// <summary>
    /// Any state other than 1 restarts the pulse at 1, so a slot fading toward gray goes back to
    /// fading toward white. Ids above 5 are ignored, and ids of 0 or below are logged outside dust
    /// levels.
    /// </summary>
    internal static void SetPending(int gui_id) {
        if (gui_id > 0) {
            if (gui_id == 1 && m_instance.pixie_pending_1 != 1) { m_instance.pixie_pending_1 = 1; }
            if (gui_id == 2 && m_instance.pixie_pending_2 != 1) { m_instance.pixie_pending_2 = 1; }
            if (gui_id == 3 && m_instance.pixie_pending_3 != 1) { m_instance.pixie_pending_3 = 1; }
            if (gui_id == 4 && m_instance.pixie_pending_4 != 1) { m_instance.pixie_pending_4 = 1; }
            if (gui_id == 5 && m_instance.pixie_pending_5 != 1) { m_instance.pixie_pending_5 = 1; }
        } else {
            if (!MainScript.m_instance.isDustLevel) {
                Debug.Log("pixie is missing gui_id");
            }
        }
	}

	/// <summary>
	/// Records the level's elapsed time as the final time before starting the score screen.
	/// </summary>
	internal static void ShowScoreScreen() {
		m_instance.outroScript.time_final = Time.timeSinceLevelLoad;
		m_instance.outroScript.InitShowScoreScreen ();
	}

	/// <summary>
	/// True once the outro panel has been deactivated.
	/// </summary>
	internal static bool ScoreScreenComplete() {
		return !m_instance.outro_panel.gameObject.activeSelf;
	}

	/// <summary>
	/// Only sets the target; Update animates the overlay toward it.
	/// </summary>
	internal static void SwipeBlack(bool black) {
		m_instance.swipe_black = black;
	}

	/// <summary>
	/// Shows the save icon for the next 2 s of unscaled time.
	/// </summary>
	internal void TripSaveIcon() {
		floppy_timer = Time.unscaledTime + 2;
	}
}
