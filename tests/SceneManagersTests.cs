using System.Linq;
using UnityEngine;
using Xunit;

public class SceneManagersTests
{
    /// <summary>A level scene as it holds its managers' host: the "MainScript" object and the player (not woken here).</summary>
    internal static MainScript Level(string scene)
    {
        Play.NewWorld(scene);
        var hue = new GameObject("Hue");
        hue.SetActive(false);
        var main = new GameObject("MainScript").AddComponent<MainScript>();
        main.player = hue.AddComponent<MarioScript>();
        return main;
    }

    [Fact]
    public void LevelScene_MainScriptBringsItsManagers()
    {
        MainScript main = Level("Purple_01");
        Play.Frames(30);

        Assert.NotNull(PlayerConfig.m_instance);
        Assert.NotNull(GUIHandler.m_instance);
        Assert.NotNull(MainMenuScript.m_instance);
        Assert.NotNull(ColorProfileManagerScript.m_instance);
        Assert.Equal("Parallax_Purple(Clone)", GameObject.FindGameObjectWithTag("ParallaxCamera").name);
        Assert.Same(Camera.main, main.mainCamera.GetComponent<Camera>());
        Assert.NotNull(main.topCamera);
        Assert.NotNull(SoundHandlerScript.m_instance);
        Assert.NotNull(MusicHandlerScript.m_instance);
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }
}
