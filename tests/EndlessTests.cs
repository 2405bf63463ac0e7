/*
 * Runs endless mode from a scene file holding MainScript and EndlessMainScript with its two tile
 * maps, seeding the random generator so rooms repeat. Tiles lists every EndlessGroundPrefab clone,
 * active or not. The tests count the active ones by position against a room width of 704, 22 tiles
 * of 32. They check the start, recycling behind the camera, ground colouring and the run after a
 * reload.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EndlessTests
{
    /// <summary>The endless scene, loaded from its file (a death loads it again): the MainScript object, the EndlessMainScript object with its two tile maps, and "Temp".
    /// The game reads its rooms from the streaming assets folder, whatever the current folder (a built player runs from its own); `seed` picks the rooms and their mirroring.</summary>
    static void Scene(int seed = 1)
    {
        string dir = Play.NewWorld("Endless_Purple");
        Directory.SetCurrentDirectory(dir);
        // The seed is set before LoadNow, so the rooms built on load follow it, and a given seed
        // yields the same rooms.
        UnityEngine.Random.InitState(seed);
        File.WriteAllText(Path.Combine(dir, "Endless_Purple.json"), """
            { "objects": [ { "name": "MainScript", "components": [ { "type": "MainScript" } ] }, { "name": "Temp" },
              { "name": "EndlessMainScript", "components": [ { "type": "EndlessMainScript", "tileMap": "#TileMap", "tileMapObjects": "#TileMapObjects" } ] },
              { "name": "TileMap", "components": [ { "type": "tk2dTileMap" }, { "type": "TileMapExtension_Endless" } ] },
              { "name": "TileMapObjects", "components": [ { "type": "tk2dTileMap" }, { "type": "TileMapExtension_Endless" } ] } ] }
            """);
        SceneManager.ScenesFolder = dir;
        SceneManager.LoadNow("Endless_Purple");
    }

    static GameObject[] Tiles => World.Objects.Where(g => g.name == "EndlessGroundPrefab(Clone)").ToArray();

    [Fact]
    public void Endless_StartsWithTwoRoomsAndThePlayerOnRoomZerosStart()
    {
        Scene();
        Play.Frames(1);
        // 2000 tiles exist in all, but only 88 are active in the first two rooms, x below 2 x 704
        // = 1408.
        Assert.Equal(2000, Tiles.Length);
        Assert.Equal(88, Tiles.Count(t => t.activeSelf && t.transform.position.x < 704 * 2));
        Assert.Equal(new Vector3(96, 64, 0), MainScript.m_instance.player.transform.position);
        Assert.False(GameObject.Find("Temp"));
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));

        Scene(2); // its first room is mirrored, and the start with it
        Play.Frames(1);
        // Mirrored, the start x 96 becomes 21 * 32 - 96 = 576, counted back from the last tile
        // column at 672.
        Assert.Equal(new Vector3(21 * 32 - 96, 64, 0), MainScript.m_instance.player.transform.position);
    }

    [Fact]
    public void Endless_RunningOn_RecyclesTilesBehindAndAddsRoomsAhead()
    {
        Scene();
        Input.Hold(KeyCode.RightArrow);
        Transform camera = MainScript.m_instance.mainCamera.transform;
        Assert.True(Play.Until(() => camera.position.x > 720));
        Play.Frames(1);
        float cam = camera.position.x;
        // Recycling shows as no active tile more than a room (704) behind the camera, and new
        // rooms as one at or past 3 x 704 = 2112.
        var xs = Tiles.Where(t => t.activeSelf).Select(t => t.transform.position.x).ToList();
        Assert.True(xs.Min() > cam - 704, xs.Min() + " behind the camera at " + cam);
        Assert.True(xs.Max() >= 704 * 3, "no room beyond the third: " + xs.Max());
    }

    [Fact]
    public void Endless_Splatter_ColoursTheGroundThePlayerRunsOn()
    {
        Scene();
        Input.Hold(KeyCode.RightArrow);
        Play.Seconds(1);
        float x = MainScript.m_instance.player.transform.position.x;
        // Top-row tiles sit at y 32. Those from the start x 96 to 16 behind the player must each
        // play ColorUp with a colour of their own, and tiles more than 64 ahead must still play
        // Idle.
        var top = Tiles.Where(t => t.activeSelf && t.transform.position.y == 32).ToList();
        var run = top.Where(t => t.transform.position.x >= 96 && t.transform.position.x <= x - 16).Select(t => t.GetComponent<tk2dSpriteAnimator>()).ToList();
        Assert.True(run.Count > 3 && run.All(a => a.CurrentClip.name == "ColorUp"));
        Assert.Equal(run.Count, run.Select(a => a.Sprite.color).Distinct().Count());
        Assert.All(top.Where(t => t.transform.position.x > x + 64), t => Assert.True(t.GetComponent<tk2dSpriteAnimator>().IsPlaying("Idle")));
    }

    [Fact]
    public void Endless_Death_ReloadsTheSceneAndTheRunStartsAgain()
    {
        Scene();
        GameObject run = GameObject.Find("EndlessMainScript");
        Input.Hold(KeyCode.RightArrow);
        Play.Seconds(5);
        Input.Release(KeyCode.RightArrow);
        // The reload is seen as GameObject.Find returning a different EndlessMainScript object.
        // Thirty frames later the player and active tiles must match a fresh start.
        Input.Hold(KeyCode.Q);
        Assert.True(Play.Until(() => GameObject.Find("EndlessMainScript") != run, 3));
        Input.Release(KeyCode.Q);
        Play.Frames(30);
        Assert.Equal(new Vector3(96, 64, 0), MainScript.m_instance.player.transform.position);
        Assert.Equal(88, Tiles.Count(t => t.activeSelf && t.transform.position.x < 704 * 2));
    }
}
