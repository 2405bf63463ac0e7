using UnityEngine;
using Xunit;

/// <summary>The stand-in's frame loop, checked through the game's own scripts.</summary>
public class EngineTests
{
    [Fact]
    public void PlatformRoute_SetByScene_MovesAlongLegsAndEnds()
    {
        Play.NewWorld("Purple_01");
        var p1 = Platform("MovingPlatform1 1", new Vector3(100, 50, 0));
        var p3 = Platform("MovingPlatform3 1", new Vector3(400, 50, 0));
        new GameObject("Scene").AddComponent<Scene>().sceneNumber = 1;

        Play.Seconds(1);
        Assert.Equal(50, p1.transform.position.y);
        Assert.True(p1.transform.position.x > 100);
        Assert.True(Play.Until(() => p1.transform.position == new Vector3(200, 250, 0), 20));
        Play.Seconds(3);
        Assert.Equal(new Vector3(200, 250, 0), p1.transform.position);

        Assert.True(Play.Until(() => p3.transform.position == new Vector3(400, 150, 0), 20));
        Assert.True(Play.Until(() => p3.transform.position == new Vector3(400, 50, 0), 20));
        Assert.True(Play.Until(() => p3.transform.position == new Vector3(500, 50, 0), 20));
    }

    static MovingPlatformScript Platform(string name, Vector3 at)
    {
        var g = Play.Box(name, at, new Vector3(64, 16, 1), MainScript.LAYER_GROUND);
        return g.AddComponent<MovingPlatformScript>();
    }
}
