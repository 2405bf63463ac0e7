/*
 * Opens the Controls pages from World_hub's title menu and rebinds buttons through the pages'
 * click handlers and simulated key presses. It checks the bindings in PlayerConfig, the row icons,
 * and the "keyb-<BUTTON>" entries in PlayerPrefs. It covers the keyboard page and, with an "Xbox
 * 360 Controller" pad set, the pad page. The cases are: an invalid then a valid key, a duplicate
 * key emptying another row, reset to defaults, cancel while waiting for a key, and a level reading
 * a saved binding. Open, Set and Bound are shared by the keyboard tests.
 */
using UnityEngine;
using Xunit;

public class KeybindingTests
{
    /// <summary>World_hub's title menu, then Controls: the keyboard page (no pad is plugged in).</summary>
    static KeybindingsUIScript Open()
    {
        MainMenuScript menu = MenuScene.Load("World_hub");
        // A leaves the title prompt, two Downs move to Controls and Return opens it; one more
        // frame lets the page become active before it is returned.
        MenuScene.Press(KeyCode.A, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Play.Frames(1);
        return menu.keybindings;
    }

    /// <summary>A row's button, clicked twice: the first click selects the row, the second starts setting it.</summary>
    static void Set(KeybindingsUIScript page, UnityEngine.UI.Text row, KeyCode key)
    {
        // The first call selects the row and the second starts waiting for a key; only then is the
        // pressed key taken.
        page.ClickedBinding(row);
        page.ClickedBinding(row);
        MenuScene.Press(key);
    }

    /// <summary>
    /// Reads the keyboard binding, so a cleared row reads as (KeyCode)0.
    /// </summary>
    static KeyCode Bound(BUTTON b) => PlayerConfig.m_instance.getJoystickKey(CONTROL_TYPE.KEYBOARD, b);

    [Fact]
    public void RebindKey_TheNextValidKeyBecomesTheBinding()
    {
        KeybindingsUIScript page = Open();
        Assert.True(page.gameObject.activeInHierarchy);
        // A mouse button is not taken: the "set key" prompt stays on and Jump keeps its default
        // Space.
        Set(page, page.text_jump, KeyCode.Mouse0);
        Assert.True(page.text_setkey.enabled);
        Assert.Equal(KeyCode.Space, Bound(BUTTON.JUMP));

        MenuScene.Press(KeyCode.J);
        Assert.False(page.text_setkey.enabled);
        Assert.Equal(KeyCode.J, Bound(BUTTON.JUMP));
        Assert.Equal("GUI/Buttons/Keyboard & Mouse/Keyboard_Black_J", page.image_jump.sprite.name);

        // Leaving the page with Escape writes the binding to PlayerPrefs and shows the save icon.
        MenuScene.Press(KeyCode.Escape);
        Assert.Equal((int)KeyCode.J, PlayerPrefs.GetInt("keyb-JUMP"));
        Assert.True(MainMenuScript.m_instance.image_floppy_top.enabled);
    }

    [Fact]
    public void DuplicateKey_ClearsTheOtherRowAndAnEmptyRowIsNotSaved()
    {
        KeybindingsUIScript page = Open();
        // Giving S to Jump empties the Float row (binding 0, no icon), so S was Float's key. The
        // page then flags a missing binding.
        Set(page, page.text_jump, KeyCode.S);
        Assert.Equal((KeyCode)0, Bound(BUTTON.FLOAT));
        Assert.Null(page.image_float.sprite);
        Assert.True(page.missing_set);

        // With a row empty, two Escapes neither save nor close the page.
        MenuScene.Press(KeyCode.Escape, KeyCode.Escape);
        Assert.False(PlayerPrefs.HasKey("keyb-JUMP"));
        Assert.True(page.gameObject.activeInHierarchy);

        // Filling Float with D clears the flag, so the same two Escapes now save Jump as S and
        // close the page.
        Set(page, page.text_float, KeyCode.D);
        MenuScene.Press(KeyCode.Escape, KeyCode.Escape);
        Assert.Equal((int)KeyCode.S, PlayerPrefs.GetInt("keyb-JUMP"));
        Assert.False(page.gameObject.activeInHierarchy);
    }

    [Fact]
    public void Reset_PutsTheDefaultsBackAndCancelWhileSettingKeepsTheKey()
    {
        KeybindingsUIScript page = Open();
        Set(page, page.text_left, KeyCode.A);
        page.ClickedBinding(page.text_right);
        page.ClickedBinding(page.text_right);
        // Escape cancels the wait, so the D that follows is not bound and Right keeps RightArrow,
        // while Left keeps the A set before.
        MenuScene.Press(KeyCode.Escape, KeyCode.D);
        Assert.Equal(KeyCode.RightArrow, Bound(BUTTON.RIGHT));
        Assert.Equal(KeyCode.A, Bound(BUTTON.LEFT));

        // Called twice, like the row buttons; after the second call Left is back to LeftArrow with
        // its arrow icon.
        page.ClickedResetToDefaults();
        page.ClickedResetToDefaults();
        Assert.Equal(KeyCode.LeftArrow, Bound(BUTTON.LEFT));
        Assert.Equal("GUI/Buttons/Keyboard & Mouse/Keyboard_Black_Arrow_Left", page.image_left.sprite.name);
    }

    [Fact]
    public void PadPage_ARowClickedTwiceTakesThePadsButtonOnly()
    {
        MainMenuScript menu = MenuScene.Load("World_hub");
        // The pad name is set before the menu is opened, so Controls shows the Xbox 360 page.
        Input.pad = "Xbox 360 Controller";
        MenuScene.Press(KeyCode.A, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        KeybindingsControllerScript page = menu.controllerScript;
        Assert.Equal("Xbox 360 >", page.text_input_set.text);
        Assert.Equal("GUI/Buttons/Xbox 360/360_A", page.image_jump.sprite.name);
        page.text_jump.GetComponent<UnityEngine.UI.Button>().Click();
        page.text_jump.GetComponent<UnityEngine.UI.Button>().Click();
        // The keyboard J is ignored on the pad page and Button3 is taken. Float, whose default
        // icon is 360_Y, loses Button3 and is emptied.
        MenuScene.Press(KeyCode.J, KeyCode.Joystick1Button3);
        Assert.Equal(KeyCode.Joystick1Button3, PlayerConfig.m_instance.getJoystickKey(CONTROL_TYPE.XBOX_360, BUTTON.JUMP));
        Assert.Equal((KeyCode)0, PlayerConfig.m_instance.getJoystickKey(CONTROL_TYPE.XBOX_360, BUTTON.FLOAT));
        Assert.Null(page.image_float.sprite);

        page.ClickedResetToDefaults();
        page.ClickedResetToDefaults();
        Assert.Equal("GUI/Buttons/Xbox 360/360_Y", page.image_float.sprite.name);
        Assert.Equal(Color.white, page.image_float.color);
    }

    [Fact]
    public void PadPage_AKeyTakenFromPauseStaysOffItAfterARestart()
    {
        MainMenuScript menu = MenuScene.Load("World_hub");
        Input.pad = "Xbox 360 Controller";
        MenuScene.Press(KeyCode.A, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        menu.controllerScript.text_jump.GetComponent<UnityEngine.UI.Button>().Click();
        menu.controllerScript.text_jump.GetComponent<UnityEngine.UI.Button>().Click();
        // Button7 is taken from Pause and Escape saves. Reloading with the same data folder keeps
        // PlayerPrefs and saves, so after the restart Jump still has Button7 and Pause stays
        // empty.
        MenuScene.Press(KeyCode.Joystick1Button7, KeyCode.Escape);
        MenuScene.Load("World_hub", Application.dataPath);
        Assert.Equal(KeyCode.Joystick1Button7, PlayerConfig.m_instance.getJoystickKey(CONTROL_TYPE.XBOX_360, BUTTON.JUMP));
        Assert.Equal((KeyCode)0, PlayerConfig.m_instance.getJoystickKey(CONTROL_TYPE.XBOX_360, BUTTON.PAUSE));
    }

    [Fact]
    public void KeyboardPage_WithAPadPluggedIn_SavesTheKeyboardKeys()
    {
        KeybindingsUIScript page = Open();
        // Back on the title, a pad is plugged in and Return reopens Controls; the page reached is
        // still the keyboard one, and its key is saved under "keyb-JUMP".
        MenuScene.Press(KeyCode.Escape);
        Input.pad = "Xbox 360 Controller";
        MenuScene.Press(KeyCode.Return);
        Assert.True(page.gameObject.activeInHierarchy);
        Set(page, page.text_jump, KeyCode.J);
        MenuScene.Press(KeyCode.Escape);
        Assert.Equal((int)KeyCode.J, PlayerPrefs.GetInt("keyb-JUMP"));
    }

    [Fact]
    public void TheGameReadsTheBindings()
    {
        string data = Play.NewWorld("Purple_01");
        // The preference is written before the level loads, so the game starts with J as Jump.
        // Space then leaves y unchanged to 3 decimals after 10 frames, while J lifts the player by
        // more than 20.
        PlayerPrefs.SetInt("keyb-JUMP", (int)KeyCode.J);
        MenuScene.Load("Purple_01", data);
        MarioScript hue = MainScript.m_instance.player;
        float y = hue.transform.position.y;
        MenuScene.Press(KeyCode.Space);
        Play.Frames(10);
        Assert.Equal(y, hue.transform.position.y, 3);
        MenuScene.Press(KeyCode.J);
        Play.Frames(10);
        Assert.True(hue.transform.position.y > y + 20);
    }
}
