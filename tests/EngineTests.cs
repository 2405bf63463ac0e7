/*
 * Checks frame-driven behaviour of the game's scripts in levels built by PlatformTests.Level:
 * moving platform routes, the crusher cycle, a delayed load from the pause menu, and waypoint
 * order after a scene change. Objects are added in code with Play.Box and AddComponent. The tests
 * advance time with Play.Frames, Play.Seconds and Play.Until before checking positions, clips and
 * scene names.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The stand-in's frame loop, checked through the game's own scripts.</summary>
public class EngineTests
{
    [Fact]
    public void PlatformRoute_SetByScene_MovesAlongLegsAndEnds()
    {
        MarioScript hue = PlatformTests.Level(100, 90);
        var p1 = Platform("MovingPlatform1 1", new Vector3(100, 50, 0));
        var p2 = Platform("MovingPlatform2 1", new Vector3(700, 300, 0));
        var p3 = Platform("MovingPlatform3 1", new Vector3(400, 50, 0));
        // Platforms p1 to p3 take their routes from their names and the Scene object's sceneNumber
        // 1. p4 gets a looping route by hand: from (1500, 400) right 100, up 100, left 50, down
        // 50.
        new GameObject("Scene").AddComponent<Scene>().sceneNumber = 1;
        var p4 = Platform("Loop", new Vector3(1500, 400, 0));
        p4.addRoute(Vector3.right, 100); p4.addRoute(Vector3.up, 100); p4.addRoute(Vector3.left, 50); p4.addRoute(Vector3.down, 50);
        p4.loops = true;
        p4.initFlag = true;

        Play.Seconds(1);
        Assert.Equal(50, p1.transform.position.y);
        Assert.True(p1.transform.position.x > 100);
        // p1 ends at (200, 250) and stays there. The player riding it is parented to it, about 24
        // above its centre.
        Assert.True(Play.Until(() => p1.transform.position == new Vector3(200, 250, 0), 20));
        Play.Seconds(3);
        Assert.Equal(new Vector3(200, 250, 0), p1.transform.position);
        Assert.Equal(p1.transform, hue.transform.parent);
        Assert.True(Vector3.Distance(new Vector3(200, 274, 0), hue.transform.position) < 0.2f);

        // p2 drops to y 120, waits at least 1.9 s, and returns to 300. p3 goes up 100, back down,
        // then 100 right.
        Assert.True(Play.Until(() => p2.transform.position == new Vector3(700, 120, 0), 20));
        Play.Seconds(1.9f);
        Assert.Equal(new Vector3(700, 120, 0), p2.transform.position);
        Assert.True(Play.Until(() => p2.transform.position == new Vector3(700, 300, 0), 20));

        Assert.True(Play.Until(() => p3.transform.position == new Vector3(400, 150, 0), 20));
        Assert.True(Play.Until(() => p3.transform.position == new Vector3(400, 50, 0), 20));
        Assert.True(Play.Until(() => p3.transform.position == new Vector3(500, 50, 0), 20));
        // looping back from (1550, 450) to its first waypoint (1600, 400): along x, then y
        Assert.True(Play.Until(() => p4.transform.position == new Vector3(1600, 450, 0), 20));
        Assert.True(Play.Until(() => p4.transform.position == new Vector3(1600, 400, 0), 20));
    }

    [Fact]
    public void CrusherCycle_DropsShakesWaitsForHitAndRises()
    {
        MarioScript hue = PlatformTests.Level();
        // The crusher is a 48 x 48 trigger box on the death layer at y 200, and it stays put for
        // half a second while the player is away.
        var crusher = Play.Box("Crusher", new Vector3(200, 200, 0), new Vector3(48, 48, 1), MainScript.LAYER_DEATH, true);
        crusher.AddComponent<tk2dSpriteAnimator>();
        crusher.AddComponent<CrusherScript>();
        var anim = crusher.GetComponent<tk2dSpriteAnimator>();
        Play.Seconds(0.5f);
        Assert.Equal(200, crusher.transform.position.y);

        // Walking right brings the player under the crusher. It must reach y 0 on Hit with the
        // camera shake above 5, rest 0.3 s, start Rising within 0.2 s and return to 200, all
        // without killing the player.
        Input.Hold(KeyCode.RightArrow);
        Assert.True(Play.Until(() => anim.IsPlaying("Hit"), 2));
        Input.Release(KeyCode.RightArrow);
        Assert.Equal(0, crusher.transform.position.y, 3);
        Assert.True(MainScript.m_instance.mainCamera.shake_intensity > 5);
        Play.Seconds(0.3f);
        Assert.Equal(0, crusher.transform.position.y, 3);
        Assert.True(Play.Until(() => anim.IsPlaying("Rising"), 0.2f));
        Assert.True(Play.Until(() => crusher.transform.position.y == 200, 2));
        Assert.False(hue.IsDead());

        // Moving back under it past x 215 gets the player killed and respawned, and the crusher is
        // at 200 afterwards.
        Input.Hold(KeyCode.LeftArrow);
        Assert.True(Play.Until(() => hue.transform.position.x < 215, 2));
        Input.Release(KeyCode.LeftArrow);
        Assert.True(Play.Until(() => hue.IsDead(), 1));
        Assert.True(Play.Until(() => hue.IsRespawning(), 1));
        Assert.Equal(200, crusher.transform.position.y);
    }

    [Fact]
    public void TimedInvoke_PauseMenuExitLoadsTheHubASecondLater()
    {
        PlatformTests.Level();
        // Escape stops time. Up then Return picks the exit and restores a time scale of 1, and the
        // hub loads only between 0.95 and 1.05 s later.
        Play.Press(KeyCode.Escape);
        Assert.Equal(0, Time.timeScale);
        Play.Press(KeyCode.UpArrow);
        Play.Press(KeyCode.Return);
        Assert.Equal(1, Time.timeScale);
        Play.Seconds(0.95f);
        Assert.Equal("Purple_01", SceneManager.GetActiveScene().name);
        Play.Seconds(0.1f);
        Assert.Equal("Demo_purple", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Waypoints_AfterASceneLoadCycleThroughTheNewScenesOnly()
    {
        PlatformTests.Level();
        // One waypoint is registered in the first scene; then Purple_02 loads and gets two at x
        // 100 and 200. Successive calls return 200, then 100, and not the old one.
        new GameObject("Waypoint").AddComponent<WaypointScript>();
        Play.Frames(1);
        SceneManager.LoadNow("Purple_02");
        foreach (int x in new[] { 100, 200 })
            new GameObject("Waypoint").AddComponent<WaypointScript>().transform.position = new Vector3(x, 0, 0);
        Play.Frames(1);
        WaypointScript.spawnAtWaypoint = true;
        Assert.Equal(new Vector3(200, 0, 0), WaypointScript.getWaypointRespawnLoc(true));
        Assert.Equal(new Vector3(100, 0, 0), WaypointScript.getWaypointRespawnLoc(true));
    }

    static MovingPlatformScript Platform(string name, Vector3 at)
    {
        // The platform is a 64 x 16 ground-layer box carrying a MovingPlatformScript.
        var g = Play.Box(name, at, new Vector3(64, 16, 1), MainScript.LAYER_GROUND);
        return g.AddComponent<MovingPlatformScript>();
    }
}
