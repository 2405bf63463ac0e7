/*
 * Checks SaveScript's per-level records and files, and how MainScript loads, selects and writes
 * the save slots. Slot gives a path without an extension; in the editor, Save writes plain XML to
 * .xml, otherwise an encoded .dat. Played builds a save from level ids and normal pigment counts.
 * Xml serializes a save so that two saves compare field for field. Main wakes MainScript beside an
 * inactive player, and Exit replays the active level and leaves it with a set time and pigment
 * count.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SaveTests
{
    /// <summary>
    /// Save and Load add the extension themselves, .xml in the editor and .dat otherwise, as the
    /// file reads below show.
    /// </summary>
    static string Slot(int i) => Path.Combine(Application.dataPath, "save" + i);

    static string Xml(SaveScript s)
    {
        var w = new StringWriter();
        new XmlSerializer(typeof(SaveScript)).Serialize(w, s);
        // Equal strings mean every serialized field matches.
        return w.ToString();
    }

    static SaveScript Played(params (string id, int pigments)[] levels)
    {
        var s = new SaveScript();
        // SetLevel picks the record that the following setters write to.
        foreach (var (id, p) in levels) { s.SetLevel(id); s.SetNormalPigments(p); }
        return s;
    }

    /// <summary>The scene's MainScript object wakes (its managers, the five slots) beside a player not woken here.</summary>
    static MainScript Main()
    {
        var hue = new GameObject("Hue");
        hue.SetActive(false);
        var main = new GameObject("MainScript").AddComponent<MainScript>();
        main.player = hue.AddComponent<MarioScript>();
        return main;
    }

    /// <summary>The active level is played from its start: the player leaves it after `seconds` with `pigments` collected.</summary>
    static MainScript Exit(float seconds, int pigments)
    {
        // Reloading the active scene makes each call a fresh run of the same level.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        var main = Main();
        Play.Seconds(seconds);
        // Pigments are set after the wait, so ExitLevel records them together with the elapsed
        // time.
        main.pixiesCollected = pigments;
        main.player.ExitLevel();
        return main;
    }

    [Fact]
    public void SaveAndLoad_EditorSlotIsPlainXml()
    {
        Play.NewWorld("Purple_01");
        // With isEditor true, Save writes the readable .xml.
        Application.isEditor = true;
        var s = Played(("Purple_01", 3));
        s.Save(Slot(1));
        Assert.Contains("<Level Name=\"Purple_01\">", File.ReadAllText(Slot(1) + ".xml"));
        Assert.Equal(Xml(s), Xml(SaveScript.Load(Slot(1))));
        // A slot that was never saved loads as null.
        Assert.Null(SaveScript.Load(Slot(2)));
    }

    [Fact]
    public void LevelRecords_RiseOnlyAndSumPerWorld()
    {
        var s = Played(("Purple_01", 4), ("Purple_Scroll_01", 5), ("Blue_01", 2), ("Blue_03", 5));
        s.SetLevel("Purple_01");
        // Records only rise: normal 1 under the stored 4 and dust 1 under 3 are dropped, and
        // SetLevel on a known id adds no record.
        s.SetNormalPigments(1);
        s.SetNormalDust(3);
        s.SetNormalDust(1);
        s.SetHardPigments(5);
        Assert.Equal(4, s.Levels.Count);
        Assert.Equal(new[] { 4, 5, 3, 5 }, new[] { s.GetNormalPigments("Purple_01"), s.GetHardPigments("Purple_01"), s.GetNormalDust(), s.GetMostPigments() });
        // An unplayed level reads 0 normal pigments, and a level with no hard run reads -1.
        Assert.Equal(new[] { 0, -1 }, new[] { s.GetNormalPigments("Red_01"), s.GetHardPigments("Blue_01") });
        // Purple demo is 4 + 5 (Purple_01 normal and hard) + 5 (Purple_Scroll_01) = 14; blue demo
        // counts only Blue_01's 2, while the Blue world adds Blue_03's 5 for 7; world names ignore
        // case.
        Assert.Equal(new[] { 14, 2, 14, 7 }, new[] { s.GetDemoPigmentsPurple(), s.GetDemoPigmentsBlue(), s.GetWorldPigments("purple"), s.GetWorldPigments("Blue") });
        s.SavePurplePuzzle(0, 2, 1);
        // The puzzle adds 5, for a total of 19.
        Assert.Equal(19, s.GetWorldPigments("Purple"));
    }

    [Fact]
    public void Slots_LoadSelectAndWriteAtOnce()
    {
        Play.NewWorld("Purple_hub");
        Played(("Blue_02", 4)).Save(Slot(3));
        var main = Main();
        // Slot 5 is past slots 0 to 4, so the second call keeps slot 3 selected.
        main.setSaveHandler(3);
        main.setSaveHandler(5);
        Assert.Same(main.saveHandlers[3], main.saveHandler);
        Assert.Equal(4, main.saveHandler.GetNormalPigments("Blue_02"));
        // These static setters write slot 3 to disk at once, as the reload shows.
        MainScript.SetWorldMapLevel("Purple_02");
        MainScript.SavePurplePuzzle(1, 2, 0);
        MainScript.SetPreviousPigments(9);
        var back = SaveScript.Load(Slot(3));
        Assert.Equal(("Purple_02", 9, 0, -1), (back.GetWMLevel(), back.GetPreviousPigments(), back.purple_puzzle_03, back.GetNormalPigments("Purple_hub")));
    }

    [Fact]
    public void Achievement_AllAllPixAfterALevel()
    {
        Play.NewWorld("Purple_01");
        var save = new SaveScript();
        save.SetLevel("Purple_01");
        save.SetHardPigments(2);
        save.SetLevel("Blue_01");
        save.SetHardPigments(7); // the editor's dev key counts pixies past five
        save.Save(Slot(0));
        var main = Exit(10, 4);
        // 9 hard pigments out of 56 levels × 5 = 280 gives 900 / 280 ≈ 3.214 percent, so the run's
        // normal 4 adds nothing.
        Assert.Equal(9 * 100f / (56 * 5), main.achievementHandler.getAchievementByName("AllAllPix", false, null).percent, 3);
        // The exit also saved Purple_01's normal 4 to slot 0.
        Assert.Equal(4, SaveScript.Load(Slot(0)).GetNormalPigments("Purple_01"));
    }

    [Fact]
    public void Quit_SavesTheSlot()
    {
        Play.NewWorld("Purple_02");
        Main();
        // Quitting saves slot 0, including the current level Purple_02.
        Application.Quit();
        Assert.Contains(SaveScript.Load(Slot(0)).Levels, l => l.id == "Purple_02");
    }

    [Fact]
    public void BuildSlot_IsEncryptedAndLoadsBackEqual()
    {
        Play.NewWorld("Purple_01");
        var s = Played(("Purple_01", 3), ("Blue_01", 5));
        s.SetWMLevel("Purple_01");
        s.SavePurplePuzzle(2, 0, 1);
        s.Feats.Add(new Feat("AllAllPix"));
        s.Save(Slot(4));
        string raw = Encoding.UTF8.GetString(File.ReadAllBytes(Slot(4) + ".dat"));
        // Neither the root element name nor a level id appears in the bytes, and no .xml is
        // written outside the editor.
        Assert.DoesNotContain("SaveData", raw);
        Assert.DoesNotContain("Purple", raw);
        Assert.False(File.Exists(Slot(4) + ".xml"));
        Assert.Equal(Xml(s), Xml(SaveScript.Load(Slot(4))));
    }

    [Fact]
    public void TruncatedSlot_GivesAFreshSlot()
    {
        Play.NewWorld("Purple_hub");
        Played(("Purple_01", 3)).Save(Slot(1));
        byte[] all = File.ReadAllBytes(Slot(1) + ".dat");
        // Half the file is cut off, yet loading it yields a slot equal to a new SaveScript.
        File.WriteAllBytes(Slot(1) + ".dat", all[..(all.Length / 2)]);
        var main = Main();
        Assert.Equal(Xml(new SaveScript()), Xml(main.saveHandlers[1]));
    }

    [Fact]
    public void ThreeLevelsAtFivePigments_ShowTheirShareInTheTitleMenu()
    {
        Play.NewWorld("World_hub");
        // Purple_hub is not counted: 3 × 5 = 15 of 280 pigments is about 5.4 %, shown as 5%.
        Played(("Purple_01", 5), ("Blue_boss", 5), ("Red_alt_04", 5), ("Purple_hub", 5)).Save(Slot(2));
        SceneManager.ScenesFolder = Path.Combine(AppContext.BaseDirectory, "../../../../host/scenes");
        SceneManager.LoadScene("World_hub");
        Play.Frames(30);
        Play.Press(KeyCode.Return);
        Play.Frames(10);
        Play.Press(KeyCode.Return);
        Play.Frames(10);
        // The labels count from 1, so slot 2 shows on text_slot3 and the empty slot 0 on
        // text_slot1.
        Assert.Equal(new[] { "EMPTY", "5%" }, new[] { MainMenuScript.m_instance.text_slot1.text, MainMenuScript.m_instance.text_slot3.text });
    }

    [Fact]
    public void BestTime_MorePigmentsTakeTheNewTime_EqualOnlyAFaster()
    {
        Play.NewWorld("Blue_01");
        // Exits at 10 s with 2, 20 s with 5, 30 s with 5 and 5 s with 4: more pigments replace the
        // time even when slower, equal pigments keep the faster 20, and fewer are ignored.
        Exit(10, 2);
        Assert.Equal(20, Exit(20, 5).saveHandler.GetNormalTime("Blue_01"), 1);
        Exit(30, 5);
        Assert.Equal(20, Exit(5, 4).saveHandler.GetNormalTime("Blue_01"), 1);
    }

    [Fact]
    public void FullSlot_RecordsItsFeatInThatSlotOnly()
    {
        Play.NewWorld("Purple_hub");
        var full = new SaveScript();
        // The first 56 rows of LevelMappingScript.mapping, each at 5 hard pigments, make a full
        // slot.
        for (int i = 0; i < 56; i++) { full.SetLevel(LevelMappingScript.mapping[i, 0]); full.SetHardPigments(5); }
        full.Save(Slot(3));
        var main = Main();
        Assert.Equal(100f, main.GetProfileCompletionPercent(3));
        // Only selecting slot 3 records the feat, once and in that slot, while slot 0 stays
        // without feats.
        Assert.Empty(main.saveHandlers[0].Feats);
        main.setSaveHandler(3);
        Assert.Equal(100f, main.GetAchievement("AllAllPix").percent);
        Assert.Equal("AllAllPix", Assert.Single(main.saveHandlers[3].Feats).id);
    }
}
