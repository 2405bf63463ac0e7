using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keyboard rebinding screen. It hands off to the controller screen when a pad is plugged in,
/// tracks the bound key icons to detect unsaved changes, and offers reset to defaults.
/// </summary>
public class KeybindingsUIScript : GUIParentScript
{
    public Image image_select;

    //Bindings we can select
    public Text text_selection;
    public Text text_setting;
    public Text text_input;
    public Text text_input_set;
    public Text text_left;
    public Text text_right;
    public Text text_up;
    public Text text_down;
    public Text text_jump;
    public Text text_float;
    public Text text_action;
    public Text text_death;
    public Text text_reset; //Set everything back to its original value

    public Color color;
    public Color blue;
    public Color red;
    public Color green;
    public Color gray;

    public Text text_apply;
    public Text text_back;
    public Text text_setkey;
    public Image image_apply;
    public Image image_back;

    public Image sprite_selection;

    //Images
    public Image image_left;
    public Image image_right;
    public Image image_up;
    public Image image_down;
    public Image image_jump;
    public Image image_float;
    public Image image_action;
    public Image image_death;

    //Remember the original image sprites for quick checking if there was a change
    public Sprite original_image_left;
    public Sprite original_image_right;
    public Sprite original_image_up;
    public Sprite original_image_down;
    public Sprite original_image_jump;
    public Sprite original_image_float;
    public Sprite original_image_action;
    public Sprite original_image_death;

    private Image[] images;


    /// <summary>
    /// While true, leaving the screen does not save the profile or refresh the originals.
    /// </summary>
    public bool missing_set = false;

    /// <summary>
    /// back and saved are only set here; leaving the screen is acted on by code that reads them.
    /// </summary>
    public bool back = false;
    public bool saved = false;

    private CONTROL_TYPE current_controller;
    public KeybindingsControllerScript controllerScript;
    /// <summary>
    /// Once the keyboard screen has been shown, this stays true, so later enables stay on the
    /// keyboard screen even with a controller plugged in.
    /// </summary>
    public bool keyboard_as_backup;
    private CONTROL_TYPE controller;

    void OnEnable()
    {
        //Get the current controller id
        CONTROL_TYPE controller = PlayerConfig.m_instance.getPluggedInController();
        //If the controller isnt keyboard, show that the controller screen can be reached
        if (controller != CONTROL_TYPE.KEYBOARD)
            text_input_set.text = "< KEYBOARD";
        else
            text_input_set.text = "KEYBOARD";

        text_apply.color = gray;
        image_apply.color = gray;

        // With a controller plugged in and the keyboard not yet used as backup, switch to the
        // controller screen and skip the setup below.
        if (controller != CONTROL_TYPE.KEYBOARD && !keyboard_as_backup)
        {
            gameObject.SetActive(false);
            controllerScript.gameObject.SetActive(true);
            return;
        }

        // Set before any return-free path so the next enable does not bounce back to the
        // controller screen.
        keyboard_as_backup = true;

        text_selection = text_input;
        text_setkey.enabled = false;

        // Built once; its order matches the binding images and is what CheckDuplicates walks.
        if (images == null)
        {
            images = new Image[8];
            images[0] = image_left;
            images[1] = image_right;
            images[2] = image_up;
            images[3] = image_down;
            images[4] = image_jump;
            images[5] = image_float;
            images[6] = image_action;
            images[7] = image_death;
        }

        // Icons must be loaded before updateOriginals copies them, or the first CheckChanges would
        // compare against stale sprites.
        updateImagesFromBindings();
        updateOriginals();

        saved = false;
    }

    // While a row is being set, the next valid key pressed becomes its binding.
    void Update()
    {
        text_setkey.enabled = text_setting != null;
        int row = System.Array.IndexOf(new Text[] { text_left, text_right, text_up, text_down, text_jump, text_float, text_action, text_death }, text_setting);
        KeyCode key = row < 0 ? 0 : PressedKey();
        if (row < 0 || key == 0 || PlayerConfig.m_instance.getIcon(CONTROL_TYPE.KEYBOARD, key) == null)
            return;
        SetKey(images[row], key);
        images[row].sprite = PlayerConfig.m_instance.getIcon(CONTROL_TYPE.KEYBOARD, key);
        CheckDuplicates(images[row]);
        missing_set = System.Array.Exists(images, i => i.sprite == null);
        text_setting = null;
    }

    //Keyboard input setting will be different from the controller setting
    //keep track of all currently binded keys
    public void updateOriginals()
    {
        original_image_left = image_left.sprite;
        original_image_right = image_right.sprite;
        original_image_up = image_up.sprite;
        original_image_down = image_down.sprite;
        original_image_jump = image_jump.sprite;
        original_image_float = image_float.sprite;
        original_image_action = image_action.sprite;
        original_image_death = image_death.sprite;
    }
    //compare binded keys to see if there were changes made
    //this is to tell if when the player leaves the keybinding screen if we ask if they want to save the changes
    public bool CheckChanges()
    {
        if (original_image_left != image_left.sprite)
            return true;
        if (original_image_right != image_right.sprite)
            return true;
        if (original_image_up != image_up.sprite)
            return true;
        if (original_image_down != image_down.sprite)
            return true;
        if (original_image_jump != image_jump.sprite)
            return true;
        if (original_image_float != image_float.sprite)
            return true;
        if (original_image_action != image_action.sprite)
            return true;
        if (original_image_death != image_death.sprite)
            return true;

        return false;

    }

