/*
 * Builds scenes by hand in a test world, steps simulated time and checks two scripted sequences.
 * Intro holds the right arrow from the start and checks that the sleeping player stays at x 0
 * while the camera shake grows. It then checks that the player wakes and runs, and that the
 * wizard's cast leaves both pixies in bubbles. Tutorial checks that the fairy moves along numbered
 * triggers, halts at the stop ones, and catches up when the player runs ahead. It also checks
 * where she is set after the player dies and respawns. Both tests end by checking that the log
 * holds no exception text.
 */
using UnityEngine;
using Xunit;

public class IntroTests
{
    /// <summary>An intro scene: the MainScript object, ground, the player, the intro's timeline object, a blue wizard and two pixies.</summary>
    [Fact]
    public void Intro()
    {
        Play.NewWorld("Purple_Intro");
        // The camera is read through MainScript.m_instance further down, so this object is created
        // before the rest of the scene.
        new GameObject("MainScript").AddComponent<MainScript>();
        // The box is 32 high and centred at y -16, so the ground's top is at y 0, just under the
        // player spawned at y 16.
        Play.Box("Ground", new Vector3(0, -16, 0), new Vector3(4000, 32, 1), MainScript.LAYER_GROUND);
        new GameObject("IntroLevel").AddComponent<IntroLevelScript>();
        var hue = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Hue/HuePrefab"), new Vector3(0, 16, 0), Quaternion.identity)).GetComponent<MarioScript>();
        var anim = hue.GetComponent<tk2dSpriteAnimator>();
        var pixies = new IntroPixieAnimatorScript[2];
        // The two pixies are placed at x 100 and x 150 (100 + 50 * i), both at y 80.
        for (int i = 0; i < 2; i++)
        {
            pixies[i] = new GameObject("IntroPixie", typeof(tk2dSpriteAnimator)).AddComponent<IntroPixieAnimatorScript>();
            pixies[i].transform.position = new Vector3(100 + 50 * i, 80, 0);
        }
        var wizard = new GameObject("BlueWizard", typeof(tk2dSprite), typeof(tk2dSpriteAnimator)).AddComponent<IntroWizardAnimatorScript>();
        wizard.transform.position = new Vector3(300, 80, 0);
        // The projectile is a plain named object; the last checks expect no "Bubble(Clone)" to
        // remain once both pixies are bubbled.
        wizard.projectile = new GameObject("Bubble");
        wizard.pixies_to_bubble = pixies;
        CameraScript cam = MainScript.m_instance.mainCamera;

        // Right is held from the very start, yet x is asserted to stay 0 through 10.1 s, so input
        // has no effect while the player sleeps.
        Input.Hold(KeyCode.RightArrow);
        Play.Seconds(4.9f);
        // Simulated time checkpoints: at 4.9 s there is no shake yet, by 5.1 s shake is 5–7, and
        // by 10.1 s it is 9–11. By 11.1 s the player is awake and blinking, and by 12.1 s he has
        // run past x 50.
        Assert.True(hue.isSleeping && anim.IsPlaying("Sleeping"));
        Assert.Equal(0f, hue.transform.position.x);
        Assert.Equal(0f, cam.shake_intensity);
        Assert.True(pixies[0].GetComponent<tk2dSpriteAnimator>().IsPlaying("PixieFlash"));
        Assert.True(wizard.GetComponent<tk2dSpriteAnimator>().IsPlaying("BlueIdle"));
        Play.Seconds(0.2f);
        Assert.InRange(cam.shake_intensity, 5f, 7f);
        Play.Seconds(5f);
        Assert.InRange(cam.shake_intensity, 9f, 11f);
        Assert.Equal(0f, hue.transform.position.x);
        Play.Seconds(1f);
        Assert.False(hue.isSleeping);
        Assert.True(anim.IsPlaying("Blink"));
        Play.Seconds(1f);
        Assert.True(hue.transform.position.x > 50, "ran " + hue.transform.position.x);

        wizard.GetComponent<tk2dSprite>().scale.z = 2; // the scene's animation turns the wizard to his cast
        // One frame lets the animator react to the changed scale before the cast clip is checked.
        Play.Frames(1);
        Assert.True(wizard.GetComponent<tk2dSpriteAnimator>().IsPlaying("BlueCast"));
        // Both pixies must report a bubble within 2 simulated seconds; two more frames then let
        // the bubble clip start.
        Assert.True(Play.Until(() => pixies[0].bubble && pixies[1].bubble, 2f));
        Play.Frames(2);
        Assert.True(pixies[1].GetComponent<tk2dSpriteAnimator>().IsPlaying("PixieBubble"));
        Assert.Null(GameObject.Find("Bubble(Clone)"));
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }

