/*
 * Drives the hub's on-screen interface each frame. It runs a black swipe that reveals the scene
 * and later covers it before a level load, and the pause hand-off. It also plays a timed sequence
 * that reveals up to three newly unlocked portals one at a time, and draws a hue-cycling progress
 * bar of collected pigment. Last come the level-info panels, which fade in and out. Portals report
 * to it through the static ShowPortalInfo and HidePortal calls, which route to the instance stored
 * in Start, so those calls fail until Start has run. Update also watches the player's horizontal
 * distance to the crystal object found in Awake; pressing submit near it queues a level load that
 * the swipe completes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HubGUIHandlerScript : MonoBehaviour
{
    public Color yellow;
    public Color red;
    public Color blue;
    public Color purple;
    public Color gray;

	/// <summary>
	/// Assigned in Start rather than Awake, so the static wrappers below throw
	/// NullReferenceException if called before any instance has started; a later instance replaces
	/// an earlier one.
	/// </summary>
	public static HubGUIHandlerScript m_instance;

	/// <summary>
	/// At most one of these two flags is true after ShowPortalInfoInternal; Update fades the
	/// matching panel toward them, and HidePortalInternal clears both.
	/// </summary>
	bool show_portal_info = false;
    bool show_portal_info_locked = false;

    /// <summary>
    /// Last portal whose info was shown; HidePortalInternal compares against it, so leaving an
    /// older portal does not hide the panel of a newer one.
    /// </summary>
    GameObject portal;

    public Image image_progress_bar;
    public Image image_progress_bar_marker;
    public Image image_progress_pigment;
    public Text text_total_pigment;

    public CanvasGroup panel_level_info;
    public CanvasGroup panel_level_info_locked;
    public Text text_level_name_01;
    public Text text_level_name_01a;
    public Text text_level_name_02;
    public Text text_level_name_02a;
    public Text text_level_time;
    public Text text_level_time_cleared;
    public Text text_level_requirement;

    public Sprite pigment_enabled;
    public Sprite pigment_disabled;
    public Image image_pigment_1;
    public Image image_pigment_2;
    public Image image_pigment_3;
    public Image image_pigment_4;
    public Image image_pigment_5;
    public Image image_hard_1;
    public Image image_hard_2;
    public Image image_hard_3;
    public Image image_hard_4;
    public Image image_hard_5;

    HSBColor progress_color;

    /// <summary>
    /// Minus one means no count yet; Update rereads the count every frame and skips the progress
    /// bar while it is negative.
    /// </summary>
    int world_pigment = -1;
    int previous_pigment = -1;
    /// <summary>
    /// Filled from LevelMappingScript.GetUnlocks whenever the pigment count rises past the stored
    /// previous count.
    /// </summary>
    public string[] unlocks = null;

    /// <summary>
    /// Update reveals these in order 1, 2, 3; each ProcessUnlock method sets its own field to null,
    /// which lets the next pass move on to the next one.
    /// </summary>
    public HubPortalScript portal_unlock_1 = null;
    public HubPortalScript portal_unlock_2 = null;
    public HubPortalScript portal_unlock_3 = null;

    bool show_unlocked = false;
    /// <summary>
    /// Earliest Time.time at which the unlock sequence may take its next step: two seconds after
    /// Start, then three seconds after each reveal begins.
    /// </summary>
    float unlock_timer;
    public Text text_unlocked;
    public Text text_unlocked_name;
    public Image image_black_bot;
    public Image image_black_top;

    public Image image_button_submit;
    public Image image_button_switch;

    public Image image_normal_selected;
    public Image image_hard_selected;
    Color image_selected_color;

	public bool paused = false;

    bool swipe_black = false;
    public Image image_black_swipe;
    GameObject crystal_world = null;
    /// <summary>
    /// Non-null means a level load is pending; from then on Update returns early and does nothing
    /// but run the swipe and check the load condition.
    /// </summary>
    string start_level_load = null;

    private void Awake()
    {
        // The swipe starts 2560 wide, and only its width is animated: Update moves it to zero, or
        // to twice the screen width when swipe_black is set.
        image_black_swipe.rectTransform.sizeDelta = new Vector2(2560, 0);
        // Looked up by object name; Update reads its position every frame, so the scene must
        // contain an object with this exact name.
        crystal_world = GameObject.Find("CrystalBWPrefab");
    }

    void Start()
    {
        m_instance = this;

        // Holds the bar's starting colour in HSB form so Update can advance the hue alone.
        progress_color = HSBColor.FromColor(image_progress_bar.color);

        // The unlock banner and the black bars start fully faded, and the first unlock check waits
        // two seconds.
        unlock_timer = Time.time + 2f;
        text_unlocked.color = HSBColor.AlphaMin(text_unlocked.color);
        text_unlocked_name.color = HSBColor.AlphaMin(text_unlocked_name.color);
        image_black_bot.color = HSBColor.AlphaMin(image_black_bot.color);
        image_black_top.color = HSBColor.AlphaMin(image_black_top.color);

        // The normal highlight's colour is reused for whichever difficulty is selected; the hard
        // highlight starts hidden.
        image_selected_color = image_normal_selected.color;

        image_hard_selected.color = Color.clear;
    }

    void PlayUnlockedSound()
    {
        MainScript.PlaySound("Unlocked");
    }

    /// <summary>
    /// Called by name through Invoke one second after Update starts this reveal, so renaming it
    /// breaks the Invoke call. It forces the portal open, passes 3 to ClearForced, and sets the
    /// field to null.
    /// </summary>
    void ProcessUnlock1()
    {
        MainScript.PlaySound("Unlocked");
        portal_unlock_1.portal_script.forced_open = true;
        portal_unlock_1.portal_script.ClearForced(3);
        portal_unlock_1 = null;
    }

    void ProcessUnlock2()
    {
        MainScript.PlaySound("Unlocked");
        portal_unlock_2.portal_script.forced_open = true;
        portal_unlock_2.portal_script.ClearForced(3);
        portal_unlock_2 = null;
    }

    void ProcessUnlock3()
    {
        MainScript.PlaySound("Unlocked");
        portal_unlock_3.portal_script.forced_open = true;
        portal_unlock_3.portal_script.ClearForced(3);
        portal_unlock_3 = null;
    }

    void Update()
    {
        // Both the swipe and the pending-load check wait until 0.1 s after the level loads.
        if (Time.timeSinceLevelLoad > 0.1f)
        {
            // One screen width per unscaled second, so the swipe still moves while timeScale is 0.
            // For example, at width 1920 the grow rate is 6 × 1920 = 11520 px/s, which covers the
            // 3840 target in about a third of a second.
            float moveamt = Time.unscaledDeltaTime * Screen.width;
            Vector2 sizeDelta = image_black_swipe.rectTransform.sizeDelta;

            if (swipe_black)
            {
                image_black_swipe.rectTransform.sizeDelta = Vector2.MoveTowards(sizeDelta, new Vector2(Screen.width * 2, 0), moveamt*6f);
            }
            else
            {
                image_black_swipe.rectTransform.sizeDelta = Vector2.MoveTowards(sizeDelta, new Vector2(0, 0), moveamt * 4f);
            }

            // sizeDelta was read before this frame's move. The load starts only once the swipe had
            // already reached its full width and the player is within 8 units. The swipe starts
            // growing inside 24 units.
            if (start_level_load != null)
            {
                Vector3 player_location = MainScript.m_instance.player.transform.position;
                if (Vector3.Distance(crystal_world.transform.position, player_location) < 24f) {
                    SwipeBlack(true);
                }

                if (Vector3.Distance(crystal_world.transform.position, player_location) < 8f && sizeDelta.x >= Screen.width*2)
                {
                    Debug.Log("Loading " + start_level_load);
                    SceneManager.LoadScene(start_level_load);
                }
                return;
            }
        }

        // Pausing freezes time, locks the player, blurs the view and hands control to the main
        // menu. It then disables and deactivates this object, so Update stops running until both
        // are restored.
        if (paused)
        {
            Time.timeScale = 0f;
            MainScript.m_instance.player.LockPlayer();
            MainScript.m_instance.SetBlur(true);
            MainMenuScript.m_instance.SetPaused();

            this.enabled = false;
            gameObject.SetActive(false);
            return;
        }
        else if (PlayerConfig.m_instance.PressedUIPause())
        {
            // Only the flag flips here; the freeze happens at the paused check on the next frame.
            paused = !paused;
        }

        gameObject.SetActive(true);

        // Each time the timer passes, the first non-null portal field starts its reveal.
        // ProcessUnlock runs one second later and clears that field, and the timer moves three
        // seconds ahead, so the next pass reaches the following field. With nothing queued, the
        // else branch runs every frame: the camera returns to the player and the player and input
        // are unlocked.
        if (Time.time > unlock_timer)
        {
            if (portal_unlock_1 != null)
            {
                Invoke("ProcessUnlock1", 1f);

                show_unlocked = true;

                // Zeros in the display name are replaced with the letter O, as in the portal info
                // panel.
                text_unlocked_name.text = LevelMappingScript.GetDisplayName(portal_unlock_1.level_name).Replace("0", "O");
                MainScript.m_instance.mainCamera.target = portal_unlock_1.portal_script.GetPivot();
                unlock_timer = Time.time + 3;

                MainScript.m_instance.player.LockPlayer();
                PlayerConfig.m_instance.LockInput();
            }
            else if (portal_unlock_2 != null)
            {
                Invoke("ProcessUnlock2", 1f);

                show_unlocked = true;

                text_unlocked_name.text = LevelMappingScript.GetDisplayName(portal_unlock_2.level_name).Replace("0", "O");
                MainScript.m_instance.mainCamera.target = portal_unlock_2.portal_script.GetPivot();
                unlock_timer = Time.time + 3;

                MainScript.m_instance.player.LockPlayer();
                PlayerConfig.m_instance.LockInput();
            }
            else if (portal_unlock_3 != null)
            {
                Invoke("ProcessUnlock3", 1f);

                show_unlocked = true;

                text_unlocked_name.text = LevelMappingScript.GetDisplayName(portal_unlock_3.level_name).Replace("0", "O");
                MainScript.m_instance.mainCamera.target = portal_unlock_3.portal_script.GetPivot();
                unlock_timer = Time.time + 3;

                MainScript.m_instance.player.LockPlayer();
                PlayerConfig.m_instance.LockInput();
            }
            else
            {
                MainScript.m_instance.mainCamera.target = MainScript.m_instance.player.gameObject;
                MainScript.m_instance.player.UnlockPlayer();
                PlayerConfig.m_instance.UnlockInput();
                show_unlocked = false;
            }
        }

        // While a reveal is showing, the banner and the black bars fade in with a rate of 2;
        // otherwise they fade out.
        if (show_unlocked)
        {
            text_unlocked.color = HSBColor.AlphaUp(text_unlocked.color, 2);
            text_unlocked_name.color = HSBColor.AlphaUp(text_unlocked_name.color, 2);

            image_black_bot.color = HSBColor.AlphaUp(image_black_bot.color, 2);
            image_black_top.color = HSBColor.AlphaUp(image_black_top.color, 2);
        }
        else
        {
            text_unlocked.color = HSBColor.AlphaDown(text_unlocked.color, 2);
            text_unlocked_name.color = HSBColor.AlphaDown(text_unlocked_name.color, 2);

            image_black_bot.color = HSBColor.AlphaDown(image_black_bot.color, 2);
            image_black_top.color = HSBColor.AlphaDown(image_black_top.color, 2);
        }

        // Game Progress
        if (SceneManager.GetActiveScene().name.Contains("Demo_purple"))
        {
            world_pigment = MainScript.m_instance.saveHandler.GetDemoPigmentsPurple();
        }
		else if (SceneManager.GetActiveScene().name.Contains("Demo_blue"))
		{
			world_pigment = MainScript.m_instance.saveHandler.GetDemoPigmentsBlue();
		}
		else
        {
            world_pigment = MainScript.GetWorldPixies();
        }

        if (world_pigment >= 0)
        {
            previous_pigment = MainScript.GetPreviousPigments();
            // Unlocks are fetched only for the range from the old count to the new one, and the
            // stored count then advances, so each increase is handled once.
            if (world_pigment > previous_pigment)
            {
                // Takes the scene name after its first underscore (the demo hub's world, "purple" in
                // Demo_purple) as the unlock key.
                int sep = SceneManager.GetActiveScene().name.IndexOf("_");
                // If the name has no underscore, IndexOf returns -1 and Substring(0) returns the
                // whole name.
                string key_suffix = SceneManager.GetActiveScene().name.Substring(sep + 1);
                unlocks = LevelMappingScript.GetUnlocks(key_suffix, previous_pigment, world_pigment);
                MainScript.SetPreviousPigments(world_pigment);
            }

            Vector3 markerPos = image_progress_bar_marker.rectTransform.localPosition;
            float max_pigment = 0;

            // These maxima must match the totals printed below: 40 and 20 for the demo hubs, 140
            // otherwise.
            if (SceneManager.GetActiveScene().name.Contains("Demo_purple"))
            {
                max_pigment = 40f;
            }
            else if (SceneManager.GetActiveScene().name.Contains("Demo_blue"))
			{
				max_pigment = 20f;
			}
			else
			{
				max_pigment = 140f;
			}

            // The fill is a share of 200 px. For example, 70 of 140 gives 100 px, and the bar is
            // then placed 50 px to the right of the marker.
            float bar_width = world_pigment / max_pigment * 200f;
            image_progress_bar.rectTransform.sizeDelta = new Vector2(bar_width, 20);
            markerPos.x += bar_width / 2;

            image_progress_bar.rectTransform.localPosition = markerPos;
            // The hue advances 0.01 per scaled second and wraps to 0 past 1, so a full cycle takes
            // about 100 s; the pigment icon copies the bar's colour.
            progress_color.h += 0.01f * Time.deltaTime;
            if (progress_color.h > 1)
            {
                progress_color.h = 0;
            }
            image_progress_bar.color = HSBColor.ToColor(progress_color);
            image_progress_pigment.color = image_progress_bar.color;

            if (SceneManager.GetActiveScene().name.Contains("Demo_purple"))
            {
                text_total_pigment.text = world_pigment + "/40";
            }
            else if (SceneManager.GetActiveScene().name.Contains("Demo_blue"))
			{
				text_total_pigment.text = world_pigment + "/20";
			}
			else
			{
				text_total_pigment.text = world_pigment + "/140";
			}
        }

        // Both panels fade at 4 alpha per unscaled second, about a quarter second for a full fade,
        // and both stay hidden while an unlock banner shows.
        float moveamt4 = Time.unscaledDeltaTime * 4f;

        if (show_portal_info && !show_unlocked)
        {
            panel_level_info.alpha += moveamt4;
        }
        else
        {
            panel_level_info.alpha -= moveamt4;
        }

        if (show_portal_info_locked && !show_unlocked)
        {
            panel_level_info_locked.alpha += moveamt4;
        }
        else
        {
            panel_level_info_locked.alpha -= moveamt4;
        }

        // Crystal World

        MarioScript player = MainScript.m_instance.player;

        // Only horizontal distance counts, within 64 units. After the submit press, the
        // pending-load branch at the top of Update takes over on later frames.
        float dist_x = Mathf.Abs(player.transform.position.x - crystal_world.transform.position.x);
        if (dist_x < 64 && PlayerConfig.m_instance.PressedUISubmit())
        {
            MainScript.CameraShake(22, 2f);
            MainScript.PlaySound("PuzzleClick");
            player.HubLevel(crystal_world.transform.position);

            start_level_load = "World_hub";
        }
    }

    /// <summary>
    /// Returns null until an instance has run Start.
    /// </summary>
    internal static HubGUIHandlerScript GetInstance()
    {
        return m_instance;
    }

    /// <summary>
    /// Fills the level panel for the portal the player is at. Locked portals show the unlock
    /// requirement and only the locked panel. Unlocked portals show best times, pigment pips for
    /// both difficulties and the current input icons.
    /// </summary>
    void ShowPortalInfoInternal(HubPortalScript p)
    {
        portal = p.gameObject;

        text_level_name_01.text = LevelMappingScript.GetDisplayName(p.level_name).Replace("0", "O");
        text_level_name_02.text = LevelMappingScript.GetFunName(p.level_name).Replace("0", "O");

        // The "a" text fields mirror the two name texts.
        text_level_name_01a.text = text_level_name_01.text;
        text_level_name_02a.text = text_level_name_02.text;

        // Highlights the difficulty the portal is set to by giving the stored colour to one marker
        // and clearing the other.
        if (p.hardmode)
        {
            image_normal_selected.color = Color.clear;
            image_hard_selected.color = image_selected_color;
        }
        else
        {
            image_normal_selected.color = image_selected_color;
            image_hard_selected.color = Color.clear;
        }

        if (p.locked)
        {
            text_level_requirement.text = LevelMappingScript.GetRequirement(p.level_name) + " TO UNLOCK";
            text_level_requirement.color = Color.white;

            if (!show_portal_info_locked)
            {
                show_portal_info_locked = true;
            }
            show_portal_info = false;
        }
        else
        {
            float time_normal = MainScript.m_instance.saveHandler.GetNormalTime(p.level_name);
            float time_hard = MainScript.m_instance.saveHandler.GetHardTime(p.level_name);

            // A time of zero or less is drawn gray; FormatTime still formats it.
            if (time_normal > 0)
            {
                text_level_time.color = Color.white;
            }
            else
            {
                text_level_time.color = Color.gray;
            }

            text_level_time.text = MainScript.FormatTime(time_normal);

            if (time_hard > 0)
            {
                text_level_time_cleared.color = Color.white;
            }
            else
            {
                text_level_time_cleared.color = Color.gray;
            }

            text_level_time_cleared.text = MainScript.FormatTime(time_hard);

            int pigment_normal = MainScript.m_instance.saveHandler.GetNormalPigments(p.level_name);
            int pigment_hard = MainScript.m_instance.saveHandler.GetHardPigments(p.level_name);

            // All pips are reset first because the same images are reused for every portal;
            // without this, pips lit for a previous portal would stay lit.
            image_pigment_1.sprite = pigment_disabled;
            image_pigment_2.sprite = pigment_disabled;
            image_pigment_3.sprite = pigment_disabled;
            image_pigment_4.sprite = pigment_disabled;
            image_pigment_5.sprite = pigment_disabled;

            image_pigment_1.color = gray;
            image_pigment_2.color = gray;
            image_pigment_3.color = gray;
            image_pigment_4.color = gray;
            image_pigment_5.color = gray;

            image_hard_1.sprite = pigment_disabled;
            image_hard_2.sprite = pigment_disabled;
            image_hard_3.sprite = pigment_disabled;
            image_hard_4.sprite = pigment_disabled;
            image_hard_5.sprite = pigment_disabled;

            image_hard_1.color = gray;
            image_hard_2.color = gray;
            image_hard_3.color = gray;
            image_hard_4.color = gray;
            image_hard_5.color = gray;

            // Pips fill in order up to the count: 3 lights pips one to three, values above 5 light
            // all five, and zero or less lights none.
            if (pigment_normal >= 1)
            {
                image_pigment_1.sprite = pigment_enabled;
                image_pigment_1.color = Color.white;
            }
            if (pigment_normal >= 2)
            {
                image_pigment_2.sprite = pigment_enabled;
                image_pigment_2.color = Color.white;
            }
            if (pigment_normal >= 3)
            {
                image_pigment_3.sprite = pigment_enabled;
                image_pigment_3.color = Color.white;
            }
            if (pigment_normal >= 4)
            {
                image_pigment_4.sprite = pigment_enabled;
                image_pigment_4.color = Color.white;
            }
            if (pigment_normal >= 5)
            {
                image_pigment_5.sprite = pigment_enabled;
                image_pigment_5.color = Color.white;
            }

            if (pigment_hard >= 1)
            {
                image_hard_1.sprite = pigment_enabled;
                image_hard_1.color = Color.white;
            }
            if (pigment_hard >= 2)
            {
                image_hard_2.sprite = pigment_enabled;
                image_hard_2.color = Color.white;
            }
            if (pigment_hard >= 3)
            {
                image_hard_3.sprite = pigment_enabled;
                image_hard_3.color = Color.white;
            }
            if (pigment_hard >= 4)
            {
                image_hard_4.sprite = pigment_enabled;
                image_hard_4.color = Color.white;
            }
            if (pigment_hard >= 5)
            {
                image_hard_5.sprite = pigment_enabled;
                image_hard_5.color = Color.white;
            }

            if (!show_portal_info)
            {
                show_portal_info = true;
            }
            show_portal_info_locked = false;

            // Icons are refreshed on every call so they follow the current input configuration.
            image_button_submit.sprite = PlayerConfig.m_instance.getIconUISubmit();
            image_button_switch.sprite = PlayerConfig.m_instance.getIconUISwitch();
        }
    }

    /// <summary>
    /// Ignores any portal other than the one last shown.
    /// </summary>
    void HidePortalInternal(GameObject p)
    {
        if (portal == p)
        {
            show_portal_info = false;
            show_portal_info_locked = false;
        }
    }

    /// <summary>
    /// Entry points for portal objects; both need m_instance to be set.
    /// </summary>
    public static void ShowPortalInfo(HubPortalScript p)
    {
        m_instance.ShowPortalInfoInternal(p);
    }

    public static void HidePortal(GameObject p)
    {
        m_instance.HidePortalInternal(p);
    }

    /// <summary>
    /// True grows the swipe toward twice the screen width; false shrinks it back to zero.
    /// </summary>
    internal static void SwipeBlack(bool black)
    {
        m_instance.swipe_black = black;
    }
}