    public void KeyboardApply()
    {
        //if the reset button is selected, reset the bindings to their defaults
        if (text_selection == text_reset)
        {
            ClickedResetToDefaults();
        }
        else
        {
            // Only the first apply enters setting mode; a second apply while already setting does
            // nothing.
            if (text_setting == null)
            {
                image_select.color = blue;
                text_setting = text_selection;
            }
        }

    }

    public void KeyboardCancel()
    {
        Debug.Log("KeyboardCancel");
        //Backs out of the menu and offers to save changes
        if (text_setting == null)
        {
            // Unsaved changes set saved, which asks whether to save; otherwise back just leaves.
            if (CheckChanges())
                saved = true;
            else
                back = true;
            //check for missing keypad settings
            if (!missing_set)
            {

                // The keyboard profile is saved, even with a controller plugged in.
                PlayerConfig.m_instance.saveControllerProfile(CONTROL_TYPE.KEYBOARD);

                updateOriginals();
            }


        }
        else
        {
            // Cancel while a key is being set only aborts that key and stays on the screen.
            text_setting = null;
        }
    }

    public void ClickedBinding(Text text)
    {
        // A first click on a different binding only moves the selection; a second click on the
        // same one starts setting it.
        if (text_selection != text && !(text == text_apply && text_selection == text_reset))
        {
            text_selection = text;
            MainScript.PlaySound("UI_tick", false, false);
            return;
        }
        //if the player applies while the reset text is selected, reset to defaults
        if (text == text_apply && text_selection == text_reset)
        {
            ClickedResetToDefaults();
            return;
        }

        if (text_setting == null)
        {
            Debug.Log(text);
            text_setting = text;
        }
    }
    public void ClickedResetToDefaults()
    {
        // Same two-step pattern: the first click selects reset, the second performs it.
        if (text_selection != text_reset)
        {
            text_selection = text_reset;
            MainScript.PlaySound("UI_tick", false, false);
            return;
        }

        // Skipped when bindings already match defaults, so no sound plays and nothing reloads.
        if (!PlayerConfig.m_instance.matchesDefaultsByController(CONTROL_TYPE.KEYBOARD))
        {
            MainScript.PlaySound("UI_01", false, false);
            PlayerConfig.m_instance.resetDefaultsByController(CONTROL_TYPE.KEYBOARD);
            updateImagesFromBindings();
        }
    }

    //Load corresponding bindings from playerconfig
    private void updateImagesFromBindings()
    {
        image_left.sprite = PlayerConfig.m_instance.getIcon(CONTROL_TYPE.KEYBOARD, BUTTON.LEFT);
        image_right.sprite = PlayerConfig.m_instance.getIcon(CONTROL_TYPE.KEYBOARD, BUTTON.RIGHT);
        image_up.sprite = PlayerConfig.m_instance.getIcon(CONTROL_TYPE.KEYBOARD, BUTTON.UP);
        image_down.sprite = PlayerConfig.m_instance.getIcon(CONTROL_TYPE.KEYBOARD, BUTTON.DOWN);
        image_jump.sprite = PlayerConfig.m_instance.getIcon(CONTROL_TYPE.KEYBOARD, BUTTON.JUMP);
        image_float.sprite = PlayerConfig.m_instance.getIcon(CONTROL_TYPE.KEYBOARD, BUTTON.FLOAT);
        image_action.sprite = PlayerConfig.m_instance.getIcon(CONTROL_TYPE.KEYBOARD, BUTTON.ACTION);
        image_death.sprite = PlayerConfig.m_instance.getIcon(CONTROL_TYPE.KEYBOARD, BUTTON.SUICIDE);
    }

    //Update the key bindings in playerconfig
    private void SetKey(Image image, KeyCode kcode)
    {
        // Not else-if chained, but the images are distinct, so at most one branch runs.
        if (image == image_left)
            PlayerConfig.m_instance.setKey(CONTROL_TYPE.KEYBOARD, BUTTON.LEFT, kcode);
        if (image == image_right)
            PlayerConfig.m_instance.setKey(CONTROL_TYPE.KEYBOARD, BUTTON.RIGHT, kcode);
        if (image == image_up)
            PlayerConfig.m_instance.setKey(CONTROL_TYPE.KEYBOARD, BUTTON.UP, kcode);
        if (image == image_down)
            PlayerConfig.m_instance.setKey(CONTROL_TYPE.KEYBOARD, BUTTON.DOWN, kcode);
        if (image == image_jump)
            PlayerConfig.m_instance.setKey(CONTROL_TYPE.KEYBOARD, BUTTON.JUMP, kcode);
        if (image == image_float)
            PlayerConfig.m_instance.setKey(CONTROL_TYPE.KEYBOARD, BUTTON.FLOAT, kcode);
        if (image == image_action)
            PlayerConfig.m_instance.setKey(CONTROL_TYPE.KEYBOARD, BUTTON.ACTION, kcode);
        if (image == image_death)
            PlayerConfig.m_instance.setKey(CONTROL_TYPE.KEYBOARD, BUTTON.SUICIDE, kcode);

    }

    //Check if there is a duplicate key being set, in which case it will set the original binding to no key for that action
    private void CheckDuplicates(Image set)
    {
        // Comparing sprites means a duplicate is any other action showing the same key icon; that
        // action is cleared to no sprite.
        foreach (Image image in images)
        {
            if (image == set)
                continue;
            if (image.sprite == set.sprite)
                image.sprite = null;
        }
    }
}
