using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part in tests: a fresh world with its own data folder, the active scene's name,
/// and frames stepped at 1/60 s. The game's log lines are kept in Log.
/// </summary>
static class Play
{
    public const float Frame = 1f / 60f;
    public static readonly List<string> Log = new List<string>();

    /// <summary>Forgets the previous test's world and makes `scene` the active scene (no scene file: the test builds its objects).</summary>
    public static string NewWorld(string scene)
    {
        World.Reset();
        UnityEngine.Random.InitState(1);
        Log.Clear();
        Debug.Sink = Log.Add;
        Application.isEditor = false;
        MainScript.saveID = 0;
        Application.dataPath = Path.Combine(Path.GetTempPath(), "hue-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.dataPath);
        SceneManager.ScenesFolder = null;
        SceneManager.LoadNow(scene);
        return Application.dataPath;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) World.Step(Frame);
    }

    public static void Seconds(float s) => Frames((int)Math.Ceiling(s / Frame));

    /// <summary>Steps frames until the condition holds, at most `seconds` of game time; false if it never did.</summary>
    public static bool Until(Func<bool> condition, float seconds = 10f)
    {
        for (int i = 0; i < seconds / Frame; i++)
        {
            if (condition()) return true;
            World.Step(Frame);
        }
        return condition();
    }

    /// <summary>One frame with the key down (Unity's GetKeyDown), then let go.</summary>
    public static void Press(KeyCode key)
    {
        Input.Press(key);
        Frames(1);
    }

    /// <summary>What a level scene holds: the "MainScript" object, a long ground with its top at y 0 and the player prefab at (x, y).
    /// With fresh false the objects come into the scene that has just been loaded.</summary>
    public static MarioScript Level(string scene, float x = 0, float y = 16, bool fresh = true)
    {
        if (fresh) NewWorld(scene);
        new GameObject("MainScript").AddComponent<MainScript>();
        Box("Ground", new Vector3(0, -16, 0), new Vector3(8000, 32, 1), MainScript.LAYER_GROUND);
        var hue = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Hue/HuePrefab"), new Vector3(x, y, 0), Quaternion.identity);
        return hue.GetComponent<MarioScript>();
    }

    /// <summary>An active object in the world with a box collider of the given size on a layer.</summary>
    public static GameObject Box(string name, Vector3 position, Vector3 size, int layer, bool trigger = false)
    {
        var g = new GameObject(name) { layer = layer };
        g.transform.position = position;
        var box = g.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return g;
    }
}
