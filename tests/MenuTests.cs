/*
 * MenuScene writes a small JSON scene into the test world's data folder, loads it and feeds keys
 * one frame apart. MenuTests uses it to drive the title menu, the save slots, the feats entry and
 * the pause menu. The tests check which panel is active, the time scale, the save written, the
 * URLs opened and the scene loaded next.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A scene as it holds the menus' users: "MainScript", ground, the player, and in World_hub the menus and a parallax camera.</summary>
static class MenuScene
{
    /// <summary>Loads the scene from a file in the data folder (a given one keeps an earlier start's PlayerPrefs and saves).</summary>
    public static MainMenuScript Load(string scene, string data = null)
    {
        string dir = Play.NewWorld(scene);
        // A given folder replaces both the data path and the folder the scene file is written to,
        // so that start sees the earlier PlayerPrefs and save files.
        if (data != null) Application.dataPath = dir = data;
        bool hub = scene == "World_hub";
        // The scene holds MainScript, a 1400-wide ground at x 985 (top at y -16) and the player at
        // x 985. Only World_hub adds the menu prefab and a camera tagged ParallaxCamera.
        File.WriteAllText(Path.Combine(dir, scene + ".json"), "{ \"objects\": [ { \"name\": \"MainScript\", \"components\": [ { \"type\": \"MainScript\" } ] },"
            + " { \"name\": \"Ground\", \"layer\": \"Ground\", \"position\": [985, -32, 0], \"components\": [ { \"type\": \"BoxCollider\", \"size\": [1400, 32, 1] } ] },"
            + " { \"prefab\": \"Prefabs/Hue/HuePrefab\", \"position\": [985, 0, 0] }" + (hub ? ", { \"prefab\": \"Prefabs/GUIMenuHandler\" },"
            + " { \"name\": \"Parallax\", \"tag\": \"ParallaxCamera\", \"components\": [ { \"type\": \"Camera\" }, { \"type\": \"Colorful.HueSaturationValue\" } ] }" : "") + " ] }");
        SceneManager.ScenesFolder = dir;
        // The scenes folder must point at the written file before LoadNow. Two frames then let the
        // scene start before MainMenuScript.m_instance is read.
        SceneManager.LoadNow(scene);
        Play.Frames(2);
        return MainMenuScript.m_instance;
    }

    public static void Press(params KeyCode[] keys)
    {
        // Each key gets its own frame, so every press is seen once and in order.
        foreach (KeyCode k in keys) { Play.Press(k); Play.Frames(1); }
    }

    /// <summary>
    /// Finds the sound by its AudioSource name plus "Prefab"; First throws if no such source
    /// exists.
    /// </summary>
    public static int Played(string sound) =>
        SoundHandlerScript.m_instance.GetComponentsInChildren<AudioSource>().First(a => a.name == sound + "Prefab").timesPlayed;
}

public class MenuTests
{
    [Fact]
    public void TitleMenu_AnyKeyThenMovesOpensAndGoesBack()
    {
        MainMenuScript menu = MenuScene.Load("World_hub");
        // Six frames later the prompt's alpha differs, so the "push any key" text pulses.
        float alpha = menu.text_push_any_white.color.a;
        Play.Frames(6);
        Assert.True(menu.text_push_any_white.gameObject.activeSelf);
        Assert.NotEqual(alpha, menu.text_push_any_white.color.a);

        // A leaves the prompt, and four Downs from Start select Credits. It takes the dye colour
        // while Start is white.
        MenuScene.Press(KeyCode.A, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow);
        Assert.True(menu.stage1_menu.gameObject.activeSelf);
        Assert.Same(menu.text_credits, menu.stage1_selection);
        Assert.Equal(menu.image_dye_full.color, menu.text_credits.color);
        Assert.Equal(Color.white, menu.text_start.color);

        MenuScene.Press(KeyCode.Return);
        Assert.True(menu.stage5_credits.gameObject.activeSelf);
        MenuScene.Press(KeyCode.Escape);
        Assert.False(menu.stage5_credits.gameObject.activeSelf);
        Assert.Equal(1, MenuScene.Played("UI_04"));

        // From Credits one Down and Return asks the application to quit.
        MenuScene.Press(KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void SaveSlots_ShowCompletionAndChoosingOneStartsPlay()
    {
        string data = Play.NewWorld("World_hub");
        var save = new SaveScript();
        // Fourteen table levels with 5 pigments each are saved into slot 2's file, which the menu
        // shows as "25%" between two "EMPTY" slots.
        for (int i = 0; i < 14; i++) save.Levels.Add(new Level(LevelMappingScript.mapping[i, 0]) { normal_pigments = 5 });
        save.Save(Path.Combine(data, "save1"));
        MainMenuScript menu = MenuScene.Load("World_hub", data);

        MenuScene.Press(KeyCode.A, KeyCode.Return, KeyCode.DownArrow);
        Assert.Equal(new[] { "EMPTY", "25%", "EMPTY" }, new[] { menu.text_slot1.text, menu.text_slot2.text, menu.text_slot3.text });
        // Choosing slot 2 sets saveID 1, hides the menu canvas and clears the blur. The player
        // then answers input.
        MenuScene.Press(KeyCode.Return);
        Play.Seconds(0.5f);
        Assert.Equal(1, MainScript.saveID);
        Assert.False(menu.GetComponent<Canvas>().enabled);
        Assert.Equal(0f, Object.FindObjectOfType<Colorful.GaussianBlur>().Amount);
        float x = MainScript.m_instance.player.transform.position.x;
        Input.Hold(KeyCode.RightArrow);
        Play.Frames(20);
        Assert.True(MainScript.m_instance.player.transform.position.x > x);

        // Cancel on the World page goes back to the title menu: World_hub has no pause menu.
        Input.Release(KeyCode.RightArrow);
        MenuScene.Press(KeyCode.Escape);
        Assert.True(menu.stage1_menu.gameObject.activeSelf);
    }

    [Fact]
    public void ChosenSlot_KeepsTheRunOfTheNextScene()
    {
        MenuScene.Load("World_hub");
        string data = Application.dataPath;
        // Slot 2 is chosen before Purple_02 loads, so the level exit writes to save1 and no save0
        // is created.
        MenuScene.Press(KeyCode.A, KeyCode.Return, KeyCode.DownArrow, KeyCode.Return);
        SceneManager.LoadNow("Purple_02");
        MarioScript hue = Play.Level("Purple_02", fresh: false);
        Play.Frames(2);
        MainScript.m_instance.pixiesCollected = 2;
        hue.ExitLevel();
        Assert.Equal(2, SaveScript.Load(Path.Combine(data, "save1")).GetNormalPigments("Purple_02"));
        Assert.False(File.Exists(Path.Combine(data, "save0")));
    }

    [Fact]
    public void Feats_InTheDemoOpenTheStorePage()
    {
        MainMenuScript menu = MenuScene.Load("World_hub");
        // The feats entry in the demo changes its text, opens one URL and leaves the menu on stage
        // 1.
        MenuScene.Press(KeyCode.A, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.Return);
        Assert.Equal("steam greenlight", menu.text_feats.text);
        Assert.Single(Application.openedUrls);
        Assert.Equal(1, menu.stage);
    }

    [Fact]
    public void PauseMenu_PausesResumesAndExitsToTheHub()
    {
        MainMenuScript menu = MenuScene.Load("Purple_01");
        // Escape pauses (time scale 0, HUD hidden) and a second Escape resumes. The third opens
        // the menu again, where three Downs and Return pick the exit.
        MenuScene.Press(KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(menu.stage0_pause.gameObject.activeSelf);
        Assert.False(GUIHandler.m_instance.gameObject.activeSelf);

        MenuScene.Press(KeyCode.Escape);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(GUIHandler.m_instance.gameObject.activeSelf);
        Assert.False(menu.gameObject.activeSelf);

        MenuScene.Press(KeyCode.Escape, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        // Exiting locks player input at once; the hub loads between 0.9 s and 1.2 s later.
        Assert.True(PlayerConfig.m_instance.locked);
        Play.Seconds(0.9f);
        Assert.Equal("Purple_01", SceneManager.GetActiveScene().name);
        Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "Demo_purple", 0.3f));
    }

    [Theory]
    [InlineData("Blue_alt_01", "Demo_blue")]
    [InlineData("Green_01", "Green_hub")]
    [InlineData("Demo_purple", "World_hub")]
    public void PauseExit_LoadsTheHubOfTheScene(string scene, string hub)
    {
        MainMenuScript menu = MenuScene.Load(scene);
        // The pause menu is opened directly, and Up then Return picks its exit. Each scene must
        // lead to its own hub within 1.2 s.
        menu.SetPaused();
        MenuScene.Press(KeyCode.UpArrow, KeyCode.Return);
        Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == hub, 1.2f));
    }
}
