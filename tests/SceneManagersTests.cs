using UnityEngine;
using Xunit;

public class SceneManagersTests
{
    /// <summary>What a level scene holds: the "MainScript" object, a long ground with its top at y 0 and the player on it.
    /// With fresh false the objects come into the scene that has just been loaded.</summary>
    internal static MarioScript Level(string scene, bool fresh = true)
    {
        if (fresh) Play.NewWorld(scene);
        new GameObject("MainScript").AddComponent<MainScript>();
        Play.Box("Ground", new Vector3(0, -16, 0), new Vector3(4000, 32, 1), MainScript.LAYER_GROUND);
        var hue = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Hue/HuePrefab"), new Vector3(0, 16, 0), Quaternion.identity);
        return hue.GetComponent<MarioScript>();
    }

    [Fact]
    public void LevelScene_MainScriptBringsItsManagers()
    {
        MarioScript hue = Level("Purple_01");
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
