/*
 * Exercises the hub scenes. Save writes slot 0 with given pigment counts, and Hub writes and loads
 * a hub scene with its shared parts plus extra portals, dials or a lever. Tests then move the
 * player by position and key presses. They read back portal markers, HubGUIHandlerScript texts and
 * images, pixie counts, the camera target, time scale, and what SaveScript.Load finds in slot 0.
 * Each test calls Play.NewWorld before saving or loading.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HubTests
{
    /// <summary>
    /// Slot 0's file under dataPath, read back with SaveScript.Load to check what the game wrote.
    /// </summary>
    static string Slot0 => Path.Combine(Application.dataPath, "save0");

    /// <summary>Slot 0 (the one MainScript wakes with) holding levels' normal and hard pigments; each normal run took 42.5 s.</summary>
    static void Save(params (string id, int normal, int hard)[] levels)
    {
        var s = new SaveScript();
        // Each level gets its own normal and hard pigment counts, and every normal_time is 42.5,
        // which the portal panel later shows as 42.500.
        foreach (var (id, n, h) in levels) s.Levels.Add(new Level(id) { normal_pigments = n, hard_pigments = h, normal_time = 42.5f });
        s.Save(Slot0);
    }

    /// <summary>
    /// A portal entry named after its level at height 0, with level_name set to the same id so Find
    /// can reach it.
    /// </summary>
    static string Portal(string level, float x) =>
        $$"""{ "name": "{{level}}", "position": [{{x}}, 0, 0], "components": [ { "type": "MeshRenderer" }, { "type": "tk2dSprite" }, { "type": "HubPortalScript", "level_name": "{{level}}" } ] }""";

    /// <summary>Writes and loads a hub scene as it holds its parts: MainScript, the ground, a 40 x 10 tile map with its bottom row
    /// filled, HubMainScript, the hub's GUI, the crystal at x 1200 and the player at x 100, with the given objects besides.</summary>
    static MarioScript Hub(string scene, params string[] objects)
    {
        // The 400 entries fill the 40 x 10 map row by row. The first 40, the bottom row, hold tile
        // 1 and the rest hold -1, the value the pixie test expects under wander targets.
        string tiles = string.Join(",", Enumerable.Range(0, 400).Select(i => i < 40 ? "1" : "-1"));
        string dir = Path.Combine(Application.dataPath, "scenes");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, scene + ".json"), $$"""
            { "objects": [
              { "name": "MainScript", "components": [ { "type": "MainScript" } ] },
              { "name": "Ground", "layer": "Ground", "position": [640, -32, 0], "components": [ { "type": "BoxCollider", "size": [1400, 32, 1] } ] },
              { "name": "TileMap", "components": [ { "type": "tk2dTileMap", "width": 40, "height": 10, "data": { "Layers": [ { "name": "Main" } ] }, "Layers": [ { "tiles": [{{tiles}}] } ] } ] },
              { "name": "HubMain", "components": [ { "type": "HubMainScript", "tileMap": "#TileMap" } ] },
              { "prefab": "Prefabs/HubGUIHandler" },
              { "name": "CrystalBWPrefab", "position": [1200, 0, 0] },
              { "prefab": "Prefabs/Hue/HuePrefab", "position": [100, 0, 0] }{{string.Concat(objects.Select(o => ",\n" + o))}} ] }
            """);
        SceneManager.ScenesFolder = dir;
        SceneManager.LoadNow(scene);
        // Two frames are played after the load before the player is returned.
        Play.Frames(2);
        return MainScript.m_instance.player;
    }

    /// <summary>
    /// Returns the portal script of the object named after the level.
    /// </summary>
    static HubPortalScript Find(string level) => GameObject.Find(level).GetComponent<HubPortalScript>();

    /// <summary>The sprite names of a portal's five pigment markers, left to right.</summary>
    static string[] Markers(HubPortalScript p) => Object.FindObjectsOfType<tk2dSprite>()
        .Where(s => Mathf.Abs(s.transform.position.x - p.transform.position.x) <= 64 && s.spriteName.StartsWith("purple_doodads_"))
        .OrderBy(s => s.transform.position.x).Select(s => s.spriteName.Substring(15)).ToArray();

    [Fact]
    public void HubPigments_WanderOverEmptyTiles_AddPigmentAddsOne()
    {
        Play.NewWorld("Demo_purple");
        Save(("Purple_01", 3, -1), ("Blue_01", 5, -1));
        Hub("Demo_purple");
        Play.Frames(30);
        var pixies = Object.FindObjectsOfType<HubPixieScript>();
        var map = Object.FindObjectOfType<tk2dTileMap>();
        // Only Purple_01's 3 pigments count in the purple hub, so there are 3 pixies. Each
        // next_location divided by 32 must index a -1 tile in layer 0.
        Assert.Equal(3, pixies.Length);
        Assert.All(pixies, p => Assert.Equal(-1, map.GetTile((int)p.next_location.x / 32, (int)p.next_location.y / 32, 0)));
        Vector3 was = pixies[0].transform.position;
        Play.Frames(10);
        Assert.NotEqual(was, pixies[0].transform.position);

        // AddPigment adds a fourth pixie at exactly (500, 200).
        Object.FindObjectOfType<HubMainScript>().AddPigment(500, 200);
        Assert.Equal(4, Object.FindObjectsOfType<HubPixieScript>().Length);
        Assert.Contains(Object.FindObjectsOfType<HubPixieScript>(), p => p.transform.position == new Vector3(500, 200, 0));
    }

    [Fact]
    public void Portal_ShowsEarnedPigmentsAndItsInfoNearThePlayer()
    {
        Play.NewWorld("Demo_purple");
        Save(("Purple_01", 3, 1));
        MarioScript hue = Hub("Demo_purple", Portal("Purple_01", 400), Portal("Purple_03", 800));
        hue.transform.position = new Vector3(400, 0, 0);
        Play.Frames(20);

        var gui = HubGUIHandlerScript.m_instance;
        // With the player on Purple_01's portal, its five marker suffixes are listed left to
        // right. One hard-flame clone exists, and the info panel is at full alpha.
        Assert.Equal(new[] { "51", "50", "50", "49", "49" }, Markers(Find("Purple_01")));
        Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "HardFlamesParticles(Clone)");
        Assert.Equal(new[] { "PURPLE O1", "HELLO WORLD", "42.500", "--:--.---" },
            new[] { gui.text_level_name_01.text, gui.text_level_name_02.text, gui.text_level_time.text, gui.text_level_time_cleared.text });
        Assert.Equal(1, gui.panel_level_info.alpha);
        // Three normal pigments light images 1 and 3 but not 4, and one hard pigment lights hard 1
        // but not hard 2.
        Assert.Equal(new[] { true, true, false, true, false }, new[] { gui.image_pigment_1, gui.image_pigment_3, gui.image_pigment_4, gui.image_hard_1, gui.image_hard_2 }
            .Select(i => i.sprite == gui.pigment_enabled));
        Assert.False(Find("Purple_03").locked); // requires 7: the demo locks nothing

        // Back at x 100, the panel's alpha is 0 within 20 frames.
        hue.transform.position = new Vector3(100, 0, 0);
        Play.Frames(20);
        Assert.Equal(0, gui.panel_level_info.alpha);
    }

    [Fact]
    public void PortalSubmit_InHardModeLoadsTheLevelWithTheFlag_TheHubThenStartsAtThatPortal()
    {
        Play.NewWorld("Demo_purple");
        Save(("Purple_01", 3, -1));
        MarioScript hue = Hub("Demo_purple", Portal("Purple_01", 400), Portal("Purple_02", 800));
        Play.Seconds(1);
        hue.transform.position = new Vector3(800, 0, 0);
        Play.Frames(2);
        // Tab then Return at Purple_02's portal sets hardmode and loads that level, which holds
        // flag_hardmode. The save records Purple_02 with 3 previous pigments.
        Play.Press(KeyCode.Tab);
        Play.Frames(1);
        Play.Press(KeyCode.Return);
        Assert.True(Find("Purple_02").hardmode);
        Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "Purple_02"));
        Assert.NotNull(GameObject.Find("flag_hardmode"));
        var save = SaveScript.Load(Slot0);
        Assert.Equal(("Purple_02", 3), (save.GetWMLevel(), save.GetPreviousPigments()));

        // Loading the hub again puts the player at x 800 and the camera within 1 of it.
        SceneManager.LoadNow("Demo_purple");
        Play.Frames(2);
        Assert.Equal(800, MainScript.m_instance.player.transform.position.x);
        Assert.Equal(800, MainScript.m_instance.mainCamera.transform.position.x, 1);
    }

    [Fact]
    public void Unlocks_ProgressBarAndEachPassedRequirementRevealedInTurn()
    {
        Play.NewWorld("Demo_purple");
        Save(("Purple_01", 5, -1), ("Purple_02", 2, -1));
        MarioScript hue = Hub("Demo_purple", Portal("Purple_01", 300), Portal("Purple_02", 600), Portal("Purple_03", 900));
        var gui = HubGUIHandlerScript.m_instance;
        CameraScript cam = MainScript.m_instance.mainCamera;
        // 5 + 2 = 7 of 40 pigments show as 7/40 with the bar 35 wide, and slot 0 reads back 7
        // previous pigments.
        Assert.Equal(("7/40", 35f), (gui.text_total_pigment.text, gui.image_progress_bar.rectTransform.sizeDelta.x));
        Assert.Equal(7, SaveScript.Load(Slot0).GetPreviousPigments());

        // Each unlocked portal is shown in turn: the camera targets Purple_02's pivot with its
        // name, and the portal is forced open. Then it moves to Purple_03's pivot, then back to
        // the player, after which Purple_02 is no longer forced open.
        Assert.True(Play.Until(() => cam.target == Find("Purple_02").portal_script.GetPivot(), 2.5f));
        Assert.Equal("PURPLE O2", gui.text_unlocked_name.text);
        Play.Seconds(1.1f);
        Assert.True(Find("Purple_02").portal_script.forced_open);
        Assert.True(Play.Until(() => cam.target == Find("Purple_03").portal_script.GetPivot(), 2.5f));
        Assert.Equal("PURPLE O3", gui.text_unlocked_name.text);
        Assert.True(Play.Until(() => cam.target == hue.gameObject, 3.5f));
        Assert.False(Find("Purple_02").portal_script.forced_open);
    }

    [Fact]
    public void HubPause_ThenCrystalTravelsToWorldHub()
    {
        Play.NewWorld("Demo_blue");
        MarioScript hue = Hub("Demo_blue");
        Play.Seconds(2.5f);
        // Escape pauses the hub: time stops, the hub GUI hides and the pause stage shows. A second
        // Escape restores time and the GUI.
        Play.Press(KeyCode.Escape);
        Play.Frames(2);
        Assert.Equal(0, Time.timeScale);
        Assert.False(HubGUIHandlerScript.m_instance.gameObject.activeSelf);
        Assert.True(MainMenuScript.m_instance.stage0_pause.gameObject.activeInHierarchy);
        Play.Press(KeyCode.Escape);
        Play.Frames(2);
        Assert.Equal((1f, true), (Time.timeScale, HubGUIHandlerScript.m_instance.gameObject.activeSelf));

        // The crystal is at x 1200. From x 1180, Return starts the trip, and World_hub must be
        // active within 5 s.
        hue.transform.position = new Vector3(1180, 0, 0);
        Play.Frames(1);
        Play.Press(KeyCode.Return);
        Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "World_hub", 5));
    }

    /// <summary>
    /// Each dial starts on sprite puzzle_0_01 and refers to all three dials and HubMain by # names.
    /// </summary>
    static string Dial(int id, float x) => $$"""
        { "name": "Dial{{id}}", "position": [{{x}}, 0, 0], "components": [ { "type": "MeshRenderer" }, { "type": "tk2dSprite", "spriteName": "puzzle_0_01" },
          { "type": "PuzzlePurpleScript", "id": {{id}}, "p1": "#Dial1", "p2": "#Dial2", "p3": "#Dial3", "hub_main": "#HubMain" } ] }
        """;

    [Fact]
    public void PurplePuzzle_DialsLeverSolvedCodeGivesFivePigmentsAndIsRestored()
    {
        Play.NewWorld("Demo_purple");
        string lever = """{ "name": "Lever", "position": [600, 0, 0], "components": [ { "type": "MeshRenderer" }, { "type": "tk2dSprite" }, { "type": "LeverScript", "p2": "#Dial2" } ] }""";
        MarioScript hue = Hub("Demo_purple", Dial(1, 300), Dial(2, 400), Dial(3, 500), lever);
        var dials = new[] { 1, 2, 3 }.Select(i => GameObject.Find("Dial" + i).GetComponent<PuzzlePurpleScript>()).ToArray();
        // Pull places the player at the lever's x 600 and presses LeftShift, with a frame played
        // before and after.
        void Pull() { hue.transform.position = new Vector3(600, 0, 0); Play.Frames(1); Play.Press(KeyCode.LeftShift); Play.Frames(1); }

        Pull(); // the wrong code
        // With the wrong code the dials stay unlocked, and 2.1 s pass before they are turned.
        Assert.False(dials[1].locked);
        Play.Seconds(2.1f);
        int[] code = { 2, 9, 11 }; // "10", "02", "04"
        // Each dial is turned by standing on it and pressing LeftShift until its index matches the
        // code.
        for (int i = 0; i < 3; i++)
            for (hue.transform.position = dials[i].transform.position; dials[i].index != code[i];) { Play.Press(KeyCode.LeftShift); Play.Frames(1); }
        Assert.Equal("puzzle_0_04", GameObject.Find("Dial3").GetComponent<tk2dSprite>().spriteName);
        Pull();
        // The right code locks every dial. Time is at 0.5 or below two seconds later; 14 s after
        // that there are five pixies, time runs at 1 and the code is saved.
        Assert.True(dials.All(d => d.locked));
        Play.Seconds(2);
        Assert.True(Time.timeScale <= 0.5f);
        Play.Seconds(14);
        Assert.Equal(5, Object.FindObjectsOfType<HubPixieScript>().Length);
        Assert.Equal(1, Time.timeScale);
        var save = SaveScript.Load(Slot0);
        Assert.Equal((2, 9, 11), (save.purple_puzzle_01, save.purple_puzzle_02, save.purple_puzzle_03));

        // Reloading restores the dial indexes from the save, leaves the lever disabled and shows
        // three puzzle flame clones.
        SceneManager.LoadNow("Demo_purple");
        Play.Frames(2);
        Assert.Equal(new[] { 2, 9, 11 }, new[] { 1, 2, 3 }.Select(i => GameObject.Find("Dial" + i).GetComponent<PuzzlePurpleScript>().index));
        Assert.False(GameObject.Find("Lever").GetComponent<LeverScript>().enabled);
        Assert.Equal(3, Object.FindObjectsOfType<ParticleSystem>().Count(p => p.name == "PuzzleFlameParticles(Clone)"));
    }
}
