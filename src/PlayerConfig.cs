/*
 * Keeps one persistent object that holds per-device input bindings, restores the saved screen
 * resolution and tracks which kind of gamepad is attached. Awake applies the resolution, detects
 * the device, fills validKeys with every allowed device-and-key pair and its icon name, then
 * copies the defaults table into bindings and overlays saved PlayerPrefs values. setKey changes
 * bindings only in memory; the save methods write them to PlayerPrefs under "<device>-<BUTTON>"
 * keys, which the loader reads back. The getIcon methods turn a device and a key or button into a
 * sprite path under GUI/Buttons, and the Pressed methods test fixed UI buttons for the current
 * device, honouring the locked flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The declaration order matters: each value's integer is used as the row index into bindings and
/// defaults, so reordering or inserting a value shifts every stored row.
/// </summary>
public enum CONTROL_TYPE { KEYBOARD, XBOX_360, XBOX_ONE, PS4, PS3 }
/// <summary>
/// Each value's integer is the column index into bindings and defaults. The value's name is part of
/// the PlayerPrefs key built by getSaveValue, so renaming one orphans its saved bindings.
/// </summary>
public enum BUTTON { JUMP, FLOAT, ACTION, SUICIDE, PAUSE, UP, DOWN, LEFT, RIGHT }

/// <summary>
/// Only one instance is kept alive, reachable through m_instance. Other code is expected to use
/// that instance rather than a scene copy.
/// </summary>
public class PlayerConfig : MonoBehaviour {

    /// <summary>
    /// These are the PlayerPrefs keys LoadResolution and GetResolutionIndex read. Writers elsewhere
    /// must use the same names for a saved resolution to take effect.
    /// </summary>
    public const string res_width_prefname = "res_width";
    public const string res_height_prefname = "res_height";
    public const string res_rate_prefname = "res_rate";
    public const string res_fullscreen_prefname = "res_fullscreen_prefname";


    public const string masterVolume_prefname = "masterVolume";
    public const string musicVolume_prefname = "musicVolume";
    public const string soundVolume_prefname = "soundVolume";
    public const string musicFX_prefname = "musicFX";

    /// <summary>
    /// This is refreshed by detectController, from Awake and from the Update timer. The icon,
    /// setKey(BUTTON) and Pressed methods query the joysticks again themselves instead of reading
    /// this field.
    /// </summary>
    public CONTROL_TYPE currentControl;

    /// <summary>
    /// This maps getDictKey strings such as "KEYBOARD|Space" to sprite names. It doubles as the
    /// whitelist setKey checks, so a key missing here cannot be bound.
    /// </summary>
    private Dictionary<string, string> validKeys = new Dictionary<string, string>();

    /// <summary>
    /// Rows are CONTROL_TYPE, columns are BUTTON, and each cell holds a KeyCode as an int, with 0
    /// meaning unbound. The array is null until Awake clones defaults into it.
    /// </summary>
    public int[,]  bindings;

    public bool useWhiteKeyboard;

    public static PlayerConfig m_instance;

    /// <summary>
    /// When true, PressedUISubmit, PressedUISwitch and PressedUICancel return false. PressedUIPause
    /// ignores it.
    /// </summary>
    public bool locked;

    /// <summary>
    /// This starts far in the past so that a check would be due at once; Awake still overwrites it
    /// with Time.time.
    /// </summary>
    public float lastControllerCheckedTime = -100f;
    public float checkControllerTime = 0.5f;

   /// <summary>
   /// The table is 5 rows by 9 columns, in CONTROL_TYPE and BUTTON order. The gamepad rows leave
   /// UP, DOWN, LEFT and RIGHT at 0, so those buttons start unbound on every controller. The copy
   /// in bindings is edited; this table is only read, by reset and compare.
   /// </summary>
   public static int[,] defaults =
                    { { 32, 115, 304, 113, 27, 273, 274, 276, 275 },
                      { (int)KeyCode.Joystick1Button0, (int)KeyCode.Joystick1Button3, (int)KeyCode.Joystick1Button2, (int)KeyCode.Joystick1Button1, (int)KeyCode.Joystick1Button7, 0, 0, 0, 0 },
                      { (int)KeyCode.Joystick1Button1, (int)KeyCode.Joystick1Button3, (int)KeyCode.Joystick1Button0, (int)KeyCode.Joystick1Button2, (int)KeyCode.Joystick1Button4, 0, 0, 0, 0 },
                      { (int)KeyCode.Joystick1Button2, (int)KeyCode.Joystick1Button0, (int)KeyCode.Joystick1Button3, (int)KeyCode.Joystick1Button1, (int)KeyCode.Joystick1Button4, 0, 0, 0, 0 },
                      { (int)KeyCode.Joystick1Button0, (int)KeyCode.Joystick1Button3, (int)KeyCode.Joystick1Button2, (int)KeyCode.Joystick1Button1, (int)KeyCode.Joystick1Button7, 0, 0, 0, 0 },
    };


    void Awake()
    {
        // A second copy of this component, for example when a scene holding it is reloaded,
        // destroys its own GameObject and leaves the first instance in place.
        if (m_instance)
        {
            Destroy(gameObject);
            return;
        }

        m_instance = this;

        // This keeps the bindings and the controller timer alive across scene loads.
        DontDestroyOnLoad(gameObject);

        LoadResolution();

        detectController();

        lastControllerCheckedTime = Time.time;

        // This has to run once only: Dictionary.Add throws on a duplicate key, so a second call
        // would raise an exception.
        populateValidKeys();

        bindings = (int[,])defaults.Clone();
        // This must run after the Clone, because saved values overwrite the defaults cell by cell.
        // Missing prefs are skipped, so unsaved buttons keep their default.
        populateBindingsFromSavedPrefs();
    }

    private void LoadResolution()
    {
        // If nothing is saved, width and height fall back to the current screen resolution, and
        // fullscreen falls back to 1, which means on.
        int w = PlayerPrefs.GetInt(res_width_prefname, Screen.currentResolution.width);
        int h = PlayerPrefs.GetInt(res_height_prefname, Screen.currentResolution.height);
        int r = PlayerPrefs.GetInt(res_rate_prefname, 0);
        int fs = PlayerPrefs.GetInt(res_fullscreen_prefname, 1);

        Screen.SetResolution(w, h, fs == 1);

        Debug.Log("SetRes: " + w + "x" + h + " " + r +" " + fs);
    }
    

    /// <summary>
    /// This scans Screen.resolutions in order and returns the index of the first entry whose width
    /// and height equal the saved ones, or the current resolution if none is saved. It returns -1
    /// when no entry matches.
    /// </summary>
    public int GetResolutionIndex()
    {
        int w = PlayerPrefs.GetInt(res_width_prefname, Screen.currentResolution.width);
        int h = PlayerPrefs.GetInt(res_height_prefname, Screen.currentResolution.height);
        int r = PlayerPrefs.GetInt(res_rate_prefname, 0);

        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            Resolution r2 = Screen.resolutions[i];

            if (r2.width == w && r2.height == h && r2.refreshRate == r)
            {
                return i;
            }
            if (r2.width == w && r2.height == h )
            {
                return i;
            }
        }
        return -1;

    }

    void Update()
    {

        // slow timer to not check this lots
        if (Time.time - lastControllerCheckedTime > checkControllerTime)
        {
            detectController();
            lastControllerCheckedTime = Time.time;
        }

    }

    /// <summary>
    /// This walks every device and every button, so 5 × 9 = 45 keys such as "keyb-JUMP" or
    /// "ps4-ACTION" are looked up.
    /// </summary>
    public void populateBindingsFromSavedPrefs()
    {
        foreach (CONTROL_TYPE control in (CONTROL_TYPE[])Enum.GetValues(typeof(CONTROL_TYPE)))
        {
            foreach (BUTTON butt in (BUTTON[])Enum.GetValues(typeof(BUTTON)))
            {
                // An absent key keeps the default. A binding saved as 0 (cleared by setKey) stays
                // unbound after a restart.
                int key  = PlayerPrefs.GetInt(getSaveValue(control,butt));
                if (PlayerPrefs.HasKey(getSaveValue(control,butt)))
                    bindings[(int)control, (int)butt] = key;
            }

        }
    }


    public void detectController()
    {
        // The previous value is kept only to log a change; nothing else reacts to a switch here.
        CONTROL_TYPE oldController = currentControl;

        currentControl = getPluggedInController();


        if (oldController != currentControl)
            print("New control is " + currentControl);
    }

    // gets if a known controller
    public CONTROL_TYPE getPluggedInController()
    {
        CONTROL_TYPE control = CONTROL_TYPE.KEYBOARD;


        foreach (string name in Input.GetJoystickNames())
        {
            if (name.ToLower().Contains("xbox 360"))
                return CONTROL_TYPE.XBOX_360;
            if (name.ToLower().Contains("station 4"))
                return CONTROL_TYPE.PS4;
            if (name.ToLower().Contains("station 3"))
                return CONTROL_TYPE.PS3;
            if (name.ToLower().Contains("xbox one"))
                return CONTROL_TYPE.XBOX_ONE;

        }

        return control;
    }

    /// <summary>
    /// This writes a single binding straight to PlayerPrefs without touching bindings. The new
    /// value only shows up in memory after populateBindingsFromSavedPrefs runs again or the next
    /// Awake.
    /// </summary>
    public void saveBinding(CONTROL_TYPE controller, BUTTON butt, KeyCode key)
    {

        PlayerPrefs.SetInt(getSaveValue(controller,butt), (int)key);

    }

    /// <summary>
    /// The result is, for example, "xbox360-JUMP" or "keyb-PAUSE". The button part is the enum
    /// name, as produced by string concatenation.
    /// </summary>
    public string getSaveValue ( CONTROL_TYPE controller, BUTTON butt)
    {
        return getSaveValueCont(controller) + "-" + butt;
    }

    /// <summary>
    /// Any value not listed, which is KEYBOARD, falls through to "keyb".
    /// </summary>
    public string getSaveValueCont ( CONTROL_TYPE controller)
    {
        if (controller == CONTROL_TYPE.PS4)
            return "ps4";
        else if (controller == CONTROL_TYPE.XBOX_360)
            return "xbox360";
        else if (controller == CONTROL_TYPE.PS3)
            return "ps3";
        else if (controller == CONTROL_TYPE.XBOX_ONE)
            return "xboxone";

        return "keyb";
    }

    /// <summary>
    /// A key is accepted only if validKeys has an entry for this device. For example, Space is
    /// valid for KEYBOARD, but Joystick1Button8 is not valid for any device. On success, any other
    /// button on the same device holding that key is cleared to 0, so one key drives at most one
    /// button. If JUMP has Space and ACTION is then set to Space, JUMP becomes unbound. Nothing is
    /// saved; call saveControllerProfile to persist.
    /// </summary>
    public bool setKey(CONTROL_TYPE cont, BUTTON butt, KeyCode key)
    {
        if (validKeys.ContainsKey(getDictKey(cont, key)))
        {

            // remove key if exists elsewhere
            foreach (BUTTON innerButt in (BUTTON[])Enum.GetValues(typeof(BUTTON)))
            {
                if (innerButt != butt && bindings[(int)cont, (int)innerButt] == (int)key)
                {
                    bindings[(int)cont, (int)innerButt] = 0;
                }
            }
            
            bindings[(int)cont, (int)butt] = (int)key;
            return true;
        }
        else
        {
            print("invalid key on set");
            return false;
        }
    }

    /// <summary>
    /// This follows the same rules as the overload above, but targets whichever device
    /// getPluggedInController reports right now. A binding made with a pad attached therefore lands
    /// in that pad's row, not the keyboard's.
    /// </summary>
    public bool setKey(BUTTON butt, KeyCode key)
    {

        CONTROL_TYPE cont = getPluggedInController();

        
        if (validKeys.ContainsKey(getDictKey(cont, key)))
        {
            // remove key if exists elsewhere
            foreach (BUTTON innerButt in (BUTTON[])Enum.GetValues(typeof(BUTTON)))
            {
                if (innerButt != butt && bindings[(int)cont, (int)innerButt] == (int)key)
                {
                   bindings[(int)cont, (int)innerButt] = 0;
                }
            }

            bindings[(int)cont, (int)butt] = (int)key;
            return true;
        }
        else
        {

            print("invalid key on set");

            return false;
        }


    }


    /// <summary>
    /// The sprite path is "GUI/Buttons/&lt;folder&gt;/&lt;icon name&gt;". Resources.Load returns
    /// null when no sprite sits there, and that null is returned after logging.
    /// </summary>
    public Sprite getIcon(CONTROL_TYPE cont, KeyCode key)
    {
        string folder = getFolder(cont);

        if (folder == null)
            Debug.Log("unable to locate folder");

        // getIconByControllerKey returns an empty string, not null, for key 0 or an unknown key.
        // An empty name therefore passes this check and goes on to the load.
        string name = getIconByControllerKey(cont,key);

        if (name == null)
        {
            Debug.Log("unable to locate name");
            return null;
        }

        string fileName = "GUI/Buttons/" + folder + "/" + name;

        Sprite icon;

        icon = (Sprite)Resources.Load(fileName, typeof(Sprite));

        if (icon == null)
        {
            Debug.Log("unable to locate icon at " + fileName);
        }


        return icon;
    }

    /// <summary>
    /// This looks up the icon for whatever key the button is bound to on the currently detected
    /// device. An unbound button gives an empty name, which returns null here.
    /// </summary>
    public Sprite getIcon(BUTTON butt)
    {
        CONTROL_TYPE cont = getPluggedInController();

        string folder = getFolder(cont);

        if (folder == null)
            Debug.Log("unable to locate folder");

        // For a bound key with no validKeys entry, this call also resets the device's bindings to
        // defaults before returning null.
        string name = getIconByControllerButton(cont, butt);

        if (name == null || name.Length == 0)
        {
            Debug.Log("unable to locate name");
            return null;
        }

        string fileName = "GUI/Buttons/" + folder + "/" + name;

        Sprite icon;

        icon = (Sprite)Resources.Load(fileName, typeof(Sprite));

        if (icon == null)
        {
            Debug.Log("unable to locate icon at " + fileName);
        }


        return icon;
    }

    /// <summary>
    /// On a gamepad, the icon name is fixed to the face button that PressedUISubmit tests. For
    /// example, PS3 Joystick1Button3 maps to "PS3_Square" in validKeys, matching the name chosen
    /// here. On keyboard, the Return entry from validKeys is used.
    /// </summary>
    public Sprite getIconUISubmit()
    {
        CONTROL_TYPE cont = getPluggedInController();

        string folder = getFolder(cont);

        if (folder == null)
        {
            Debug.Log("unable to locate folder");
            return null;
        }

        string name = null;

        if (cont == CONTROL_TYPE.KEYBOARD)
            name = getIconByControllerKey(cont, KeyCode.Return);
        else if (cont == CONTROL_TYPE.XBOX_360)
            name = "360_X";
        else if (cont == CONTROL_TYPE.XBOX_ONE)
            name = "XboxOne_X";
        else if (cont == CONTROL_TYPE.PS3)
            name = "PS3_Square";
        else if (cont == CONTROL_TYPE.PS4)
            name = "PS4_Square";


        if (name == null)
        {
            return null;
        }

        string fileName = "GUI/Buttons/" + folder + "/" + name;

        Sprite icon;

        icon = (Sprite)Resources.Load(fileName, typeof(Sprite));

        if (icon == null)
        {
            Debug.Log("unable to locate icon at " + fileName);
        }


        return icon;
    }

    /// <summary>
    /// These icons pair with PressedUISwitch. Tab on keyboard, and the Y or Triangle button on
    /// pads, match the buttons that method checks.
    /// </summary>
    public Sprite getIconUISwitch()
    {
        CONTROL_TYPE cont = getPluggedInController();

        string folder = getFolder(cont);

        if (folder == null)
        {
            Debug.Log("unable to locate folder");
            return null;
        }

        string name = null;

        if (cont == CONTROL_TYPE.KEYBOARD)
            name = getIconByControllerKey(cont, KeyCode.Tab);
        else if (cont == CONTROL_TYPE.XBOX_360)
            name = "360_Y";
        else if (cont == CONTROL_TYPE.XBOX_ONE)
            name = "XboxOne_Y";
        else if (cont == CONTROL_TYPE.PS3)
            name = "PS3_Triangle";
        else if (cont == CONTROL_TYPE.PS4)
            name = "PS4_Triangle";


        if (name == null)
        {
            return null;
        }

        string fileName = "GUI/Buttons/" + folder + "/" + name;

        Sprite icon;

        icon = (Sprite)Resources.Load(fileName, typeof(Sprite));

        if (icon == null)
        {
            Debug.Log("unable to locate icon at " + fileName);
        }


        return icon;
    }

    /// <summary>
    /// These icons pair with PressedUICancel. Escape on keyboard, and B or Circle on pads, match
    /// the buttons that method checks.
    /// </summary>
    public Sprite getIconUICancel()
    {
        CONTROL_TYPE cont = getPluggedInController();

        string folder = getFolder(cont);

        if (folder == null)
        {
            Debug.Log("unable to locate folder");
            return null;
        }

        string name = null;

        if (cont == CONTROL_TYPE.KEYBOARD)
            name = getIconByControllerKey(cont, KeyCode.Escape);
        else if (cont == CONTROL_TYPE.XBOX_360)
            name = "360_B";
        else if (cont == CONTROL_TYPE.XBOX_ONE)
            name = "XboxOne_B";
        else if (cont == CONTROL_TYPE.PS3)
            name = "PS3_Circle";
        else if (cont == CONTROL_TYPE.PS4)
            name = "PS4_Circle";


        if (name == null)
        {
            return null;
        }

        string fileName = "GUI/Buttons/" + folder + "/" + name;

        Sprite icon;

        icon = (Sprite)Resources.Load(fileName, typeof(Sprite));

        if (icon == null)
        {
            Debug.Log("unable to locate icon at " + fileName);
        }


        return icon;
    }

    /// <summary>
    /// This resolves the device's current binding for the button, not its default.
    /// </summary>
    public Sprite getIcon(CONTROL_TYPE cont, BUTTON butt)
    {
        string folder = getFolder(cont);

        if (folder == null)
        {
            Debug.Log("unable to locate folder");
            return null;
        }

        string name = getIconByControllerButton(cont, butt);

        // Only null stops here. An unbound button yields an empty name and continues to a path
        // that ends in "/".
        if (name == null)
        {
            Debug.Log("unable to locate name");
            return null;
        }

        string fileName = "GUI/Buttons/" + folder + "/" + name;

        Sprite icon;

        icon = (Sprite)Resources.Load(fileName, typeof(Sprite));

        if (icon == null)
        {
            Debug.Log("unable to locate icon at " + fileName);
        }


        return icon;
    }



    /// <summary>
    /// Key 0 is treated as unbound and gives an empty string without a log. Any other key with no
    /// entry for this device is logged and also gives an empty string. Callers cannot tell those
    /// two cases apart from the return value.
    /// </summary>
    public string getIconByControllerKey(CONTROL_TYPE cont, KeyCode key)
    {
        if (key == 0)
            return string.Empty; 

        if ( validKeys.ContainsKey( getDictKey(cont,key)))
        {
            return validKeys[getDictKey(cont,key)];
        }



        print("invalid key on getIcon: " + key);

        return string.Empty;
    }

    /// <summary>
    /// This reads the stored binding, then looks up its icon name.
    /// </summary>
    public string getIconByControllerButton(CONTROL_TYPE cont, BUTTON butt)
    {
        KeyCode key = (KeyCode)bindings[(int)cont, (int)butt];

        if (key == 0)
            return string.Empty;

        if (validKeys.ContainsKey(getDictKey(cont, key)))
        {
            return validKeys[getDictKey(cont, key)];
        }
        else
        {
            // A stored key that this device does not accept, such as a saved value that validKeys
            // does not list, resets all nine bindings of this device to defaults in memory. The
            // saved prefs stay unchanged until a save method runs.
            resetDefaultsByController(cont);
        }
            

        return null;
    }

    /// <summary>
    /// Every button for the device is written, including 0 for unbound ones, so that they load back
    /// unbound.
    /// </summary>
    public void saveControllerProfile(CONTROL_TYPE cont)
    {
        foreach (BUTTON butt in (BUTTON[])Enum.GetValues(typeof(BUTTON)))
        {
            PlayerPrefs.SetInt(getSaveValue(cont, butt), bindings[(int)cont, (int)butt]);
        }

    }

    /// <summary>
    /// This writes 5 × 9 = 45 PlayerPrefs entries, one per device and button.
    /// </summary>
    public void saveAllProfiles()
    {
        foreach (CONTROL_TYPE cont in (CONTROL_TYPE[])Enum.GetValues(typeof(CONTROL_TYPE)))
        {
            saveControllerProfile(cont);
        }

    }

    /// <summary>
    /// The stored int is cast back to KeyCode; an unbound button comes back as 0.
    /// </summary>
    public KeyCode getJoystickKey(CONTROL_TYPE controller, BUTTON button)
    {
        return (KeyCode)bindings[(int)controller, (int)button];
    }

    /// <summary>
    /// The result is the folder segment of the sprite path built by the getIcon methods. Any device
    /// not listed falls through to the keyboard folder.
    /// </summary>
    public string getFolder(CONTROL_TYPE controller)
    {
        if (controller == CONTROL_TYPE.XBOX_360)
            return "Xbox 360";

        if (controller == CONTROL_TYPE.PS4)
            return "PS4";

        if (controller == CONTROL_TYPE.PS3)
            return "PS3";

        if (controller == CONTROL_TYPE.XBOX_ONE)
            return "Xbox One";

        return "Keyboard & Mouse";

    }

    /// <summary>
    /// This mirrors getFolder except for the keyboard label. It is a display string only and is not
    /// used in paths or pref keys.
    /// </summary>
    public string getDisplayName(CONTROL_TYPE controller)
    {
        if (controller == CONTROL_TYPE.XBOX_360)
            return "Xbox 360";

        if (controller == CONTROL_TYPE.PS4)
            return "PS4";

        if (controller == CONTROL_TYPE.PS3)
            return "PS3";

        if (controller == CONTROL_TYPE.XBOX_ONE)
            return "Xbox One";

        return "Keyboard";

    }

    /// <summary>
    /// This changes only the in-memory row. Call saveControllerProfile afterwards if the reset must
    /// survive a restart.
    /// </summary>
    public void resetDefaultsByController(CONTROL_TYPE cont)
    {
        foreach ( BUTTON butt in (BUTTON[])Enum.GetValues(typeof(BUTTON)))
        {
            bindings[(int)cont, (int)butt] = defaults[(int)cont, (int)butt];
        }

    }

    /// <summary>
    /// The check stops at the first differing button and logs the pair as "binding : default".
    /// </summary>
    public bool matchesDefaultsByController(CONTROL_TYPE cont)
    {
        foreach (BUTTON butt in (BUTTON[])Enum.GetValues(typeof(BUTTON)))
        {
            if (bindings[(int)cont, (int)butt] != defaults[(int)cont, (int)butt])
            {
                Debug.Log(bindings[(int)cont, (int)butt] + " : " +  defaults[(int)cont, (int)butt]);
                return false;
            }
        }
        return true;
    }

    public void resetDefaultsAll()
    {
        foreach (CONTROL_TYPE cont in (CONTROL_TYPE[])Enum.GetValues(typeof(CONTROL_TYPE)))
        {
            resetDefaultsByController(cont);
        }


    }

    /// <summary>
    /// Enum names are joined with "|". For example, KEYBOARD and Space give "KEYBOARD|Space", so
    /// the same KeyCode can carry a different icon on each device.
    /// </summary>
    private string getDictKey(CONTROL_TYPE cont, KeyCode key)
    {
        return cont.ToString() + "|" + key.ToString();
    }

    /// <summary>
    /// This returns "White" when exactly one of useWhiteKeyboard and alt is true. With
    /// useWhiteKeyboard false, wb(false) gives "Black" and wb(true) gives "White". Flipping
    /// useWhiteKeyboard swaps both.
    /// </summary>
    public string wb(bool alt)
    {
        if (useWhiteKeyboard ^ alt)
        {
            return "White";
        }
        else
        {
            return "Black";
        }
    }

    /// <summary>
    /// Icon names are built once, so changing useWhiteKeyboard after Awake does not affect them.
    /// The alt=true entries, such as keypad digits and right-hand modifiers, use the opposite
    /// colour to their main-row counterparts.
    /// </summary>
    public void populateValidKeys()
    {
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Alpha0), "Keyboard_" + wb(false) + "_0");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Alpha1), "Keyboard_" + wb(false) + "_1");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Alpha2), "Keyboard_" + wb(false) + "_2");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Alpha3), "Keyboard_" + wb(false) + "_3");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Alpha4), "Keyboard_" + wb(false) + "_4");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Alpha5), "Keyboard_" + wb(false) + "_5");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Alpha6), "Keyboard_" + wb(false) + "_6");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Alpha7), "Keyboard_" + wb(false) + "_7");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Alpha8), "Keyboard_" + wb(false) + "_8");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Alpha9), "Keyboard_" + wb(false) + "_9");

        // Keypad digits reuse the digit sprite names in the other colour, so Alpha1 and Keypad1
        // share the suffix "_1" but differ in colour.
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Keypad0), "Keyboard_" + wb(true) + "_0");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Keypad1), "Keyboard_" + wb(true) + "_1");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Keypad2), "Keyboard_" + wb(true) + "_2");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Keypad3), "Keyboard_" + wb(true) + "_3");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Keypad4), "Keyboard_" + wb(true) + "_4");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Keypad5), "Keyboard_" + wb(true) + "_5");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Keypad6), "Keyboard_" + wb(true) + "_6");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Keypad7), "Keyboard_" + wb(true) + "_7");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Keypad8), "Keyboard_" + wb(true) + "_8");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Keypad9), "Keyboard_" + wb(true) + "_9");

        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.A), "Keyboard_" + wb(false) + "_A");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.B), "Keyboard_" + wb(false) + "_B");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.C), "Keyboard_" + wb(false) + "_C");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.D), "Keyboard_" + wb(false) + "_D");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.E), "Keyboard_" + wb(false) + "_E");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.F), "Keyboard_" + wb(false) + "_F");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.G), "Keyboard_" + wb(false) + "_G");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.H), "Keyboard_" + wb(false) + "_H");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.I), "Keyboard_" + wb(false) + "_I");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.J), "Keyboard_" + wb(false) + "_J");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.K), "Keyboard_" + wb(false) + "_K");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.L), "Keyboard_" + wb(false) + "_L");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.M), "Keyboard_" + wb(false) + "_M");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.N), "Keyboard_" + wb(false) + "_N");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.O), "Keyboard_" + wb(false) + "_O");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.P), "Keyboard_" + wb(false) + "_P");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Q), "Keyboard_" + wb(false) + "_Q");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.R), "Keyboard_" + wb(false) + "_R");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.S), "Keyboard_" + wb(false) + "_S");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.T), "Keyboard_" + wb(false) + "_T");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.U), "Keyboard_" + wb(false) + "_U");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.V), "Keyboard_" + wb(false) + "_V");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.W), "Keyboard_" + wb(false) + "_W");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.X), "Keyboard_" + wb(false) + "_X");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Y), "Keyboard_" + wb(false) + "_Y");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Z), "Keyboard_" + wb(false) + "_Z");

        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.LeftAlt), "Keyboard_" + wb(false) + "_Alt");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.RightAlt), "Keyboard_" + wb(true) + "_Alt");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.AltGr), "Keyboard_" + wb(true) + "_Alt");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.DownArrow), "Keyboard_" + wb(false) + "_Arrow_Down");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.LeftArrow), "Keyboard_" + wb(false) + "_Arrow_Left");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.UpArrow), "Keyboard_" + wb(false) + "_Arrow_Up");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.RightArrow), "Keyboard_" + wb(false) + "_Arrow_Right");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Backspace), "Keyboard_" + wb(false) + "_Backspace");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.LeftBracket), "Keyboard_" + wb(false) + "_Bracket_Left");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.RightBracket), "Keyboard_" + wb(false) + "_Bracket_Right");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.CapsLock), "Keyboard_" + wb(false) + "_Caps_Lock");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.LeftControl), "Keyboard_" + wb(false) + "_Ctrl");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.RightControl), "Keyboard_" + wb(true) + "_Ctrl");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Delete), "Keyboard_" + wb(false) + "_Del");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.End), "Keyboard_" + wb(false) + "_End");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Return), "Keyboard_" + wb(false) + "_Enter");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.KeypadEnter), "Keyboard_" + wb(true) + "_Enter_Tall");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Escape), "Keyboard_" + wb(false) + "_Esc");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.F1), "Keyboard_" + wb(false) + "_F1");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.F2), "Keyboard_" + wb(false) + "_F2");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.F3), "Keyboard_" + wb(false) + "_F3");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.F4), "Keyboard_" + wb(false) + "_F4");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.F5), "Keyboard_" + wb(false) + "_F5");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.F6), "Keyboard_" + wb(false) + "_F6");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.F7), "Keyboard_" + wb(false) + "_F7");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.F8), "Keyboard_" + wb(false) + "_F8");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.F9), "Keyboard_" + wb(false) + "_F9");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.F10), "Keyboard_" + wb(false) + "_F10");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.F11), "Keyboard_" + wb(false) + "_F11");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.F12), "Keyboard_" + wb(false) + "_F12");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Home), "Keyboard_" + wb(false) + "_Home");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Insert), "Keyboard_" + wb(false) + "_Insert");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Comma), "Keyboard_" + wb(false) + "_Mark_Left");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Period), "Keyboard_" + wb(false) + "_Mark_Right");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Minus), "Keyboard_" + wb(false) + "_Minus");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Numlock), "Keyboard_" + wb(false) + "_Num_Lock");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.PageDown), "Keyboard_" + wb(false) + "_Page_Down");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.PageUp), "Keyboard_" + wb(false) + "_Page_Up");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Slash), "Keyboard_" + wb(false) + "_Question");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Quote), "Keyboard_" + wb(false) + "_Quote");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Semicolon), "Keyboard_" + wb(false) + "_Semicolon");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.LeftShift), "Keyboard_" + wb(false) + "_Shift");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.RightShift), "Keyboard_" + wb(true) + "_Shift");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Backslash), "Keyboard_" + wb(false) + "_Slash");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Space), "Keyboard_" + wb(false) + "_Space");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.Tab), "Keyboard_" + wb(false) + "_Tab");
        validKeys.Add(getDictKey(CONTROL_TYPE.KEYBOARD, KeyCode.BackQuote), "Keyboard_" + wb(false) + "_Tilda");

        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_360, KeyCode.Joystick1Button0), "360_A");
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_360, KeyCode.Joystick1Button1), "360_B");
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_360, KeyCode.Joystick1Button2), "360_X");
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_360, KeyCode.Joystick1Button3), "360_Y");
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_360, KeyCode.Joystick1Button4), "360_LB");
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_360, KeyCode.Joystick1Button5), "360_RB");
        // These two entries use the same raw codes that CheckTriggers returns for the trigger
        // axis. That lets a trigger pull be passed to setKey and given an icon on XBOX_360. No
        // other device has them.
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_360, (KeyCode)900), "360_LT");
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_360, (KeyCode)901), "360_RT");
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_360, KeyCode.Joystick1Button6), "360_Back");
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_360, KeyCode.Joystick1Button7), "360_Start");


        // Each gamepad maps Joystick1Button numbers to its own face-button names, so the same
        // KeyCode shows a different icon per device. For example, Button0 is "PS4_Square" on PS4
        // but "PS3_Triangle" on PS3.
        validKeys.Add(getDictKey(CONTROL_TYPE.PS4, KeyCode.Joystick1Button0), "PS4_Square");
        validKeys.Add(getDictKey(CONTROL_TYPE.PS4, KeyCode.Joystick1Button1), "PS4_Cross");
        validKeys.Add(getDictKey(CONTROL_TYPE.PS4, KeyCode.Joystick1Button2), "PS4_Circle");
        validKeys.Add(getDictKey(CONTROL_TYPE.PS4, KeyCode.Joystick1Button3), "PS4_Triangle");
        validKeys.Add(getDictKey(CONTROL_TYPE.PS4, KeyCode.Joystick1Button4), "PS4_L1");
        validKeys.Add(getDictKey(CONTROL_TYPE.PS4, KeyCode.Joystick1Button5), "PS4_R1");


        validKeys.Add(getDictKey(CONTROL_TYPE.PS3, KeyCode.Joystick1Button0), "PS3_Triangle");
        validKeys.Add(getDictKey(CONTROL_TYPE.PS3, KeyCode.Joystick1Button1), "PS3_Circle");
        validKeys.Add(getDictKey(CONTROL_TYPE.PS3, KeyCode.Joystick1Button2), "PS3_Cross");
        validKeys.Add(getDictKey(CONTROL_TYPE.PS3, KeyCode.Joystick1Button3), "PS3_Square");
        validKeys.Add(getDictKey(CONTROL_TYPE.PS3, KeyCode.Joystick1Button6), "PS3_L1");
        validKeys.Add(getDictKey(CONTROL_TYPE.PS3, KeyCode.Joystick1Button7), "PS3_R1");

        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_ONE, KeyCode.Joystick1Button0), "XboxOne_A");
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_ONE, KeyCode.Joystick1Button1), "XboxOne_B");
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_ONE, KeyCode.Joystick1Button2), "XboxOne_X");
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_ONE, KeyCode.Joystick1Button3), "XboxOne_Y");
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_ONE, KeyCode.Joystick1Button4), "XboxOne_LB");
        validKeys.Add(getDictKey(CONTROL_TYPE.XBOX_ONE, KeyCode.Joystick1Button5), "XboxOne_RB");
    }

    /// <summary>
    /// The axis must read exactly 1 or exactly -1, so a partial pull returns 0. A value of 1 gives
    /// 900, -1 gives 901, and anything else gives 0.
    /// </summary>
    internal KeyCode CheckTriggers()
    {
        if (Input.GetAxis("Xbox360Triggers") == 1f)
            return (KeyCode)900;
        if (Input.GetAxis("Xbox360Triggers") == -1f)
            return (KeyCode)901;

        return 0;
    }



    /// <summary>
    /// Enter and keypad Enter count on every device. The pad button is checked only for the device
    /// detected right now, and GetKeyDown makes this true only on the frame the press starts.
    /// </summary>
    internal bool PressedUISubmit()
    {
        if (locked)
            return false;

        CONTROL_TYPE controller = getPluggedInController();


        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            return true;


        if (controller == CONTROL_TYPE.XBOX_360 && Input.GetKeyDown(KeyCode.Joystick1Button2))
            return true;
        if (controller == CONTROL_TYPE.XBOX_ONE && Input.GetKeyDown(KeyCode.Joystick1Button2))
            return true;

        if (controller == CONTROL_TYPE.PS3 && Input.GetKeyDown(KeyCode.Joystick1Button3))
            return true;

        if (controller == CONTROL_TYPE.PS4 && Input.GetKeyDown(KeyCode.Joystick1Button0))
            return true;

        return false;
    }

    /// <summary>
    /// Tab counts on every device. The pad buttons are the ones getIconUISwitch shows.
    /// </summary>
    internal bool PressedUISwitch()
    {
        if (locked)
            return false;

        CONTROL_TYPE controller = getPluggedInController();


        if (Input.GetKeyDown(KeyCode.Tab))
            return true;

        if (controller == CONTROL_TYPE.XBOX_360 && Input.GetKeyDown(KeyCode.Joystick1Button3))
            return true;
        if (controller == CONTROL_TYPE.XBOX_ONE && Input.GetKeyDown(KeyCode.Joystick1Button3))
            return true;

        if (controller == CONTROL_TYPE.PS3 && Input.GetKeyDown(KeyCode.Joystick1Button0))
            return true;

        if (controller == CONTROL_TYPE.PS4 && Input.GetKeyDown(KeyCode.Joystick1Button3))
            return true;

        return false;
    }

    /// <summary>
    /// Escape counts on every device. The pad buttons are the ones getIconUICancel shows.
    /// </summary>
    internal bool PressedUICancel()
    {
        if (locked)
            return false;

        CONTROL_TYPE controller = getPluggedInController();


        if (Input.GetKeyDown(KeyCode.Escape))
            return true;

        if (controller == CONTROL_TYPE.XBOX_360 && Input.GetKeyDown(KeyCode.Joystick1Button1))
            return true;
        if (controller == CONTROL_TYPE.XBOX_ONE && Input.GetKeyDown(KeyCode.Joystick1Button1))
            return true;

        if (controller == CONTROL_TYPE.PS3 && Input.GetKeyDown(KeyCode.Joystick1Button1))
            return true;

        if (controller == CONTROL_TYPE.PS4 && Input.GetKeyDown(KeyCode.Joystick1Button2))
            return true;

        return false;
    }

    /// <summary>
    /// This skips the locked check, so pause still works while input is locked. Escape also
    /// satisfies PressedUICancel, so one press can answer both.
    /// </summary>
    internal bool PressedUIPause()
    {
        CONTROL_TYPE controller = getPluggedInController();


        if (Input.GetKeyDown(KeyCode.Escape))
            return true;

        if (controller == CONTROL_TYPE.XBOX_360 && Input.GetKeyDown(KeyCode.Joystick1Button7))
            return true;
        if (controller == CONTROL_TYPE.XBOX_ONE && Input.GetKeyDown(KeyCode.Joystick1Button7))
            return true;

        if (controller == CONTROL_TYPE.PS3 && Input.GetKeyDown(KeyCode.Joystick1Button6))
            return true;

        if (controller == CONTROL_TYPE.PS4 && Input.GetKeyDown(KeyCode.Joystick1Button4))
            return true;

        return false;
    }



    /// <summary>
    /// This blocks the submit, switch and cancel queries until UnlockInput is called. Bindings and
    /// polling are unaffected.
    /// </summary>
    internal void LockInput()
    {
        locked = true;
    }

    internal void UnlockInput()
    {
        locked = false;
    }
}
