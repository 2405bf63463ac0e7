using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>A level scene: the MainScript object, a long ground with its top at y 0, and the player standing on it.</summary>
    static MarioScript Level(string scene = "Purple_01", float x = 0)
    {
        Play.NewWorld(scene);
        new GameObject("MainScript").AddComponent<MainScript>();
        Play.Box("Ground", new Vector3(0, -16, 0), new Vector3(4000, 32, 1), MainScript.LAYER_GROUND);
        var hue = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Hue/HuePrefab"), new Vector3(x, 16, 0), Quaternion.identity);
        Play.Frames(2);
        return hue.GetComponent<MarioScript>();
    }

    static float Top(MarioScript hue, float seconds)
    {
        float top = hue.transform.position.y;
        for (int i = 0; i < seconds / Play.Frame; i++) { Play.Frames(1); top = Mathf.Max(top, hue.transform.position.y); }
        return top;
    }

    [Fact]
    public void RunAndJump()
    {
        MarioScript hue = Level();
        Input.Hold(KeyCode.RightArrow);
        Play.Seconds(0.5f);
        Assert.Equal(340f, hue.horzCurrent);
        Input.Release(KeyCode.RightArrow);
        Play.Seconds(0.25f);
        Assert.Equal(0f, hue.horzCurrent);
        float x = hue.transform.position.x;
        Assert.True(x > 150, "ran " + x);

        Input.Hold(KeyCode.Space);
        float top = Top(hue, 1.2f);
        Assert.InRange(top, 150f, 170f);
        Assert.False(hue.inAir);
        Assert.Equal(16f, hue.transform.position.y, 3);
        Assert.Equal(x, hue.transform.position.x);
        Input.Release(KeyCode.Space);

        Play.Box("Ceiling", new Vector3(x, 96, 0), new Vector3(64, 32, 1), MainScript.LAYER_GROUND);
        Play.Frames(2);
        Input.Hold(KeyCode.Space);
        Assert.Equal(76f, Top(hue, 1f), 3);
        Assert.False(hue.inAir);
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }

    [Fact]
    public void WallsAndFloat()
    {
        MarioScript hue = Level();
        var anim = hue.GetComponent<tk2dSpriteAnimator>();
        Play.Box("Wall", new Vector3(100, 200, 0), new Vector3(32, 400, 1), MainScript.LAYER_GROUND);
        Input.Hold(KeyCode.RightArrow);
        Input.Hold(KeyCode.Space);
        Assert.True(Play.Until(() => anim.IsPlaying("WallJump"), 1f));
        Assert.Equal(84f - 12.1f, hue.transform.position.x, 3);
        Input.Release(KeyCode.RightArrow);
        Input.Release(KeyCode.Space);
        Play.Seconds(0.2f);
        Assert.Equal(-130f, hue.prevVert);
        Assert.Equal(84f - 12.1f, hue.transform.position.x, 3);

        Play.Press(KeyCode.Space);
        Assert.Equal(-400f, hue.horzCurrent);
        Input.Hold(KeyCode.S);
        Assert.True(Play.Until(() => hue.prevVert < -100, 2f));
        Play.Seconds(0.3f);
        Assert.InRange(hue.prevVert, -200f, -120f);
        Assert.True(hue.inAir);
        Assert.True(hue.transform.position.x < 0);
    }

    [Fact]
    public void OneWayPlatforms()
    {
        MarioScript hue = Level();
        Play.Box("Platform", new Vector3(0, 48, 0), new Vector3(128, 32, 1), MainScript.LAYER_ONEWAYPLATFORM);
        Input.Hold(KeyCode.Space);
        Play.Seconds(1.2f);
        Input.Release(KeyCode.Space);
        Assert.Equal(80f, hue.transform.position.y, 3);
        Assert.Equal("Platform", hue.transform.parent.name);

        Input.Hold(KeyCode.DownArrow);
        Play.Press(KeyCode.Space);
        Input.Release(KeyCode.DownArrow);
        Play.Seconds(0.6f);
        Assert.Equal(16f, hue.transform.position.y, 3);
        Assert.Equal("Ground", hue.transform.parent.name);
    }
}
