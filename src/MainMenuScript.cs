/*
 * Runs a menu canvas as a state machine keyed by the integer stage, which holds a pages value. In
 * the hub scene it opens on a press-any-key page and moves through the main list, the profile
 * slots, settings, controls and credits; in any other scene Start disables it until SetPaused
 * turns it on as a pause menu. Each Update hides every page but the current one, then shows that
 * page and reads its input. The public Click methods, which the key handlers also call, change
 * stage. Choosing a profile switches to World, which hides the canvas and hands control back to
 * the player.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuScript : GUIParentScript
{
    public Image image_dye_full, image_dye_broken;
    public Text text_push_any_yellow, text_push_any_white;
    public CanvasGroup stage0_pause;
    public CanvasGroup stage1_menu;  //1
    public CanvasGroup stage2_profiles;//2
    public CanvasGroup stage3_settings;//6
    public CanvasGroup stage4_controls;//3
    public CanvasGroup stage5_credits;//5

    public KeybindingsUIScript keybindings;//3
    public KeybindingsControllerScript controllerScript;//3
    public SettingsUIScript settings;//6

    public Image image_select1, image_select2, image_select_pause;
    public Text text_pause_settings, text_pause_controls, text_pause_feats, text_pause_exit;
    public Text text_start, text_settings, text_controls, text_feats, text_credits, text_exit;

    public Text stage1_selection,
        stage2_selection;
    public Text stage0_pause_selection;

    public Text text_slot1, text_slot2, text_slot3, text_slot4, text_slot5;
    public Text text_slot1_static, text_slot2_static, text_slot3_static, text_slot4_static, text_slot5_static;

    public Image image_floppy_top, image_floppy_bot;

    /// <summary>
    /// Holds a pages value cast to int. Update, ClickedCancel and ChangeSelection all branch on it,
    /// so any write takes effect on the next frame's page switch.
    /// </summary>
    public int stage;
    /// <summary>
    /// Deadline in unscaled time until which the floppy icons show. Each save pushes it to three
    /// seconds past the current time.
    /// </summary>
    float floppy_timer;
    Canvas canvas;

    public Image image_apply, image_back, image_back_credits;
    public Text text_apply, text_back;

    MainScript main;

    /// <summary>
    /// Set in Awake with no guard, so if two menus exist the last one to wake is the one other
    /// scripts reach.
    /// </summary>
    public static MainMenuScript m_instance;

    /// <summary>
    /// Uses -1 to mean the completion for that slot has not been fetched yet. ShowStage2 fills each
    /// slot once and reuses the value for the life of this instance.
    /// </summary>
    float slot1_percent = -1f, slot2_percent = -1f, slot3_percent = -1f, slot4_percent = -1f, slot5_percent = -1f;

    /// <summary>
    /// When true, Update grows the black swipe over the screen and skips all menu logic.
    /// ClickPauseExit sets it before a delayed scene load.
    /// </summary>
    bool swipe_black = false;
    public Image image_black_swipe;

    public Text text_version;

    enum pages
    {
        Start = 0,
        Main = 1,
        Profiles = 2,
        Controls = 3,
        Feats = 4,
        Credits = 5,
        Settings = 6,
        World = 7,
        Paused = 8
    }

    /// <summary>
    /// In the hub, the swipe image starts at twice the screen width so it covers the view. Update
    /// then shrinks it once the level has run for a second.
    /// </summary>
    void Awake()
    {
        m_instance = this;

        var scene = SceneManager.GetActiveScene();

        if (scene.name.Equals("World_hub"))
        {
            image_black_swipe.rectTransform.sizeDelta = new Vector2(Screen.width * 2, 0);
            swipe_black = false;
        }
    }

    // Use this for initialization
    void Start()
    {
        var scene = SceneManager.GetActiveScene();

        // In the hub the menu starts live on the press-any-key page with the logo and version
        // shown. Input is unlocked so the first key press can be read.
        if (scene.name.Equals("World_hub"))
        {
            stage = (int)pages.Start;

            image_dye_full.gameObject.SetActive(true);
            image_dye_broken.gameObject.SetActive(true);
            text_push_any_white.gameObject.SetActive(true);
            text_push_any_yellow.gameObject.SetActive(true);
            stage0_pause.gameObject.SetActive(false);
            stage1_menu.gameObject.SetActive(false);
            stage2_profiles.gameObject.SetActive(false);
            stage3_settings.gameObject.SetActive(false);
            stage4_controls.gameObject.SetActive(false);
            stage5_credits.gameObject.SetActive(false);
            keybindings.gameObject.SetActive(false);
            controllerScript.gameObject.SetActive(false);
            settings.enabled = false;
            image_floppy_top.enabled = false;
            image_floppy_bot.enabled = false;
            text_version.gameObject.SetActive(true);

            PlayerConfig.m_instance.UnlockInput();
        }
        else
        {
            // Outside the hub everything is hidden and the component disables itself. From here on
            // only SetPaused brings the menu back.
            stage = (int)pages.Start;

            image_dye_full.gameObject.SetActive(false);
            image_dye_broken.gameObject.SetActive(false);
            text_push_any_white.gameObject.SetActive(false);
            text_push_any_yellow.gameObject.SetActive(false);
            stage0_pause.gameObject.SetActive(false);
            stage1_menu.gameObject.SetActive(false);
            stage2_profiles.gameObject.SetActive(false);
            stage3_settings.gameObject.SetActive(false);
            stage4_controls.gameObject.SetActive(false);
            stage5_credits.gameObject.SetActive(false);
            keybindings.gameObject.SetActive(false);
            controllerScript.gameObject.SetActive(false);
            settings.enabled = false;
            image_floppy_top.enabled = false;
            image_floppy_bot.enabled = false;
            text_version.gameObject.SetActive(false);

            enabled = false;
        }

        canvas = GetComponent<Canvas>();
    }

    // Update is called once per frame
    void Update()
    {
        // The swipe waits one second after load. It then moves by a multiple of the screen width
        // per second, so its timing does not depend on resolution: shrinking from 2w at 4w per
        // second takes 0.5 s, and growing from 0 at 6w per second takes about 0.33 s.
        if(Time.timeSinceLevelLoad > 1.0f)
        {
            float spd = Time.unscaledDeltaTime * Screen.width;
            Vector2 a = image_black_swipe.rectTransform.sizeDelta;
            if (swipe_black)
            {
                image_black_swipe.rectTransform.sizeDelta = Vector2.MoveTowards(a, new Vector2(Screen.width * 2, 0), spd * 6);
                // Returning here freezes every menu page while the screen is being covered for a
                // scene change.
                return;
            }
            else
                image_black_swipe.rectTransform.sizeDelta = Vector2.MoveTowards(a, new Vector2(0, 0), spd * 4);
        }

        if (MainScript.is_Demo)
        {
            text_feats.text = "steam greenlight";
            text_pause_feats.text = "steam greenlight";
        }

        // The pause page has its own input handler and skips the shared page logic below.
        if (stage == (int)pages.Paused)
        {
            ProcessPauseMenu();

            return;
        }

        PulseLogo();

        // The confirm and back icons are refreshed every frame so they follow whichever device
        // PlayerConfig currently reports.
        image_apply.sprite = PlayerConfig.m_instance.getIconUISubmit();
        image_back.sprite = PlayerConfig.m_instance.getIconUICancel();
        image_back_credits.sprite = PlayerConfig.m_instance.getIconUICancel();

        // The binding panels raise back when they finish. Clearing the flags after ClickedCancel
        // lets ClickedCancel still see them and step the page back to Main.
        if (keybindings.back || controllerScript.back)
        {
            ClickedCancel();
            keybindings.back = false;
            controllerScript.back = false;
        }

        // Any save clears all three flags and starts a three-second floppy display.
        if (settings.saved || keybindings.saved || controllerScript.saved)
        {
            controllerScript.saved = false;
            keybindings.saved = false;
            settings.saved = false;
            floppy_timer = Time.unscaledTime + 3.0f;
        }

        if (floppy_timer > Time.unscaledTime)
        {
            image_floppy_top.enabled = true;
            image_floppy_bot.enabled = true;

            PulseFloppy();
        }
        else
        {
            image_floppy_top.enabled = false;
            image_floppy_bot.enabled = false;
        }

        // A cancel press is handled before the World check, so cancel works even while the menu is
        // hidden in World.
        if (stage != (int)pages.Start && PlayerConfig.m_instance.PressedUICancel())
        {
            ClickedCancel();
            return;
        }

        // World means play is running. The canvas stays off and the player stays unlocked every
        // frame until cancel changes stage.
        if (stage == (int)pages.World)
        {
            MainScript.m_instance.SetBlur(false);
            canvas.enabled = false;
            MainScript.m_instance.player.UnlockPlayer();
            return;
        }

        canvas.enabled = true;

        if (stage != (int)pages.Start)
        {
            HidePushAnyKey();
        }

        // Each page that is not current is hidden here. The Settings and Controls blocks also
        // bring the logo back in the hub, because those pages hide it while open.
        if (stage != (int)pages.Main)
        {
            stage1_menu.gameObject.SetActive(false);
        }

        if (stage != (int)pages.Profiles)
        {
            stage2_profiles.gameObject.SetActive(false);
        }

        if (stage != (int)pages.Settings)
        {
            stage3_settings.gameObject.SetActive(false);

            var scene = SceneManager.GetActiveScene();

            if (scene.name.Equals("World_hub"))
            {
                image_dye_full.gameObject.SetActive(true);
                image_dye_broken.gameObject.SetActive(true);
            }

            settings.enabled = false;
        }

        if (stage != (int)pages.Controls)
        {
            stage4_controls.gameObject.SetActive(false);

            var scene = SceneManager.GetActiveScene();

            if (scene.name.Equals("World_hub"))
            {
                image_dye_full.gameObject.SetActive(true);
                image_dye_broken.gameObject.SetActive(true);
            }

            keybindings.gameObject.SetActive(false);
            controllerScript.gameObject.SetActive(false);
        }

        if (stage != (int)pages.Credits)
        {
            stage5_credits.gameObject.SetActive(false);
        }

        if (stage > (int)pages.Start)
        {
            MainScript.m_instance.SetBlur(true);
        }

        // Snaps the highlight bar to the selected item's height every frame, so it follows the
        // item even if the layout moves.
        if (stage1_selection != null)
        {
            image_select1.rectTransform.localPosition = new Vector3(0, stage1_selection.rectTransform.localPosition.y, 0);
        }

        if (stage2_selection != null)
        {
            image_select2.rectTransform.localPosition = new Vector3(0, stage2_selection.rectTransform.localPosition.y, 0);
        }

        if (stage == (int)pages.Start) //start
        {
            MainScript.m_instance.SetBlur(false);
            ShowPushAnyKey();
            PulsePushAnyKey();

            // Stage is set to Main before ChangeSelection because ChangeSelection picks which
            // selection field to write from the current stage. The false argument skips the tick
            // sound, since UI_05 already plays.
            if (Input.anyKeyDown)
            {
                stage = (int)pages.Main;
                ChangeSelection(text_start, false);
                MainScript.PlaySound("UI_05");
            }

            MainScript.m_instance.player.LockPlayer();
        }

        else if (stage == (int)pages.Main) //main menu stage 1
        {
            ShowStage1();
            ProcessStage1Keys();

            // The selected item takes the logo's colour, which PulseLogo keeps cycling. Every
            // other item is reset to white.
            stage1_selection.color = image_dye_full.color;

            if (stage1_selection != text_start)
                text_start.color = Color.white;

            if (stage1_selection != text_settings)
                text_settings.color = Color.white;

            if (stage1_selection != text_controls)
                text_controls.color = Color.white;

            if (stage1_selection != text_feats)
                text_feats.color = Color.white;

            if (stage1_selection != text_credits)
                text_credits.color = Color.white;

            if (stage1_selection != text_exit)
                text_exit.color = Color.white;

            MainScript.m_instance.player.LockPlayer();
        }

        else if (stage == (int)pages.Profiles) //profiles stage 2
        {
            // Each slot's two labels are tinted together: the selected slot takes the logo colour
            // and the other four turn white.
            if (stage2_selection == text_slot1)
            {
                text_slot1_static.color = text_slot1.color = image_dye_full.color;
            }
            if (stage2_selection == text_slot2)
            {
                text_slot2_static.color = text_slot2.color = image_dye_full.color;
            }
            if (stage2_selection == text_slot3)
            {
                text_slot3_static.color = text_slot3.color = image_dye_full.color;
            }
            if (stage2_selection == text_slot4)
            {
                text_slot4_static.color = text_slot4.color = image_dye_full.color;
            }
            if (stage2_selection == text_slot5)
            {
                text_slot5_static.color = text_slot5.color = image_dye_full.color;
            }

            if (stage2_selection != text_slot1)
                text_slot1_static.color = text_slot1.color = Color.white;

            if (stage2_selection != text_slot2)
                text_slot2_static.color = text_slot2.color = Color.white;

            if (stage2_selection != text_slot3)
                text_slot3_static.color = text_slot3.color = Color.white;

            if (stage2_selection != text_slot4)
                text_slot4_static.color = text_slot4.color = Color.white;

            if (stage2_selection != text_slot5)
                text_slot5_static.color = text_slot5.color = Color.white;

            ShowStage2();
            ProcessProfilesKeys();
            MainScript.m_instance.SetBlur(true);
        }

        else if (stage == (int)pages.Settings) //settings on main
        {
            image_dye_full.gameObject.SetActive(false);
            image_dye_broken.gameObject.SetActive(false);
            stage3_settings.gameObject.SetActive(true);
            settings.enabled = true;
            settings.blue = image_dye_full.color;

            MainScript.m_instance.player.LockPlayer();
        }
        else if (stage == (int)pages.Controls) //controls on main
        {
            image_dye_full.gameObject.SetActive(false);
            image_dye_broken.gameObject.SetActive(false);
            stage4_controls.gameObject.SetActive(true);

            // The keyboard panel is used when a keyboard is the detected device or when the panel
            // asks for keyboard as a backup. Otherwise the controller panel is shown.
            if (PlayerConfig.m_instance.getPluggedInController() == CONTROL_TYPE.KEYBOARD || keybindings.keyboard_as_backup) 
            {
                keybindings.gameObject.SetActive(true);
                keybindings.color = image_dye_full.color;
            }
            else
            {
                controllerScript.gameObject.SetActive(true);
                controllerScript.color = image_dye_full.color;
            }

            MainScript.m_instance.player.LockPlayer();
        }
        else if (stage == (int)pages.Credits) //credits on main
        {
            image_dye_full.gameObject.SetActive(false);
            image_dye_broken.gameObject.SetActive(false);
            stage5_credits.gameObject.SetActive(true);

            MainScript.m_instance.player.LockPlayer();
        }
    }

    /// <summary>
    /// Handles the pause page. Pause or cancel resumes play: it re-enables whichever HUD handler
    /// exists, clears blur, unlocks the player, sets timeScale back to 1 and turns this menu off.
    /// Up and down move through a four-item ring, and submit runs the selected item's Click method.
    /// </summary>
    void ProcessPauseMenu()
    {
        PulseLogo();

        if (stage0_pause_selection != null)
        {
            image_select_pause.rectTransform.localPosition = new Vector3(0, stage0_pause_selection.rectTransform.localPosition.y, 0);
        }

        if (PlayerConfig.m_instance.PressedUIPause() || PlayerConfig.m_instance.PressedUICancel())
        {
            if(GUIHandler.m_instance)
            {
                GUIHandler.m_instance.paused = false;
                GUIHandler.m_instance.enabled = true;
                GUIHandler.m_instance.gameObject.SetActive(true);
            }
            else if(HubGUIHandlerScript.m_instance)
            {
                HubGUIHandlerScript.m_instance.paused = false;
                HubGUIHandlerScript.m_instance.enabled = true;
                HubGUIHandlerScript.m_instance.gameObject.SetActive(true);
            }

            MainScript.m_instance.SetBlur(false);
            MainScript.m_instance.player.UnlockPlayer();
            Time.timeScale = 1f;
            stage0_pause.gameObject.SetActive(false);
            enabled = false;
            gameObject.SetActive(false);
        }

        text_pause_settings.color = Color.white;
        text_pause_controls.color = Color.white;
        text_pause_feats.color = Color.white;
        text_pause_exit.color = Color.white;

        if (stage0_pause_selection == text_pause_settings)
        {
            text_pause_settings.color = image_dye_full.color;

            if (PressedDown())
            {
                ChangeSelection(text_pause_controls);
            }
            // The ring wraps: up from the first item goes to exit, and down from exit goes back to
            // settings.
            if (PressedUp())
            {
                ChangeSelection(text_pause_exit);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickPauseSettings();
            }
        }

        else if (stage0_pause_selection == text_pause_controls)
        {
            text_pause_controls.color = image_dye_full.color;

            if (PressedDown())
            {
                ChangeSelection(text_pause_feats);
            }
            if (PressedUp())
            {
                ChangeSelection(text_pause_settings);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickPauseControls();
            }
        }

        else if (stage0_pause_selection == text_pause_feats)
        {
            text_pause_feats.color = image_dye_full.color;

            if (PressedDown())
            {
                ChangeSelection(text_pause_exit);
            }
            if (PressedUp())
            {
                ChangeSelection(text_pause_controls);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickPauseFeats();
            }
        }

        else if (stage0_pause_selection == text_pause_exit)
        {
            text_pause_exit.color = image_dye_full.color;

            if (PressedUp())
            {
                ChangeSelection(text_pause_feats);
            }
            if (PressedDown())
            {
                ChangeSelection(text_pause_settings);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickPauseExit();
            }
        }
    }

    void LoadWorldHub()
    {
        SceneManager.LoadScene("World_hub");
    }

    /// <summary>
    /// Loads the hub for the current world, which is the part of the scene name before the first
    /// underscore; for example "Forest_2" loads "Forest_hub". The name must contain an underscore,
    /// because IndexOf returns -1 otherwise and Substring(0, -1) throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    void LoadHub()
    {
        var scene = SceneManager.GetActiveScene();

        int n = scene.name.IndexOf("_");
        string world = scene.name.Substring(0, n);

        // In demo builds the colour words are matched without regard to case, and these scenes
        // send the player to a fixed demo scene instead of a world hub.
        if (MainScript.is_Demo && scene.name.ToLower().Contains("purple"))
            SceneManager.LoadScene("Demo_purple");
        else if (MainScript.is_Demo && scene.name.ToLower().Contains("blue"))
            SceneManager.LoadScene("Demo_blue");
        else
            SceneManager.LoadScene(world + "_hub");
    }

    /// <summary>
    /// Forwards apply to whichever binding panel is visible and has not already raised back. On any
    /// other page it does nothing.
    /// </summary>
    public void ClickedApply()
    {
        if (stage == (int)pages.Controls)
        {
            if (keybindings.back == false && keybindings.gameObject.activeSelf)
            {
                keybindings.KeyboardApply();
            }
            else if (controllerScript.back == false && controllerScript.gameObject.activeSelf)
            {
                controllerScript.ControllerApply();
            }
        }
    }

    /// <summary>
    /// Cancel first goes to an active binding panel, so the page stays until that panel raises its
    /// back flag; on Settings it is the panel's Back. Outside the hub, cancel reopens the pause page
    /// unless a binding is being captured. In the hub it steps one page back toward Start.
    /// </summary>
    public void ClickedCancel()
    {
        if (stage == (int)pages.Controls)
        {
            if (keybindings.back == false && keybindings.gameObject.activeSelf)
            {
                keybindings.KeyboardCancel();
                return;
            }
            else if (controllerScript.back == false && controllerScript.gameObject.activeSelf)
            {
                controllerScript.ControllerCancel();
                return;
            }
        }
        else if (stage == (int)pages.Settings)
        {
            // Settings does not return here. After the panel's Back runs, control falls through to
            // the page-stepping below.
            settings.ClickedBack();
        }

        var scene = SceneManager.GetActiveScene();

        if (scene.name.Contains("World_hub") == false)
        {
            // Outside the hub, cancel from any page goes back to the pause page. A binding panel
            // with a non-null text_setting keeps the menu where it is.
            if (keybindings.text_setting == null && controllerScript.text_setting == null)
                SetPaused();

            return;
        }
        else if (stage == (int)pages.Start) return;

        // These checks run in sequence, and their order keeps a page from stepping twice. Main
        // maps to Start before Profiles maps to Main, so cancelling on Profiles lands on Main and
        // stops there.
        if (stage == (int)pages.Main)
            stage = (int)pages.Start;

        if (stage == (int)pages.Profiles)
            stage = (int)pages.Main;

        if (stage == (int)pages.Settings)
            stage = (int)pages.Main;

        // Controls only leaves when a panel has raised back. Otherwise the panel has just been
        // sent its own cancel above.
        if (stage == (int)pages.Controls)//keybindings
        {
            if (keybindings.back || controllerScript.back)
                stage = (int)pages.Main;
        }

        if (stage == (int)pages.Feats)
            stage = (int)pages.Main;

        if (stage == (int)pages.Credits)
            stage = (int)pages.Main;

        if (stage == (int)pages.World)
            stage = (int)pages.Main;

        // Stepping back plays a sound, except when the result is Start, so leaving the main list
        // is silent.
        if (stage != (int)pages.Start)
            MainScript.PlaySound("UI_04");
    }

    /// <summary>
    /// The five slots form a ring: up from slot 1 goes to slot 5 and down from slot 5 goes to slot
    /// 1. Submit passes the zero-based slot index to ClickProfile.
    /// </summary>
    void ProcessProfilesKeys()
    {
        if (stage2_selection == text_slot1)
        {
            if (PressedDown())
            {
                ChangeSelection(text_slot2);
            }
            if (PressedUp())
            {
                ChangeSelection(text_slot5);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickProfile(0);
            }
        }

        else if (stage2_selection == text_slot2)
        {
            if (PressedUp())
            {
                ChangeSelection(text_slot1);
            }
            if (PressedDown())
            {
                ChangeSelection(text_slot3);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickProfile(1);
            }
        }

        else if (stage2_selection == text_slot3)
        {
            if (PressedUp())
            {
                ChangeSelection(text_slot2);
            }
            if (PressedDown())
            {
                ChangeSelection(text_slot4);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickProfile(2);
            }
        }

        else if (stage2_selection == text_slot4)
        {
            if (PressedUp())
            {
                ChangeSelection(text_slot3);
            }
            if (PressedDown())
            {
                ChangeSelection(text_slot5);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickProfile(3);
            }
        }

        else if (stage2_selection == text_slot5)
        {
            if (PressedUp())
            {
                ChangeSelection(text_slot4);
            }
            if (PressedDown())
            {
                ChangeSelection(text_slot1);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickProfile(4);
            }
        }
    }

    /// <summary>
    /// Takes a zero-based slot, or -1 to use the slot that is currently selected. If the slot is
    /// not selected yet, this call only selects it; a second call on the selected slot loads it.
    /// </summary>
    public void ClickProfile(int slot)
    {
        if (slot == -1)
        {
            if (stage2_selection == text_slot1)
            {
                slot = 0;
            }
            else if (stage2_selection == text_slot2)
            {
                slot = 1;
            }
            else if (stage2_selection == text_slot3)
            {
                slot = 2;
            }
            else if (stage2_selection == text_slot4)
            {
                slot = 3;
            }
            else if (stage2_selection == text_slot5)
            {
                slot = 4;
            }
        }

        if (slot == 0)
        {
            if (stage2_selection != text_slot1)
            {
                ChangeSelection(text_slot1);
                return;
            }
        }
        else if (slot == 1)
        {
            if (stage2_selection != text_slot2)
            {
                ChangeSelection(text_slot2);
                return;
            }
        }
        else if (slot == 2)
        {
            if (stage2_selection != text_slot3)
            {
                ChangeSelection(text_slot3);
                return;
            }
        }
        else if (slot == 3)
        {
            if (stage2_selection != text_slot4)
            {
                ChangeSelection(text_slot4);
                return;
            }
        }
        else if (slot == 4)
        {
            if (stage2_selection != text_slot5)
            {
                ChangeSelection(text_slot5);
                return;
            }
        }

        // After the save handler gets the slot, stage World makes the next Update hide the canvas
        // and unlock the player.
        MainScript.m_instance.setSaveHandler(slot);
        stage = (int)pages.World;
    }

    /// <summary>
    /// Moves through the six main items as a ring and runs the selected item's Click method on
    /// submit.
    /// </summary>
    void ProcessStage1Keys()
    {
        if (stage1_selection == text_start)// stage 1
        {
            if (PressedDown())
            {
                ChangeSelection(text_settings);
            }
            if (PressedUp())
            {
                ChangeSelection(text_exit);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickStart();
            }
        }

        else if (stage1_selection == text_settings)// stage 1
        {
            if (PressedDown())
            {
                ChangeSelection(text_controls);
            }
            if (PressedUp())
            {
                ChangeSelection(text_start);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickSettings();
            }
        }

        else if (stage1_selection == text_controls)// stage 1
        {
            if (PressedDown())
            {
                ChangeSelection(text_feats);
            }
            if (PressedUp())
            {
                ChangeSelection(text_settings);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickControls();
            }
        }

        else if (stage1_selection == text_feats)// stage 1
        {
            if (PressedDown())
            {
                ChangeSelection(text_credits);
            }
            if (PressedUp())
            {
                ChangeSelection(text_controls);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickFeats();
            }
        }

        else if (stage1_selection == text_credits)// stage 1
        {
            if (PressedDown())
            {
                ChangeSelection(text_exit);
            }
            if (PressedUp())
            {
                ChangeSelection(text_feats);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickCredits();
            }
        }

        else if (stage1_selection == text_exit)// stage 1
        {
            if (PressedDown())
            {
                ChangeSelection(text_start);
            }
            if (PressedUp())
            {
                ChangeSelection(text_credits);
            }

            if (PlayerConfig.m_instance.PressedUISubmit())
            {
                ClickExit();
            }
        }
    }

    /// <summary>
    /// Like the other Click methods, the first call on an unselected item only selects it, and a
    /// call on the selected item acts. Stage moves to Profiles before slot 1 is selected, so
    /// ChangeSelection writes the profile selection and not the main one.
    /// </summary>
    public void ClickStart()
    {
        if (stage1_selection != text_start)
        {
            ChangeSelection(text_start);
            return;
        }
        else
        {
            MainScript.PlaySound("UI_05");
            stage = (int)pages.Profiles;
            ChangeSelection(text_slot1, false);
        }
    }

    public void ClickSettings()
    {
        if (stage1_selection != text_settings)
        {
            ChangeSelection(text_settings);
            return;
        }
        else
        {
            stage = (int)pages.Settings;
            MainScript.PlaySound("UI_05");
        }
    }

    public void ClickControls()
    {
        if (stage1_selection != text_controls)
        {
            ChangeSelection(text_controls);
            return;
        }
        else
        {
            stage = (int)pages.Controls;
            MainScript.PlaySound("UI_05");
        }
    }

    public void ClickCredits()
    {
        if (stage1_selection != text_credits)
        {
            ChangeSelection(text_credits);
            return;
        }
        else
        {
            stage = (int)pages.Credits;
            MainScript.PlaySound("UI_05");
        }
    }

    /// <summary>
    /// In demo builds this opens an external page and leaves stage unchanged. Otherwise it switches
    /// to the Feats page.
    /// </summary>
    public void ClickFeats()
    {
        if (stage1_selection != text_feats)
        {
            ChangeSelection(text_feats);
            return;
        }
        else
        {
            MainScript.PlaySound("UI_05");
            if (MainScript.is_Demo)
            {
                Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=655096412");
            }
            else
            {
                stage = (int)pages.Feats;
            }
        }
    }

    public void ClickExit()
    {
        if (stage1_selection != text_exit)
        {
            ChangeSelection(text_exit);
            return;
        }
        else
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// The pause Click methods switch stage to a menu page and hide the pause panel. Cancel on that
    /// page outside the hub then calls SetPaused to bring the pause panel back.
    /// </summary>
    public void ClickPauseSettings()
    {
        if (stage0_pause_selection != text_pause_settings)
        {
            ChangeSelection(text_pause_settings);
            return;
        }
        else
        {
            MainScript.PlaySound("UI_05");
            stage = (int)pages.Settings;

            stage0_pause.gameObject.SetActive(false);
        }
    }

    public void ClickPauseControls()
    {
        if (stage0_pause_selection != text_pause_controls)
        {
            ChangeSelection(text_pause_controls);
            return;
        }
        else
        {
            MainScript.PlaySound("UI_05");
            stage = (int)pages.Controls;

            stage0_pause.gameObject.SetActive(false);
        }
    }

    public void ClickPauseFeats()
    {
        if (stage0_pause_selection != text_pause_feats)
        {
            ChangeSelection(text_pause_feats);
            return;
        }
        else
        {
            MainScript.PlaySound("UI_05");
            if(MainScript.is_Demo)
            {
                Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=655096412");
            }
            else
            {
                stage = (int)pages.Feats;

                stage0_pause.gameObject.SetActive(false);
            }
        }
    }

    public void ClickPauseExit()
    {
        if (stage0_pause_selection != text_pause_exit)
        {
            ChangeSelection(text_pause_exit);
            return;
        }
        else
        {
            MainScript.PlaySound("UI_05");
            // timeScale goes back to 1 first, because Invoke's delay runs on scaled time and would
            // never fire while the game is paused. The one-second delay gives the swipe time to
            // cover the screen before the scene changes.
            Time.timeScale = 1f;
            swipe_black = true;
            MainScript.m_instance.player.LockPlayer();
            PlayerConfig.m_instance.LockInput();

            var scene = SceneManager.GetActiveScene();

            if (scene.name.Contains("World_hub"))
            {

            }
            else if(scene.name.Contains("Demo_purple") || scene.name.Contains("Demo_blue"))
            {
                Invoke("LoadWorldHub", 1f);
            }
            else
            {
                Invoke("LoadHub", 1f);
            }
        }
    }

    /// <summary>
    /// Acts only when the new item differs from the current one, so repeated calls make no sound.
    /// The page is chosen from stage, which means callers must set stage before selecting on a new
    /// page. The highlight is placed 4 units below the item; on the main and pause pages Update
    /// then re-snaps it to the item's own height each frame.
    /// </summary>
    void ChangeSelection(Text text, bool sound = true)
    {
        if(stage == (int)pages.Paused)
        {
            if (stage0_pause_selection != text)
            {
                if (sound)
                    MainScript.PlaySound("UI_tick");
                stage0_pause_selection = text;
                image_select_pause.rectTransform.localPosition = new Vector3(0, text.rectTransform.localPosition.y - 4f, 0);
            }
        }

        if (stage == (int)pages.Main)
        {
            if (stage1_selection != text)
            {
                if (sound)
                    MainScript.PlaySound("UI_tick");
                stage1_selection = text;
                image_select1.rectTransform.localPosition = new Vector3(0, text.rectTransform.localPosition.y - 4f, 0);
            }
        }
        else if (stage == (int)pages.Profiles)
        {
            if (stage2_selection != text)
            {
                if(sound)
                    MainScript.PlaySound("UI_tick");
                stage2_selection = text;
            }
        }
    }

    void ShowStage1()
    {
        stage1_menu.gameObject.SetActive(true);
    }

    /// <summary>
    /// Slot text reads "EMPTY" when completion is zero or less, and otherwise shows a rounded
    /// percentage. Mathf.RoundToInt turns 42.6 into "43%", but 42.5 into "42%", because halves
    /// round to the even number.
    /// </summary>
    void ShowStage2()
    {
        stage2_profiles.gameObject.SetActive(true);

        if (slot1_percent == -1f)
            slot1_percent = MainScript.m_instance.GetProfileCompletionPercent(0);
        if (slot2_percent == -1f)
            slot2_percent = MainScript.m_instance.GetProfileCompletionPercent(1);
        if (slot3_percent == -1f)
            slot3_percent = MainScript.m_instance.GetProfileCompletionPercent(2);
        if (slot4_percent == -1f)
            slot4_percent = MainScript.m_instance.GetProfileCompletionPercent(3);
        if (slot5_percent == -1f)
            slot5_percent = MainScript.m_instance.GetProfileCompletionPercent(4);

        if (slot1_percent <= 0f)
            text_slot1.text = "EMPTY";
        else
            text_slot1.text = Mathf.RoundToInt(slot1_percent) + "%";
        if (slot2_percent <= 0f)
            text_slot2.text = "EMPTY";
        else
            text_slot2.text = Mathf.RoundToInt(slot2_percent) + "%";
        if (slot3_percent <= 0f)
            text_slot3.text = "EMPTY";
        else
            text_slot3.text = Mathf.RoundToInt(slot3_percent) + "%";
        if (slot4_percent <= 0f)
            text_slot4.text = "EMPTY";
        else
            text_slot4.text = Mathf.RoundToInt(slot4_percent) + "%";
        if (slot5_percent <= 0f)
            text_slot5.text = "EMPTY";
        else
            text_slot5.text = Mathf.RoundToInt(slot5_percent) + "%";
    }

    void HidePushAnyKey()
    {
        text_push_any_white.gameObject.SetActive(false);
        text_push_any_yellow.gameObject.SetActive(false);
    }

    void ShowPushAnyKey()
    {
        text_push_any_white.gameObject.SetActive(true);
        text_push_any_yellow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Fades only the white label, by one unit of alpha per second, and jumps back to full alpha
    /// after it drops below zero. This gives a one-second sawtooth over the yellow label.
    /// </summary>
    void PulsePushAnyKey()
    {
        Color c = text_push_any_white.color;

        c.a -= Time.unscaledDeltaTime;    

        if(c.a < 0)
        {
            c.a = 1f;
        }

        text_push_any_white.color = c;
    }

    /// <summary>
    /// Advances the logo hue by 0.1 per second in unscaled time, so it keeps moving while paused;
    /// one full cycle takes about ten seconds. All highlight colours copy this image's colour.
    /// </summary>
    void PulseLogo()
    {
        HSBColor a = HSBColor.FromColor(image_dye_full.color);

        a.h += Time.unscaledDeltaTime * 0.1f;

        if (a.h > 1f)
        {
            a.h = 0;
        }

        image_dye_full.color = HSBColor.ToColor(a);
    }

    /// <summary>
    /// Cycles the floppy hue ten times faster than the logo, about once per second, while the save
    /// indicator shows.
    /// </summary>
    void PulseFloppy()
    {
        HSBColor a = HSBColor.FromColor(image_floppy_bot.color);

        a.h += Time.unscaledDeltaTime * 1f;

        if (a.h > 1f)
        {
            a.h = 0;
        }

        image_floppy_bot.color = HSBColor.ToColor(a);
    }
    /// <summary>
    /// Hides every page and the logo, shows the pause panel and turns both the object and this
    /// component back on. This is needed because Start disables the component outside the hub and
    /// resuming turns both off. The selection starts on the first pause item each time.
    /// </summary>
    internal void SetPaused()
    {
        stage = (int)pages.Paused;
        image_dye_full.gameObject.SetActive(false);
        image_dye_broken.gameObject.SetActive(false);
        text_push_any_white.gameObject.SetActive(false);
        text_push_any_yellow.gameObject.SetActive(false);
        stage1_menu.gameObject.SetActive(false);
        stage2_profiles.gameObject.SetActive(false);
        stage3_settings.gameObject.SetActive(false);
        stage4_controls.gameObject.SetActive(false);
        stage5_credits.gameObject.SetActive(false);
        keybindings.gameObject.SetActive(false);
        controllerScript.gameObject.SetActive(false);
        settings.enabled = false;
        image_floppy_top.enabled = false;
        image_floppy_bot.enabled = false;

        stage0_pause.gameObject.SetActive(true);
        gameObject.SetActive(true);
        this.enabled = true;
        stage0_pause_selection = text_pause_settings;
    }
}
