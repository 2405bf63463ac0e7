/*
 * Plays the game's levels through the Play helpers and checks the Colorful image effects, the
 * music handler and the sound handler. The helpers read effects from the main camera, the object
 * named TopCamera and the object tagged ParallaxCamera. Sounds are the sound handler's child
 * AudioSources whose names end in "Prefab". Tests set pixie counts, dust, keys and volumes,
 * advance time so eased values settle, and assert the resulting values.
 */
using System.Linq;
using Colorful;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ColorMusicSoundTests
{
    static T Main<T>() where T : Component => Camera.main.GetComponent<T>();
    static T Top<T>() where T : Component => GameObject.Find("TopCamera").GetComponent<T>();
    static HueSaturationValue Parallax => GameObject.FindGameObjectWithTag("ParallaxCamera").GetComponent<HueSaturationValue>();
    /// <summary>
    /// First throws if no child source has that name, so a missing sound fails the test here.
    /// </summary>
    static AudioSource Sound(string name) => SoundHandlerScript.m_instance.GetComponentsInChildren<AudioSource>().First(a => a.name == name + "Prefab");

    [Fact]
    public void ColourProfile_WorldAndPigments()
    {
        Play.Level("Blue_01");
        // Pixies are set directly and then given 1.5 seconds for the effects to settle.
        MainScript.m_instance.pixiesCollected = 2;
        Play.Seconds(1.5f);
        Assert.Equal(225f, Main<HueFocus>().Hue);
        Assert.Equal(50f, Main<HueFocus>().Range);
        Assert.Equal(1f, Main<HueFocus>().Amount);
        Assert.Equal(0f, Main<HueSaturationValue>().MasterSaturation);
        Assert.Equal(-100f, Parallax.MasterSaturation);

        MainScript.m_instance.pixiesCollected = 5;
        Play.Seconds(3);
        Assert.Equal(100f, Main<HueFocus>().Range);
        Assert.Equal(0f, Main<HueFocus>().Amount);
        Assert.Equal(20f, Top<FastVignette>().Darkness);
        Assert.Equal(0f, Parallax.MasterSaturation);
    }

    [Fact]
    public void ColourProfile_DustLeftAndAlwaysFullScenes()
    {
        Play.Level("Purple_02");
        // Twenty-one dust objects are created at run time, each with a MeshRenderer and
        // DustScript.
        var dust = Enumerable.Range(0, 21).Select(i => new GameObject("Dust", typeof(MeshRenderer), typeof(DustScript))).ToList();
        foreach (GameObject d in dust) d.transform.position = new Vector3(9000, 0, 0);
        Play.Seconds(1.5f);
        Assert.Equal(1f, Main<HueFocus>().Amount); // 21 left: 3 pigments
        Assert.Equal(-100f, Parallax.MasterSaturation);
        dust[0].SendMessage("collect");
        Play.Seconds(1.5f);
        Assert.Equal(0f, Main<HueFocus>().Amount); // 20 left: 4
        Assert.Equal(0f, Parallax.MasterSaturation);

        // No dust is created here, yet the boss scene still reaches five pigments and full colour.
        Play.Level("Purple_boss2");
        Play.Seconds(1.5f);
        Assert.Equal(5, ColorProfileManagerScript.m_instance.pigment_count);
        Assert.Equal(0f, Main<HueSaturationValue>().MasterSaturation);
        Assert.Equal(0f, Main<HueFocus>().Amount);
    }

    [Fact]
    public void SuicideAndPauseEffects_MoveAndEaseBack()
    {
        MarioScript hue = Play.Level("Blue_01");
        MainScript.m_instance.pixiesCollected = 5;
        Play.Seconds(1.5f);
        Assert.False(Top<Pixelate>().enabled); // the level's pixelate-in has run its course
        Assert.Equal(0f, Main<HueSaturationValue>().MasterSaturation);

        // Q is held for half a second, long enough to be mid-suicide rather than finished.
        Input.Hold(KeyCode.Q);
        Play.Seconds(0.5f);
        Assert.True(hue.isSuiciding);
        Assert.InRange(Top<BrightnessContrastGamma>().Contrast, 40f, 50f);
        Assert.InRange(Main<HueSaturationValue>().MasterSaturation, -60f, -40f); // net 100 a second toward grey
        Assert.True(Sound("SuicideRiser").isPlaying);
        Input.Release(KeyCode.Q);
        Play.Seconds(1);
        Assert.Equal(0f, Top<BrightnessContrastGamma>().Contrast);
        Assert.Equal(0f, Main<HueSaturationValue>().MasterSaturation);
        Assert.False(Sound("SuicideRiser").isPlaying);

        // Escape pauses, which both blurs the top camera and muffles the music to its set cutoff.
        Play.Press(KeyCode.Escape);
        Play.Seconds(0.5f);
        Assert.Equal(1f, Top<GaussianBlur>().Amount);
        Assert.Equal(MusicHandlerScript.m_instance.muffle_cutoff_frequency, MusicHandlerScript.m_instance.lowPass.cutoffFrequency);
        // A second Escape unpauses; the hue shift and flash are then started together so all three
        // must ease back within the two seconds.
        Play.Press(KeyCode.Escape);
        MainScript.m_instance.HueShift();
        MainScript.FlashBrightness(100);
        Play.Frames(1);
        Assert.InRange(Main<HueSaturationValue>().MasterHue, 170f, 180f);
        Assert.InRange(Top<BrightnessContrastGamma>().Brightness, 90f, 100f);
        Play.Seconds(2);
        Assert.Equal(0f, Top<GaussianBlur>().Amount);
        Assert.Equal(0f, Main<HueSaturationValue>().MasterHue);
        Assert.Equal(0f, Top<BrightnessContrastGamma>().Brightness);
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }

    [Fact]
    public void Music_TrackByScene_CrossFade_MuffleAndVolume()
    {
        Play.Level("Blue_01");
        Play.Seconds(3);
        MusicHandlerScript music = MusicHandlerScript.m_instance;
        AudioSource blue = music.music;
        Assert.Equal("Bluebonnet(Clone)", blue.name);
        Assert.True(blue.isPlaying);
        Assert.Equal(0.6f, blue.volume);

        // The scene is changed by name, then reloaded through Play with fresh set to false, so the
        // music handler carries over.
        SceneManager.LoadScene("Purple_01");
        Play.Frames(1);
        Play.Level("Purple_01", fresh: false);
        Play.Seconds(1);
        Assert.Same(music, MusicHandlerScript.m_instance);
        Assert.Equal("Coral(Clone)", music.music.name);
        Assert.InRange(music.music.volume, 0.2f, 0.3f);
        // One second into the cross-fade the new track is rising and the old one falling.
        Assert.InRange(blue.volume, 0.3f, 0.4f);
        Play.Seconds(2);
        // Unity's bool check on a destroyed object is false, so the old source has been destroyed.
        Assert.False(blue);
        Assert.Equal(0.6f, music.music.volume);

        AudioSource coral = music.music;
        SceneManager.LoadScene("Purple_04");
        Play.Frames(1);
        Play.Level("Purple_04", fresh: false);
        Play.Frames(2);
        // A scene with the same track keeps the existing source and its volume.
        Assert.Same(coral, music.music);
        Assert.Equal(0.6f, coral.volume);

        MusicHandlerScript.Muffle();
        Play.Frames(1);
        Assert.Equal(2500f, music.lowPass.cutoffFrequency);
        MusicHandlerScript.Unmuffle();
        Play.Seconds(0.5f);
        // Unmuffling eases from 2500 to 22000, about halfway after half a second.
        Assert.InRange(music.lowPass.cutoffFrequency, 12000f, 14000f);
        Play.Seconds(1);
        Assert.Equal(22000f, music.lowPass.cutoffFrequency);

        MainScript.m_instance.musicVolume = 1.5f;
        // A volume above 1 is stored as 1.
        Assert.Equal(1f, PlayerPrefs.GetFloat("musicVolume"));
        MainScript.m_instance.musicVolume = 0.3f;
        Play.Frames(1);
        Assert.Equal(0.3f, coral.volume);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("musicVolume"));
    }

    [Fact]
    public void Sound_JumpPlaysAtTheSetVolumeEachTime()
    {
        Play.NewWorld("Blue_01");
        // The volume is set between NewWorld and loading the level with fresh set to false.
        PlayerPrefs.SetFloat("soundVolume", 0.4f);
        Play.Level("Blue_01", fresh: false);
        Play.Frames(5);
        Play.Press(KeyCode.Space);
        Assert.True(Sound("Jump").isPlaying);
        Assert.Equal(0.4f, Sound("Jump").volume);
        Assert.Equal(0.7f, AudioListener.volume);
        Play.Seconds(3);
        Play.Press(KeyCode.Space);
        // A second jump three seconds later plays the same source again.
        Assert.Equal(2, Sound("Jump").timesPlayed);
    }

    [Fact]
    public void Sound_PlayStopFadeAndLoops()
    {
        MarioScript hue = Play.Level("Purple_boss2");
        Play.Frames(2);
        SoundHandlerScript sounds = SoundHandlerScript.m_instance;
        AudioSource land = Sound("Land"), pixie = Sound("Pixie");

        MainScript.PlaySound("Land");
        MainScript.PlaySound("Land");
        // A second play while it is still sounding does not restart it; the third argument forces
        // a restart.
        Assert.Equal(1, land.timesPlayed);
        MainScript.PlaySound("Land", false, true);
        Assert.Equal(2, land.timesPlayed);
        MainScript.StopSound("Land");
        Assert.False(land.isPlaying);

        MainScript.PlaySound("Pixie", true);
        Assert.True(pixie.loop);
        // Stopping with true only clears the loop, so the sound keeps playing to its end.
        MainScript.StopSound("Pixie", true);
        Assert.True(pixie.isPlaying);
        Assert.False(pixie.loop);
        MainScript.PlaySound("Land", true);
        MainScript.StopAllLoopingSounds();
        // Only sources still marked looping are stopped, so the unlooped pixie keeps playing.
        Assert.False(land.isPlaying);
        Assert.True(pixie.isPlaying);

        MainScript.FadeSound("Pixie", 1.5f);
        Play.Frames(1);
        Assert.True(pixie.isPlaying);
        // One fade call does not stop it; forty calls over forty frames do, whether or not the
        // sound loops.
        for (int i = 0; i < 40; i++) { MainScript.FadeSound("Pixie", 1.5f); Play.Frames(1); }
        Assert.False(pixie.isPlaying);
        MainScript.PlaySound("Pixie", true);
        for (int i = 0; i < 40; i++) { MainScript.FadeSound("Pixie", 1.5f); Play.Frames(1); }
        Assert.False(pixie.isPlaying);

        sounds.LoadSounds("PurpleBossSoundsPrefab");
        // After the boss sounds are loaded and the player is killed, the laser riser does not
        // start but Land still plays.
        hue.kill();
        MainScript.PlaySound("PurpleBossLaserRiser");
        MainScript.PlaySound("Land");
        Assert.False(Sound("PurpleBossLaserRiser").isPlaying);
        Assert.True(land.isPlaying);
    }
}