    /// <summary>Purple_01 as it holds the tutorial: the MainScript object, ground, the player, checkpoint 0, the fairy and her triggers 0..6 (200 px apart, 6 at 1600; 2 and 6 stop, the rest pass).</summary>
    [Fact]
    public void Tutorial()
    {
        Play.NewWorld("Purple_01");
        new GameObject("MainScript").AddComponent<MainScript>();
        Play.Box("Ground", new Vector3(0, -16, 0), new Vector3(4000, 32, 1), MainScript.LAYER_GROUND);
        var hue = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Hue/HuePrefab"), new Vector3(0, 16, 0), Quaternion.identity)).GetComponent<MarioScript>();
        GameObject checkpoint = Play.Box("Checkpoint", new Vector3(700, 16, 0), new Vector3(32, 64, 1), MainScript.LAYER_CHECKPOINT, true);
        checkpoint.AddComponent<MeshRenderer>();
        checkpoint.AddComponent<tk2dSpriteAnimator>();
        checkpoint.AddComponent<CheckpointScript>().checkpointId = 0;
        for (int i = 0; i <= 6; i++)
        {
            // Triggers 0..5 sit at x 0, 200, 400, 600, 800 and 1000, and trigger 6 is moved to
            // 1600. The stop triggers are therefore at x 400 (2) and x 1600 (6).
            GameObject t = Play.Box("TutorialTrigger", new Vector3(i == 6 ? 1600 : 200 * i, 64, 0), new Vector3(16, 16, 1), 0, true);
            t.AddComponent<MeshRenderer>();
            var trigger = t.AddComponent<TutorialTriggerScript>();
            trigger.triggerID = i;
            trigger.triggerType = i == 2 || i == 6 ? TutorialTriggerScript.TYPE_STOP : TutorialTriggerScript.TYPE_PASS;
        }
        Transform fairy = new GameObject("TutorialPixie", typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(TutorialPixieScript)).transform;
        fairy.position = new Vector3(0, 64, 0);

        // The fairy passes the pass triggers at 0 and 200 and must halt exactly at the stop
        // trigger at 400, still there one second later.
        Assert.True(Play.Until(() => fairy.position.x == 400, 5f));
        Play.Seconds(1f);
        Assert.Equal(400f, fairy.position.x);

        Input.Hold(KeyCode.RightArrow);
        // Running past x 900 takes the player over the checkpoint at x 700. Once he stops, the
        // fairy must cover more than 75 units in a quarter second to catch up.
        Assert.True(Play.Until(() => hue.transform.position.x > 900, 4f));
        Input.Release(KeyCode.RightArrow);
        float x = fairy.position.x;
        Play.Seconds(0.25f);
        Assert.True(fairy.position.x - x > 75, "caught up from " + x + " to " + fairy.position.x);

        hue.kill();
        Play.Seconds(0.2f);
        // Within 0.2 s of the death the fairy is at 800. By the time the respawn starts she is at
        // 1600, the last stop trigger, and stays there.
        Assert.Equal(800f, fairy.position.x);
        Assert.True(Play.Until(() => hue.IsRespawning(), 1f));
        Assert.Equal(1600f, fairy.position.x);
        Play.Seconds(1f);
        Assert.Equal(1600f, fairy.position.x);
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }
}
