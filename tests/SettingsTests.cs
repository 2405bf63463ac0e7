/*
 * Drives the title menu's settings panel with key presses, then checks the shown values, the live
 * audio and screen state, and the stored PlayerPrefs. As these tests use it, the rows run
 * resolution, fullscreen, volume, music and sound, wrapping at both ends. The cursor starts on
 * volume, and each arrow step moves a volume by 5.
 */
using UnityEngine;
using Xunit;

public class SettingsTests
{
    /// <summary>World_hub's title menu, then Settings (volume 70, music 60, sound 70 until saved otherwise).</summary>
    static SettingsUIScript Open(string data = null)
    {
        MainMenuScript menu = MenuScene.Load("World_hub", data);
        MenuScene.Press(KeyCode.A, KeyCode.DownArrow, KeyCode.Return);
        // One more frame lets the opened panel fill in its texts.
        Play.Frames(1);
        return menu.settings;
    }

    [Fact]
    public void Volumes_StepWithALivePreview()
    {
        SettingsUIScript settings = Open();
        Assert.Equal(new[] { "70", "60", "70" }, new[] { settings.text_volume_set.text, settings.text_music_set.text, settings.text_sfx_set.text });
        // Volume goes from 70 to 75, music from 60 to 50, and sound from 70 to 65.
        MenuScene.Press(KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.LeftArrow);
        Assert.Equal(0.75f, SoundHandlerScript.m_instance.masterVolume);
        Assert.Equal(0.75f, AudioListener.volume);
        Assert.Equal(0.5f, MusicHandlerScript.m_instance.GetVolume(), 4);
        Assert.Equal(0.65f, SoundHandlerScript.m_instance.soundVolume, 4);
        // GetVolume already reports 0.5, but the music source's own volume is checked only after 3
        // s, which is 180 frames.
        Play.Seconds(3);
        Assert.Equal(0.5f, MusicHandlerScript.m_instance.music.volume, 4);

        // The cursor is still on sound: 65 plus eight steps would be 105, but the text stops at
        // 100.
        MenuScene.Press(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
        Assert.Equal("100", settings.text_sfx_set.text);
    }

    [Fact]
    public void Resolution_StepsThroughTheScreenSizesAndFullscreenToggles()
    {
        SettingsUIScript settings = Open();
        Assert.Equal("1920x1080 60HZ", settings.text_resolution_set.text);
        // Two Ups wrap from volume to resolution. Right wraps from 1920x1080 to 1280x720, and two
        // Lefts pass back through 1920x1080 to 1600x900.
        MenuScene.Press(KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.RightArrow);
        Assert.Equal("1280x720 60HZ", settings.text_resolution_set.text);
        MenuScene.Press(KeyCode.LeftArrow, KeyCode.LeftArrow);
        Assert.Equal("1600x900 60HZ", settings.text_resolution_set.text);
        Assert.Equal("FULLSCREEN", settings.text_fullscreen_set.text);
        MenuScene.Press(KeyCode.DownArrow, KeyCode.RightArrow);
        Assert.Equal("WINDOWED", settings.text_fullscreen_set.text);
    }

    [Fact]
    public void Apply_StoresWhatTheNextStartReads()
    {
        Open();
        // Music drops to 50, and two Downs wrap from sound to resolution. Left then picks
        // 1600x900, Right sets windowed, and Return applies.
        MenuScene.Press(KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.LeftArrow,
            KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.Return);
        Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.True(MainMenuScript.m_instance.image_floppy_top.enabled);
        Assert.Equal(900, PlayerPrefs.GetInt("res_height"));

        // The screen is reset so that the reopened panel, given the same data folder, must restore
        // 1600x900 windowed and music 50 itself.
        Screen.SetResolution(1920, 1080, true);
        SettingsUIScript settings = Open(Application.dataPath);
        Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(new[] { "70", "50", "70" }, new[] { settings.text_volume_set.text, settings.text_music_set.text, settings.text_sfx_set.text });
    }

    [Fact]
    public void Apply_WithAScreenSizeNotInTheList_StoresTheVolumes()
    {
        string data = Play.NewWorld("World_hub");
        // The stored 1024x768 matches no listed size, yet Apply must still save volume 65.
        PlayerPrefs.SetInt("res_width", 1024);
        PlayerPrefs.SetInt("res_height", 768);
        Open(data);
        MenuScene.Press(KeyCode.LeftArrow, KeyCode.Return);
        Assert.True(MainMenuScript.m_instance.image_floppy_top.enabled);
        Assert.Equal(0.65f, PlayerPrefs.GetFloat("masterVolume"), 4);
    }

    [Fact]
    public void Back_RestoresTheValuesThePanelOpenedWith()
    {
        SettingsUIScript settings = Open();
        // Music goes 60, 55, 60, 65 before Escape; Back must return both the live volume and the
        // stored value to 0.6.
        MenuScene.Press(KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.Escape);
        Assert.False(settings.enabled);
        Assert.Equal(0.6f, MusicHandlerScript.m_instance.GetVolume(), 4);
        Assert.Equal(0.6f, PlayerPrefs.GetFloat("musicVolume"), 4);
    }
}
