/*
 * Adds pixies, a checkpoint, dust and an exit portal to levels started by Play.Level, moves the
 * player with the right arrow, and checks the results. The checks cover MainScript's counters,
 * GUIHandler's HUD, the "save0" file under the data folder, the outro panel and the scene loaded
 * afterwards. Placed builds every trigger object, and Pixie and Portal set up the two kinds the
 * levels need. Saved reads back one level's record.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelFinishTests
{
    /// <summary>A scene object with a trigger box, a renderer and the given script.</summary>
    static T Placed<T>(string name, float x, int layer, float size) where T : MonoBehaviour
    {
        // The renderer, sprite and animator are added before T, so they already exist when T is
        // attached.
        GameObject g = Play.Box(name, new Vector3(x, 16, 0), new Vector3(size, size, 1), layer, true);
        g.AddComponent<MeshRenderer>();
        g.AddComponent<tk2dSprite>();
        g.AddComponent<tk2dSpriteAnimator>();
        return g.AddComponent<T>();
    }

    static PixieScript Pixie(float x, int checkpoint)
    {
        // A 16-unit pixie tied to the checkpoint with the given id. The gui_id of 1 is why the
        // tests check gui.pixie_1.
        PixieScript p = Placed<PixieScript>("Pixie", x, MainScript.LAYER_PIXIES, 16);
        p.needsCheckpointId = checkpoint;
        p.gui_id = 1;
        return p;
    }

    /// <summary>The exit portal, its pivot level with the player.</summary>
    static PortalScript Portal(float x)
    {
        // The prefab is placed at y -112; its tag marks it as the exit portal.
        var g = (GameObject)Object.Instantiate(Resources.Load("Prefabs/PortalPrefab"), new Vector3(x, -112, 0), Quaternion.identity);
        g.tag = "ExitPortal";
        return g.GetComponent<PortalScript>();
    }

    /// <summary>
    /// Single throws unless the save holds exactly one record for the level.
    /// </summary>
    static Level Saved(string level) => SaveScript.Load(Path.Combine(Application.dataPath, "save0")).Levels.Single(l => l.id == level);

    [Fact]
    public void Pigments_PendingBankedAtTheirCheckpointLostOnDeath()
    {
        MarioScript hue = Play.Level("Purple_02");
        PixieScript pixie = Pixie(200, 1);
        CheckpointScript checkpoint = Placed<CheckpointScript>("Checkpoint", 400, MainScript.LAYER_CHECKPOINT, 32);
        checkpoint.checkpointId = 1;
        Portal(1000);
        GUIHandler gui = GUIHandler.m_instance;
        Input.Hold(KeyCode.RightArrow);
        // Passing x 200 makes the pixie pending, and two frames later the HUD slot shows it. The
        // pixie then moves to the checkpoint at x 400 and waits there in state 3.
        Assert.True(Play.Until(() => MainScript.m_instance.pixiesPending == 1, 1f));
        Input.Release(KeyCode.RightArrow);
        Play.Frames(2);
        Assert.Equal(gui.pixie_enabled, gui.pixie_1.sprite);
        Assert.True(Play.Until(() => pixie.state == 3, 8f));
        Assert.Equal(400f, pixie.transform.position.x);

        hue.kill();
        Assert.True(Play.Until(() => hue.IsRespawning(), 1f));
        // After death every counter and the pixie's state are back to 0, and the pixie returns to
        // x 200 with its HUD slot disabled.
        Assert.Equal((0, 0, 0), (pixie.state, MainScript.m_instance.pixiesPending, MainScript.m_instance.pixiesCollected));
        Assert.Equal(200f, pixie.transform.position.x);
        Assert.Equal(gui.pixie_disabled, gui.pixie_1.sprite);

        Input.Hold(KeyCode.RightArrow);
        Assert.True(Play.Until(() => hue.transform.position.x > 400, 2f));
        Input.Release(KeyCode.RightArrow);
        // Running past the checkpoint banks it: collected 1, pending 0, pixie state 4. The pixie
        // object is then destroyed, and its HUD slot ends white and enabled with no root-level
        // collection effect left.
        Assert.Equal((1, 0, 4), (MainScript.m_instance.pixiesCollected, MainScript.m_instance.pixiesPending, pixie.state));
        Assert.True(Play.Until(() => !pixie, 5f));
        Play.Seconds(3);
        Assert.Equal((Color.white, gui.pixie_enabled), (gui.pixie_1.color, gui.pixie_1.sprite));
        Assert.DoesNotContain(World.Objects, g => g.name == "PixieCollectionPrefab(Clone)" && g.transform.parent == null);
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }

    [Fact]
    public void DustLevel_CountsDustAndTheLastEndsTheLevel()
    {
        Play.Level("Purple_alt_01");
        // Two dust pieces at x 150 and x 300 on the pixie layer. The first shows the count "1",
        // and the second, being the last, opens the outro within two frames and saves normal_dust
        // 2.
        Placed<DustScript>("Dust", 150, MainScript.LAYER_PIXIES, 8);
        Placed<DustScript>("Dust", 300, MainScript.LAYER_PIXIES, 8);
        GUIHandler gui = GUIHandler.m_instance;
        Input.Hold(KeyCode.RightArrow);
        Assert.True(Play.Until(() => MainScript.m_instance.dust_collected == 1, 1f));
        Play.Frames(1);
        Assert.True(gui.dust_count.enabled);
        Assert.Equal("1", gui.dust_count.text);
        Assert.True(Play.Until(() => MainScript.m_instance.dust_collected == 2, 1f));
        Play.Frames(2);
        Assert.True(gui.outro_panel.gameObject.activeSelf);
        Assert.Equal(2, Saved("Purple_alt_01").normal_dust);
    }

    [Fact]
    public void HardDustLevel_TimerShowsTheLimitAndTheLevelEndsThere()
    {
        Play.Level("Purple_alt_01");
        // An object with this name puts the level in hard mode with a 2-second limit. The timer
        // reads "01.0 \n/ 02.0" after 1.05 s and stops at "02.0" after 2.55 s.
        new GameObject("flag_hardmode");
        MainScript.m_instance.dustHardTimeLimit = 2;
        Placed<DustScript>("Dust", 600, MainScript.LAYER_PIXIES, 8);
        GUIHandler gui = GUIHandler.m_instance;
        Play.Seconds(1.05f);
        Assert.Equal(("01.0 \n/ 02.0", "HARD"), (gui.text_timer.text, gui.level_mode.text));
        Play.Seconds(1.5f);
        Assert.Equal("02.0 \n/ 02.0", gui.text_timer.text);
        Assert.True(Play.Until(() => gui.outro_panel.gameObject.activeSelf, 2f));
        Level saved = Saved("Purple_alt_01");
        // The dust at x 600 is never reached, so the run ends on the limit. The save records
        // hard_dust 0 and hard_time 3–3.6, and normal_dust stays -1 for the mode not played.
        Assert.Equal((0, -1), (saved.hard_dust, saved.normal_dust));
        Assert.InRange(saved.hard_time, 3f, 3.6f);
    }

    [Fact]
    public void Exit_PortalOpensNearAndRecordsTheRun()
    {
        MarioScript hue = Play.Level("Purple_02");
        Pixie(200, 1);
        PortalScript portal = Portal(600);
        Play.Frames(2);
        // The portal pivot's first child sits 8 units out while the player is far. It is still 8
        // right when the player passes x 460, and more than 12 ten frames later.
        Transform shard = portal.GetPivot().transform.GetChild(0);
        Assert.Equal(8f, shard.localPosition.magnitude, 3);
        Input.Hold(KeyCode.RightArrow);
        Assert.True(Play.Until(() => hue.transform.position.x > 460, 2f));
        Assert.Equal(8f, shard.localPosition.magnitude, 3);
        Play.Frames(10);
        Assert.True(shard.localPosition.magnitude > 12);
        // Reaching the portal counts the pixie and writes the save at once. The save holds
        // normal_pigments 1, hard_pigments -1, normal_dust 0, and normal_time equal to
        // timeSinceLevelLoad to 3 decimals.
        Assert.True(Play.Until(() => MainScript.m_instance.pixiesCollected == 1, 1f));
        float time = Time.timeSinceLevelLoad;
        Level saved = Saved("Purple_02");
        Assert.Equal((1, -1, 0), (saved.normal_pigments, saved.hard_pigments, saved.normal_dust));
        Assert.Equal(time, saved.normal_time, 3);
        Play.Frames(1);
        Assert.True(GUIHandler.m_instance.image_floppy_top.enabled);
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }

    [Fact]
    public void ScoreScreen_ShowsTheTimeAndPigmentsThenTheHubLoads()
    {
        // The player starts at x 560, 40 short of the portal at 600, so the level ends with no
        // input.
        Play.Level("Purple_02", 560);
        Portal(600);
        GUIHandler gui = GUIHandler.m_instance;
        var outro = gui.outro_panel.GetComponent<PigmentNS.GUIOutroHandler>();
        Play.Frames(2);
        // With 2 collected, the outro shows the first two of its five pigment icons lit and a time
        // of "00:00.8".
        MainScript.m_instance.pixiesCollected = 2;
        Assert.True(Play.Until(() => gui.outro_panel.gameObject.activeSelf, 2f));
        Assert.Equal("00:00.8", outro.text_time.text);
        Assert.Equal(new[] { true, true, false, false, false }, outro.pigments.Select(p => p.sprite == gui.pixie_enabled));
        // The outro stays at least 2.9 s and closes within 0.2 s more. The HUD canvas then
        // switches off, and Demo_purple loads roughly 2 s later.
        Play.Seconds(2.9f);
        Assert.True(gui.outro_panel.gameObject.activeSelf);
        Assert.True(Play.Until(() => !gui.outro_panel.gameObject.activeSelf, 0.2f));
        Play.Frames(1);
        Assert.False(gui.canvas.enabled);
        Play.Seconds(1.9f);
        Assert.Equal("Purple_02", SceneManager.GetActiveScene().name);
        Play.Seconds(0.2f);
        Assert.Equal("Demo_purple", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Hud_TimerTitleTutorialAndSaveIcon()
    {
        // Purple_01 has no time limit, so the timer shows only "01.0" and the mode text is empty.
        // The jump tutorial shows the default Space icon.
        Play.Level("Purple_01", 1500);
        GUIHandler gui = GUIHandler.m_instance;
        Play.Seconds(1.05f);
        Assert.Equal(("01.0", "PURPLE 01", ""), (gui.text_timer.text, gui.level_name.text, gui.level_mode.text));
        Assert.Equal("JUMP", gui.text_instruction.text);
        Assert.EndsWith("_Space", gui.image_instruction_jump.sprite.name);
        Assert.Equal(Color.white, gui.image_instruction_jump.color);
        Play.Seconds(2.45f);
        // By 3.5 s the level name has faded to half alpha.
        Assert.Equal(0.5f, gui.level_name.color.a, 1);
        Assert.False(gui.image_floppy_top.enabled);
        // Saving shows the floppy icon on the next frame, and it is hidden again after 2 s.
        MainScript.Save();
        Play.Frames(1);
        Assert.True(gui.image_floppy_top.enabled);
        Play.Seconds(2);
        Assert.False(gui.image_floppy_top.enabled);
    }
}
