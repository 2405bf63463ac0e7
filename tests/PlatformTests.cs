/*
 * Builds level objects one at a time beside the player (lifts, a mine cart, falling spikes, a
 * floor trap, a moving spike block, melting blocks, timed and skull switches with spiked walls, a
 * springboard and decorations). It then advances play through Play and checks positions, animation
 * clips, collider and renderer flags, and the player's death and respawn. Level sets up the scene
 * and plays two frames before any object is added. Thing gives each object its box, mesh renderer,
 * tk2d sprite and animator, then the scripts under test. DieAndRespawn is the shared step after
 * which resets are checked. The ground top is at y 0, and a player standing on it has y 16.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Platforms, traps and switches.</summary>
public class PlatformTests
{
    /// <summary>A level scene: the MainScript object, ground with its top at y 0, and the player standing on it at x.</summary>
    internal static MarioScript Level(float x = 0, float y = 16)
    {
        // Two frames pass before returning, so the scene and player are already running when a
        // caller adds its own objects.
        MarioScript hue = Play.Level("Purple_01", x, y);
        Play.Frames(2);
        return hue;
    }

    /// <summary>An object of the level with a box, a renderer, a sprite with its animator, and the given scripts.</summary>
    static GameObject Thing(string name, Vector3 at, Vector3 size, int layer, bool trigger, params System.Type[] scripts)
    {
        // The trigger flag separates solid objects the player stands on or bumps (lifts, carts,
        // blocks) from contact-only ones (spikes, traps, switches), as the callers below pass it.
        GameObject g = Play.Box(name, at, size, layer, trigger);
        g.AddComponent<MeshRenderer>();
        g.AddComponent<tk2dSprite>();
        g.AddComponent<tk2dSpriteAnimator>();
        // Scripts are added after the renderer, sprite and animator, in the order given, so a
        // ParticleSystem listed before a script already exists on the object when that script is
        // added.
        foreach (System.Type t in scripts) g.AddComponent(t);
        return g;
    }

    /// <summary>
    /// Waits up to two seconds of play for the respawn and fails the calling test if it never
    /// comes; callers then check what reset with it.
    /// </summary>
    static void DieAndRespawn(MarioScript hue)
    {
        hue.kill();
        Assert.True(Play.Until(() => hue.IsRespawning(), 2));
    }

    [Fact]
    public void Lift_CarriesThePlayerUpAndResetsOnRespawn()
    {
        // The lift's top is at 108 (centre 100 plus half its height of 16), so the player dropped
        // at y 130 lands on it.
        MarioScript hue = Level(300, 130);
        GameObject lift = Thing("Lift", new Vector3(300, 100, 0), new Vector3(32, 16, 1), MainScript.LAYER_GROUND, false, typeof(LiftScript));
        Play.Seconds(3.5f);
        // Standing on the lift makes the player its child, which is how the player rides it
        // upward.
        Assert.Equal(lift.transform, hue.transform.parent);
        Assert.InRange(lift.transform.position.y, 260, 262);
        // The 24 units are the lift's half-height of 8 plus the 16 between the player's origin and
        // feet, held to three decimals while both rise.
        Assert.Equal(lift.transform.position.y + 24, hue.transform.position.y, 3);

        DieAndRespawn(hue);
        // Respawn puts the lift back at its exact start height.
        Assert.Equal(100, lift.transform.position.y);

        // a lift to the right stops at a wall 16 units past its right edge
        Level(300, 130);
        lift = Thing("Lift", new Vector3(300, 100, 0), new Vector3(32, 16, 1), MainScript.LAYER_GROUND, false, typeof(LiftScript));
        // Set before any further frame is played, so this lift runs sideways.
        lift.GetComponent<LiftScript>().moveHorz = true;
        // The wall spans x 332 to 364, while the lift's right edge starts at 316, 16 short of it.
        Play.Box("Wall", new Vector3(348, 200, 0), new Vector3(32, 400, 1), MainScript.LAYER_GROUND);
        Play.Seconds(3);
        // A centre of 316 puts the right edge (316 + 16) against the wall's left face at 332,
        // where the lift stops.
        Assert.InRange(lift.transform.position.x, 314, 316);
    }

    [Fact]
    public void MineCart_RunsToTheWallAndBackWithThePlayer_ResetsOnRespawn()
    {
        // The cart's top is at 16 (centre 8, height 16), so the player at y 40 falls onto it.
        MarioScript hue = Level(0, 40);
        GameObject cart = Thing("Minecart", new Vector3(0, 8, 0), new Vector3(32, 16, 1), MainScript.LAYER_GROUND, false, typeof(MineCartScript));
        // The wall's left face is at 600, in the cart's path to the right.
        Play.Box("Wall", new Vector3(616, 100, 0), new Vector3(32, 200, 1), MainScript.LAYER_GROUND);
        // The condition is an exact equality, so the cart must be seen at x 565 itself, where it
        // turns; at that moment it must still carry the player as its child with onMineCart set.
        Assert.True(Play.Until(() => cart.transform.position.x == 565, 8));
        Assert.Equal(cart.transform, hue.transform.parent);
        Assert.True(hue.onMineCart);
        Play.Seconds(1);
        // One second later it has run back left below 560, which shows the return trip.
        Assert.True(cart.transform.position.x < 560);

        DieAndRespawn(hue);
        Assert.Equal(0, cart.transform.position.x);
        // Respawn restores both the start x of 0 and status 0.
        Assert.Equal(0, cart.GetComponent<MineCartScript>().status);
    }

    [Fact]
    public void FallingSpike_WarnsFallsKillsAndComesBack()
    {
        MarioScript hue = Level();
        // The spike spans x 0 to 24, straight above the player, as a trigger on the death layer.
        GameObject spike = Thing("FallingSpike", new Vector3(12, 200, 0), new Vector3(24, 32, 1), MainScript.LAYER_DEATH, true, typeof(FallingSpikeScript));
        var anim = spike.GetComponent<tk2dSpriteAnimator>();
        // The Warning clip must start within 0.1 s of the spike appearing.
        Assert.True(Play.Until(() => anim.IsPlaying("Warning"), 0.1f));
        Play.Seconds(0.25f);
        // The spike is still at its start height 0.25 s later, so the warning comes before the
        // fall.
        Assert.Equal(200, spike.transform.position.y);
        Assert.True(Play.Until(() => hue.IsDead(), 4));
        Assert.True(Play.Until(() => anim.IsPlaying("Ground"), 1));
        // A resting centre of 16 is half its height of 32 above the ground top at 0.
        Assert.Equal(16, spike.transform.position.y, 3);
        Assert.True(Play.Until(() => anim.IsPlaying("Respawn"), 1));
        // The Respawn clip comes with the spike back at its start height of 200.
        Assert.Equal(200, spike.transform.position.y);

        // over the ground's left end (x -4000): its left ray misses, its right one finds the player, then the ground
        hue = Level(-3990);
        spike = Thing("FallingSpike", new Vector3(-3994, 200, 0), new Vector3(24, 32, 1), MainScript.LAYER_DEATH, true, typeof(FallingSpikeScript));
        spike.GetComponent<FallingSpikeScript>().collidesWithOneWayPlatforms = true;
        Assert.True(Play.Until(() => hue.IsDead(), 4));
        Assert.True(Play.Until(() => spike.GetComponent<tk2dSpriteAnimator>().IsPlaying("Ground"), 1));
        Assert.Equal(16, spike.transform.position.y, 3);
        // The missing left-ray hit must not leave an exception in the log.
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }

    [Fact]
    public void FloorTrap_TriggersKillsAndRetracts()
    {
        MarioScript hue = Level();
        // The trap spans x 4 to 36 as a trigger on the default layer, beside the player standing
        // at x 0.
        GameObject trap = Thing("FloorTrapUp", new Vector3(20, 16, 0), new Vector3(32, 32, 1), MainScript.LAYER_DEFAULT, true, typeof(FloorTrapScript));
        var anim = trap.GetComponent<tk2dSpriteAnimator>();
        // The player is alive after 0.3 s and dead within the next 0.3 s, so the trap kills only
        // after a delay.
        Play.Seconds(0.3f);
        Assert.False(hue.IsDead());
        Assert.True(Play.Until(() => hue.IsDead(), 0.3f));
        // By the time the player is dead, the trap already plays UpReset.
        Assert.True(anim.IsPlaying("UpReset"));
    }

    [Fact]
    public void MovingSpikeBlock_SlidesKillsAndResetsOnRespawn()
    {
        MarioScript hue = Level();
        GameObject block = Thing("MovingSpikeBlock", new Vector3(200, 16, 0), new Vector3(32, 32, 1), MainScript.LAYER_DEATH, true, typeof(MovingSpikeBlockScript));
        var slide = block.GetComponent<MovingSpikeBlockScript>();
        // Six tiles to the left at 96 units per second, so after one second the block is near 200
        // − 96 = 104.
        slide.tileDistance = new Vector2(-6, 0);
        slide.speed = 96;
        Play.Seconds(1);
        Assert.InRange(block.transform.position.x, 102, 106);
        // The block keeps sliding toward the player at x 0 and kills within 1.5 s more.
        Assert.True(Play.Until(() => hue.IsDead(), 1.5f));
        DieAndRespawn(hue);
        // Respawn returns the block to near its start x of 200.
        Assert.InRange(block.transform.position.x, 198, 200);
    }

    [Fact]
    public void MeltingBlocks_MeltTogetherWhenTouched_AndComeBackAfterTheirTime()
    {
        // The player at y 140 falls onto block a, whose top is at 116; block b, 200 units away, is
        // never touched.
        MarioScript hue = Level(0, 140);
        MeltingScript a = Block(new Vector3(0, 100, 0)), b = Block(new Vector3(200, 100, 0));
        // Both melt because Block gives them the same meltSetID.
        Assert.True(Play.Until(() => a.melting && b.melting, 1));
        // B's collider turning off shows that the untouched block melts fully as well.
        Assert.True(Play.Until(() => !b.GetComponent<Collider>().enabled, 1));
        // With block a gone, the player drops to the ground and stands at 16.
        Assert.True(Play.Until(() => hue.transform.position.y == 16, 1));
        Play.Seconds(2.5f);
        // Both renderers are off 2.5 s later.
        Assert.False(a.GetComponent<Renderer>().enabled || b.GetComponent<Renderer>().enabled);
        // Both blocks start respawning within six more seconds, with a's collider and b's renderer
        // back on.
        Assert.True(Play.Until(() => a.respawning && b.respawning, 6));
        Assert.True(a.GetComponent<Collider>().enabled && b.GetComponent<Renderer>().enabled);
        // When finished, a's script disables itself with Idle playing.
        Assert.True(Play.Until(() => !a.enabled && a.GetComponent<tk2dSpriteAnimator>().IsPlaying("Idle"), 1));
    }

    static MeltingScript Block(Vector3 at)
    {
        GameObject g = Thing("FadingBlock", at, new Vector3(32, 32, 1), MainScript.LAYER_GROUND, false, typeof(MeltingScript));
        var m = g.GetComponent<MeltingScript>();
        // Blocks with an equal meltSetID melt together.
        m.meltSetID = 1;
        // With dontRespawn false, the block comes back after melting.
        m.dontRespawn = false;
        return m;
    }

    [Fact]
    public void TimedSwitch_RaisesItsWallsWhichLowerAfterTheirTime_ThenReArms()
    {
        MarioScript hue = Level();
        // The link template is placed far off at (2000, 2000), away from where play happens.
        GameObject template = Thing("SpikedWallLink", new Vector3(2000, 2000, 0), new Vector3(32, 32, 1), MainScript.LAYER_DEATH, true, typeof(SpikedWallLinkScript));
        SpikedWallScript wall = Thing("SpikedWall", new Vector3(300, 112, 0), new Vector3(32, 32, 1), MainScript.LAYER_DEATH, true, typeof(SpikedWallScript)).GetComponent<SpikedWallScript>();
        wall.link = template.GetComponent<SpikedWallLinkScript>();
        // Only this wall gets set 2; the second wall keeps its default set, so the switch must
        // leave it down.
        wall.wallSetId = 2;
        Thing("SpikedWall", new Vector3(600, 112, 0), new Vector3(32, 32, 1), MainScript.LAYER_DEATH, true, typeof(SpikedWallScript)).GetComponent<SpikedWallScript>().link = wall.link;
        GameObject button = Thing("TimedSwitch", new Vector3(0, 16, 0), new Vector3(16, 16, 1), MainScript.LAYER_CHECKPOINT, true, typeof(TimedSwitchScript));
        // A relatedWallId of 2 ties the switch to the first wall only.
        button.GetComponent<TimedSwitchScript>().relatedWallId = 2;
        // The switch sits under the player at x 0, so one frame presses it: set 2 starts raising,
        // the other wall stays down and the switch's collider turns off.
        Play.Frames(1);
        Assert.Equal(SpikedWallScript.RAISING, wall.status);
        Assert.Equal(SpikedWallScript.DOWN, ((SpikedWallScript)MainScript.m_instance.spikeWalls[1]).status);
        Assert.False(button.GetComponent<Collider>().enabled);

        Assert.True(Play.Until(() => wall.status == SpikedWallScript.RISEN, 3));
        // At full height, only the first of the four links has its collider enabled.
        Assert.Equal(new[] { true, false, false, false }, wall.links.Select(l => l.GetComponent<Collider>().enabled));
        // The wall is still risen after 2.9 s more, then down within three more seconds.
        Play.Seconds(2.9f);
        Assert.Equal(SpikedWallScript.RISEN, wall.status);
        Assert.True(Play.Until(() => wall.status == SpikedWallScript.DOWN, 3));
        // Lowered, the fourth link rests at the wall's x and at ground level, y 16.
        Assert.Equal(new Vector3(300, 16, 0), wall.links[3].transform.position);
        // With its walls down, the switch can be pressed again and shows TimerActive.
        Assert.True(button.GetComponent<Collider>().enabled);
        Assert.True(button.GetComponent<tk2dSpriteAnimator>().IsPlaying("TimerActive"));
        Play.Frames(1);
        Assert.Equal(SpikedWallScript.RAISING, wall.status); // re-armed under the player, who still stands on it
    }

    [Fact]
    public void SkullSwitch_LowersItsWallsAndKillsItsSkulls_WallsRiseWhenThePlayerDies()
    {
        MarioScript hue = Level();
        GameObject template = Thing("SpikedWallLink", new Vector3(2000, 2000, 0), new Vector3(32, 32, 1), MainScript.LAYER_DEATH, true, typeof(SpikedWallLinkScriptSkulls));
        var wall = Thing("SpikedWall", new Vector3(300, 112, 0), new Vector3(32, 32, 1), MainScript.LAYER_DEATH, true, typeof(SpikedWallScriptSkulls)).GetComponent<SpikedWallScriptSkulls>();
        wall.link = template.GetComponent<SpikedWallLinkScriptSkulls>();
        wall.wallSetId = 3;
        // The chaser on wall set 3 is the skull that the switch should hide.
        var skull = Thing("Chaser", new Vector3(1000, 300, 0), new Vector3(16, 16, 1), MainScript.LAYER_DEATH, true, typeof(ParticleSystem), typeof(ChaserScript)).GetComponent<ChaserScript>();
        // One ParticleSystem serves as vanish and as both particle fields.
        skull.vanish = skull.particles1 = skull.particles2 = skull.GetComponent<ParticleSystem>();
        skull.wallSetId = 3;
        // Both switches stand at x 60: one is tied to wall set 3 with hasWall, the other to set 4
        // without a wall.
        TimedSwitchScriptSkulls withWall = SkullSwitch(3, true), withoutWall = SkullSwitch(4, false);
        Play.Frames(1);
        // Skull walls start risen, the reverse of the timed-switch walls above.
        Assert.Equal(SpikedWallScriptSkulls.RISEN, wall.status);

        Input.Hold(KeyCode.RightArrow);
        // Walking right reaches x 60, and both switches hide their renderers.
        Assert.True(Play.Until(() => !withWall.GetComponent<Renderer>().enabled && !withoutWall.GetComponent<Renderer>().enabled, 1));
        Input.Release(KeyCode.RightArrow);
        // The press starts lowering wall set 3.
        Assert.Equal(SpikedWallScriptSkulls.LOWERING, wall.status);
        Play.Frames(1);
        // A frame later, the skull on set 3 is hidden.
        Assert.False(skull.GetComponent<Renderer>().enabled);
        Assert.True(Play.Until(() => wall.status == SpikedWallScriptSkulls.DOWN, 4));
        // Lowered, the wall's fourth link rests at ground level, y 16.
        Assert.Equal(16, wall.links[3].transform.position.y);
        // The switch with a wall stays hidden while its wall is down.
        Assert.False(withWall.GetComponent<Renderer>().enabled);

        hue.kill();
        // Kill starts raising the wall at once, before any frame is played.
        Assert.Equal(SpikedWallScriptSkulls.RAISING, wall.status);
        Assert.True(Play.Until(() => hue.IsRespawning(), 1));
        Play.Frames(1);
        // One frame after respawn, the switch without a wall is shown and can be pressed again.
        Assert.True(withoutWall.GetComponent<Renderer>().enabled && withoutWall.GetComponent<Collider>().enabled);
        Assert.True(Play.Until(() => wall.status == SpikedWallScriptSkulls.RISEN, 2));
        Play.Frames(2);
        // The switch with a wall returns only after its wall has risen, two frames later.
        Assert.True(withWall.GetComponent<Renderer>().enabled);
    }

    static TimedSwitchScriptSkulls SkullSwitch(int wallId, bool hasWall)
    {
        var s = Thing("TimedSwitchSkulls", new Vector3(60, 16, 0), new Vector3(16, 16, 1), MainScript.LAYER_CHECKPOINT, true, typeof(ParticleSystem), typeof(TimedSwitchScriptSkulls)).GetComponent<TimedSwitchScriptSkulls>();
        s.vanish = s.GetComponent<ParticleSystem>();
        s.relatedWallId = wallId;
        s.hasWall = hasWall;
        return s;
    }

    [Fact]
    public void Springboard_LaunchesThePlayerWithItsSpringVal()
    {
        MarioScript hue = Level();
        // The springboard's top is at 16, level with the ground, and springVal 1000 sets the
        // launch.
        GameObject spring = Thing("Springboard", new Vector3(60, 8, 0), new Vector3(32, 16, 1), MainScript.LAYER_CHECKPOINT, true, typeof(SpringboardScript));
        spring.GetComponent<SpringboardScript>().springVal = 1000;
        Play.Frames(1);
        // After one frame it idles with SpringIdle.
        Assert.True(spring.GetComponent<tk2dSpriteAnimator>().IsPlaying("SpringIdle"));
        Input.Hold(KeyCode.RightArrow);
        // Walking right onto it plays Spring.
        Assert.True(Play.Until(() => spring.GetComponent<tk2dSpriteAnimator>().IsPlaying("Spring"), 1));
        Input.Release(KeyCode.RightArrow);
        float top = 0;
        // The peak is tracked over 90 frames; 1000² / 11400 ≈ 87.7 lands inside the range asserted
        // below.
        for (int i = 0; i < 90; i++) { Play.Frames(1); top = Mathf.Max(top, hue.transform.position.y); }
        // jump not held: 1000² / (4 × 950 × 3) above the feet's start
        Assert.InRange(top, 16 + 87, 16 + 88.5f);
    }

    [Fact]
    public void Decorations_TurnFadeAndSnap()
    {
        // A world with no level objects, so the decorations run on their own.
        Play.NewWorld("Purple_01");
        var exit = new GameObject("Exit").AddComponent<ExitScript>();
        var slow = new GameObject("Slow").AddComponent<SlowRotateScript>();
        slow.speed = 90;
        var spin = new GameObject("Spin").AddComponent<RotateScript>();
        var cloud = new GameObject("Cloud");
        cloud.AddComponent<tk2dSprite>();
        var fader = cloud.AddComponent<CloudFaderScript>();
        fader.start_rotation = 45;
        var round = new GameObject("Round").AddComponent<RounderScript>();
        // Mathf.Round sends halves to the even value, so (10.4, -3.6, 0.5) snaps to (10, -4, 0).
        round.transform.position = new Vector3(10.4f, -3.6f, 0.5f);

        Play.Frames(60);
        Assert.Equal(330, exit.transform.eulerAngles.z, 1);
        Assert.Equal(90, slow.transform.eulerAngles.z, 1);
        // The spin is allowed 196 degrees ± 22.5 %, plus 2 degrees either way.
        Assert.InRange(spin.transform.eulerAngles.z, 196 * 0.775f - 2, 196 * 1.225f + 2);
        // The cloud keeps its start_rotation of 45.
        Assert.Equal(45, cloud.transform.eulerAngles.z, 1);
        Assert.Equal(new Vector3(10, -4, 0), round.transform.position);
        // The rounder snaps once and then disables itself.
        Assert.False(round.enabled);
        // Low starts at 1 and high at 0, so the first sample sets both; over 30 frames, alpha must
        // dip to 0.25 or below and rise to 0.75 or above, showing a fade out and in.
        float low = 1, high = 0;
        for (int i = 0; i < 30; i++)
        {
            Play.Frames(1);
            float a = cloud.GetComponent<tk2dSprite>().color.a;
            low = Mathf.Min(low, a);
            high = Mathf.Max(high, a);
        }
        Assert.InRange(low, 0f, 0.25f);
        Assert.InRange(high, 0.75f, 1.1f);
    }
}
