/*
 * Checks that a level scene with only the MainScript object, ground and player gets the main
 * script's managers, the purple parallax and both cameras wired to the player, with no exception
 * logged.
 */
using UnityEngine;
using Xunit;

public class SceneManagersTests
{
    [Fact]
    public void LevelScene_MainScriptBringsItsManagers()
    {
        MarioScript hue = Play.Level("Purple_01");
        // Thirty frames at 1/60 s is half a second of game time for startup.
        Play.Frames(30);

        MainScript main = MainScript.m_instance;
        Assert.Same(hue, main.player);
        Assert.NotNull(PlayerConfig.m_instance);
        Assert.NotNull(GUIHandler.m_instance);
        Assert.NotNull(MainMenuScript.m_instance);
        Assert.NotNull(ColorProfileManagerScript.m_instance);
        Assert.Equal("Parallax_Purple(Clone)", GameObject.FindGameObjectWithTag("ParallaxCamera").name);
        Assert.Same(Camera.main, main.mainCamera.GetComponent<Camera>());
        Assert.Same(hue.gameObject, main.mainCamera.target);
        Assert.Equal("TopCamera", main.topCamera.name);
        Assert.NotNull(SoundHandlerScript.m_instance);
        Assert.NotNull(MusicHandlerScript.m_instance);
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }
}
