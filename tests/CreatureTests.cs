/*
 * Drives each creature script through a level scene that is written to a JSON file. Level writes
 * the file, loads it and places the player, and the string builders compose the object entries it
 * takes. Each test advances time with Play.Frames, Play.Seconds or Play.Until, then checks
 * positions, clips, flags and spawned clones, found by name or among the children of
 * MarioScript.junk. Each Level call loads a new scene, so objects fetched before a second call
 * have to be fetched again.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Creatures and their shots, each in a level scene: ground on layer Ground (top at y 0), the
/// MainScript object, the player "Hue" and the creature's objects from the scene file the test writes.</summary>
public class CreatureTests
{
    /// <summary>A level scene (Play.Level) whose file holds the given objects, with the player at (hueX, hueY).</summary>
    static MarioScript Level(string objects, int hueX = 0, int hueY = 16)
    {
        // The objects string goes straight into the JSON array, so callers passing several entries
        // must join them with commas themselves.
        string dir = Play.NewWorld("Purple_01");
        File.WriteAllText(Path.Combine(dir, "Purple_01.json"), "{ \"objects\": [ " + objects + " ] }");
        // The scene is loaded from the folder just written before Play.Level is asked for it with
        // fresh: false; only after that is the player moved.
        SceneManager.ScenesFolder = dir;
        SceneManager.LoadNow("Purple_01");
        MarioScript hue = Play.Level("Purple_01", fresh: false);
        // Moving the player after the load overrides the scene's placement. Tests that keep the
        // player away from a creature pass a far hueX such as 600 or -600.
        hue.transform.position = new Vector3(hueX, hueY, 0);
        return hue;
    }

    /// <summary>A creature as a scene holds it: renderer, sprite, animator (with the given clips) and its script.</summary>
    static string Creature(string name, int x, int y, string script, string animator = "", string more = "") => $$"""
        { "name": "{{name}}", "position": [{{x}}, {{y}}, 0], {{more}}
          "components": [ { "type": "MeshRenderer" }, { "type": "tk2dSprite" }, { "type": "tk2dSpriteAnimator" {{animator}} }, {{script}} ] }
        """;

    /// <summary>
    /// In Creature the animator text lands right after the animator's type pair, and the more text
    /// lands right before components. So the first must begin with a comma and the second must end
    /// with one, as Clips and every more string here do.
    /// </summary>
    const string Loop = "\"wrapMode\": \"Loop\"";
    /// <summary>The animator's looping clips (others are one-shot placeholders).</summary>
    static string Clips(params string[] loops) => ", \"clips\": [ " + string.Join(", ", loops.Select(c => "{ \"name\": \"" + c + "\", " + Loop + " }")) + " ]";

    /// <summary>
    /// The statue stands at height 96 with fireRate 100, and startClip names its default clip. Idle
    /// and Awake loop, while Attack has four frames, the third with triggerEvent set. The child
    /// Fire carries a ParticleSystem.
    /// </summary>
    static string Statue(string name, int x, string startClip) => Creature(name, x, 96,
        """{ "type": "StatueScript", "fireRate": 100, "bullet": "@Prefabs/Creatures/BulletPrefab" }""",
        $$""", "DefaultClipName": "{{startClip}}", "playAutomatically": true, "clips": [ { "name": "Idle", {{Loop}} }, { "name": "Awake", {{Loop}} },"""
        + """ { "name": "Attack", "frames": [ {}, {}, { "triggerEvent": true }, {} ] } ]""",
        """ "children": [ { "name": "Fire", "components": [ { "type": "ParticleSystem" } ] } ], """);

    /// <summary>
    /// GameObject.Find returns null when no object has the name, and the Play.Until conditions
    /// below rely on that.
    /// </summary>
    static GameObject Find(string name) => GameObject.Find(name);
    /// <summary>
    /// Spawned copies carry the (Clone) suffix. Scanning every Transform returns all copies of a
    /// prefab, where GameObject.Find would give only one.
    /// </summary>
    static GameObject[] Clones(string name) => Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name + "(Clone)").ToArray();

    [Fact]
    public void Statue_WakesOnThePlayerInSightAndItsBulletMeltsTheBlockItHits()
    {
        // The statue sits at (160, 96) and the player at (0, 16). The 64 x 32 Ground-layer block
        // centred at (0, -16) spans y -32 to 0, right under the player.
        MarioScript hue = Level(Statue("Statue", 160, "Idle") + "," + """
            { "name": "DestructBlock", "layer": "Ground", "position": [0, -16, 0], "components": [ { "type": "BoxCollider", "size": [64, 32, 1] },
              { "type": "MeshRenderer" }, { "type": "tk2dSpriteAnimator" }, { "type": "MeltingScript", "isDestroBlock": true } ] }
            """);
        var statue = Find("Statue").GetComponent<tk2dSpriteAnimator>();
        var block = Find("DestructBlock").GetComponent<MeltingScript>();

        // Play.Until reports whether its condition came true in time. A bullet clone existing is
        // the sign that the statue woke and fired, and Attack must be playing at that moment.
        Assert.True(Play.Until(() => Find("BulletPrefab(Clone)") != null));
        Assert.True(statue.IsPlaying("Attack"));
        // The bullet is kept so its end can be checked, since a destroyed Unity object compares
        // equal to null.
        GameObject bullet = Find("BulletPrefab(Clone)");
        // One shot both starts the block melting and kills the player standing on it. A frame
        // later the bullet is gone and the statue is back on Awake.
        Assert.True(Play.Until(() => block.melting));
        Assert.True(hue.IsDead());
        Play.Frames(1);
        Assert.True(bullet == null);
        Assert.True(statue.IsPlaying("Awake"));
    }

    [Fact]
    public void Statue_AwakeWithThePlayerBehindIt_SleepsThenIdles()
    {
        // Here the statue starts Awake at x -160, so the player at x 0 is on its other side.
        // Within two frames it plays Sleep, then Idle within the limit of 1.
        Level(Statue("Statue", -160, "Awake"));
        var statue = Find("Statue").GetComponent<tk2dSpriteAnimator>();

        Play.Frames(2);
        Assert.True(statue.IsPlaying("Sleep"));
        Assert.True(Play.Until(() => statue.IsPlaying("Idle"), 1));
    }

    [Fact]
    public void Exploder_ShootsFourBulletsAtTheEndOfFireThatFadeAndDie()
    {
        // The exploder hangs at (0, 160) with the player far off at x 600. Only Idle loops, so its
        // other clips play once.
        Level(Creature("Exploder", 0, 160, """{ "type": "ExploderScript", "delay": 100, "bullet": "@Prefabs/Creatures/BulletPrefab" }""", Clips("Idle")), hueX: 600);

        Assert.True(Play.Until(() => Clones("BulletPrefab").Length == 4, 1));
        Play.Seconds(0.5f);
        // Each offset from the centre (0, 160) is normalised after half a second. Four bullets
        // matching left, right, up and down within 0.01 means exactly one goes each way.
        var directions = Clones("BulletPrefab").Select(b => (b.transform.position - new Vector3(0, 160, 0)).normalized).ToList();
        foreach (Vector3 d in new[] { Vector3.left, Vector3.right, Vector3.up, Vector3.down })
            Assert.Contains(directions, x => Vector3.Distance(x, d) < 0.01f);

        // At this point three of the four are left, each at alpha 0.4 to 0.6 while fading, and 0.6
        // s later none remain.
        Play.Seconds(4f);
        var sprites = Clones("BulletPrefab").Select(b => b.GetComponent<tk2dSprite>()).ToList();
        Assert.Equal(3, sprites.Count);
        Assert.All(sprites, s => Assert.InRange(s.color.a, 0.4f, 0.6f));
        Play.Seconds(0.6f);
        Assert.Empty(Clones("BulletPrefab"));
    }

    [Fact]
    public void Spitter_ShotDiesAtTheWallAheadWithAPuff()
    {
        // The wall is 32 wide and centred at x 320, so its left face is at 320 - 16 = 304, the
        // value expected in wallLoc.x.
        Level(Creature("Spitter", 0, 64, """{ "type": "SpitterScript", "initial_delay": 0.1 }""") + "," + """
            { "name": "Wall", "layer": "Ground", "position": [320, 64, 0], "components": [ { "type": "BoxCollider", "size": [32, 128, 1] } ] }
            """, hueX: -600);
        var spitter = Find("Spitter").GetComponent<SpitterScript>();

        // Shots and puffs are parented under MarioScript.junk, so they are found among its
        // children by name.
        Assert.True(Play.Until(() => MarioScript.junk.transform.Cast<Transform>().Any(t => t.name.StartsWith("SpitterProj")), 1));
        Assert.Equal(304, spitter.wallLoc.x);
        GameObject shot = MarioScript.junk.transform.Cast<Transform>().First(t => t.name.StartsWith("SpitterProj")).gameObject;
        // Once the shot is destroyed, exactly one puff must exist. It must lie between the wall
        // face at 304 and 256/60 past it, with its particles playing.
        Assert.True(Play.Until(() => shot == null, 2));
        Transform puff = MarioScript.junk.transform.Cast<Transform>().Single(t => t.name == "SpitterPuffParticles(Clone)");
        Assert.InRange(puff.position.x, 304, 304 + 256 / 60f);
        Assert.True(puff.GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void Flop_HopsAfterItsDelayAndLandsFacingThePlayer()
    {
        // The flop rests at (0, 16) with the player at x 300, and FlopJump and FlopLand play once.
        // It must jump, rise above y 100, land at exactly 16, settle into FlopIdle and end with
        // FlipX set.
        Level(Creature("Flop", 0, 16, """{ "type": "FlopScript", "initial_delay": 0.5 }""", Clips("FlopInAir", "FlopIdle")), hueX: 300);
        var flop = Find("Flop");
        var animator = flop.GetComponent<tk2dSpriteAnimator>();

        Assert.True(Play.Until(() => animator.IsPlaying("FlopJump"), 1));
        Assert.True(Play.Until(() => flop.transform.position.y > 100, 1));
        Assert.True(Play.Until(() => animator.IsPlaying("FlopLand"), 3));
        Assert.Equal(16, flop.transform.position.y);
        Assert.True(Play.Until(() => animator.IsPlaying("FlopIdle"), 1));
        Assert.True(flop.GetComponent<tk2dSprite>().FlipX);
    }

    [Fact]
    public void Frog_HopsToItsOtherAnchorAndSpitsIceShotsThatShatterOnGround()
    {
        // The three balls differ only in x force (0.5, 1, 1.5) and share a y force of -0.1. The
        // frog must land at x 192; then three ice projectiles appear, all vanish within 3 s, and
        // three puff clones are left under junk.
        Level(Creature("Frog", 0, 16, """
            { "type": "FrogScript", "timeTilJump": 0.5, "projectile": "@Prefabs/Creatures/IceFrogProjectilePrefab",
              "ball1XForce": 0.5, "ball1YForce": -0.1, "ball2XForce": 1, "ball2YForce": -0.1, "ball3XForce": 1.5, "ball3YForce": -0.1 }
            """), hueX: -600);
        var frog = Find("Frog");

        Assert.True(Play.Until(() => frog.transform.position.x == 192, 3));
        Assert.True(Play.Until(() => Clones("IceFrogProjectilePrefab").Length == 3, 1));
        Assert.True(Play.Until(() => Clones("IceFrogProjectilePrefab").Length == 0, 3));
        Assert.Equal(3, MarioScript.junk.transform.Cast<Transform>().Count(t => t.name == "SpitterPuffParticles(Clone)"));
    }

    [Fact]
    public void Critter_HopsAndLandsWithinItsRange()
    {
        Level(Creature("Critter", 0, 16, """{ "type": "CritterScript", "maxWaitTime": 1 }"""), hueX: 600);
        var critter = Find("Critter").GetComponent<CritterScript>();

        // The critter must start JUMPING within 1 s and be SITTING within 5 s. It must be back at
        // height 16, off x 0, and between its own leftBoundX and rightBoundX.
        Assert.True(Play.Until(() => critter.status == CritterScript.JUMPING, 1));
        Assert.True(Play.Until(() => critter.status == CritterScript.SITTING, 5));
        Assert.Equal(16, critter.transform.position.y);
        Assert.NotEqual(0, critter.transform.position.x);
        Assert.InRange(critter.transform.position.x, critter.leftBoundX, critter.rightBoundX);
    }

    [Fact]
    public void Fish_SwimsToTheEndOfItsRangeAndTurnsBack()
    {
        // With moveNumBlocks 1, the fish starting at (0, 200) swims to x 32, and by then toLoc
        // already points back at x 0. Its y must stay within 3 of 200; a second later it must be
        // between 0 and 31.
        Level(Creature("Fish", 0, 200, """{ "type": "FishScript", "moveNumBlocks": 1 }"""), hueX: 600);
        var fish = Find("Fish").GetComponent<FishScript>();

        Assert.True(Play.Until(() => fish.transform.position.x == 32, 5));
        Assert.Equal(0, fish.toLoc.x);
        Assert.InRange(fish.transform.position.y, 197, 203);
        Assert.False(fish.GetComponent<tk2dSprite>().FlipX);
        Play.Seconds(1);
        Assert.InRange(fish.transform.position.x, 0, 31);
    }

    [Fact]
    public void Merp_WalksAndTurnsAtAWallAndAtALedge()
    {
        // The Ledge, 200 x 64 and centred at (-100, 32), spans x -200 to 0. WallLeft's right face
        // is at -216 + 16 = -200. The merp turns about 16 short of that face (-185 to -183), then
        // about 16 short of the ledge's right end at 0 (-17 to -15).
        Level(Creature("Merp", -100, 80, """{ "type": "MerpScript", "layers": { "value": 65792 } }""", Clips("Merp_Walking")) + "," + """
            { "name": "Ledge", "layer": "Ground", "position": [-100, 32, 0], "components": [ { "type": "BoxCollider", "size": [200, 64, 1] } ] },
            { "name": "WallLeft", "layer": "Ground", "position": [-216, 128, 0], "components": [ { "type": "BoxCollider", "size": [32, 256, 1] } ] },
            { "name": "WallRight", "layer": "Ground", "position": [416, 128, 0], "components": [ { "type": "BoxCollider", "size": [32, 256, 1] } ] }
            """, hueX: 1000);
        Transform merp = Find("Merp").transform;

        Assert.True(Play.Until(() => merp.GetComponent<tk2dSprite>().FlipX, 3));
        Assert.InRange(merp.position.x, -185, -183);
        Assert.True(Play.Until(() => !merp.GetComponent<tk2dSprite>().FlipX, 5));
        Assert.InRange(merp.position.x, -17, -15);

        // no wall in sight, and a pit with no ground below past the ledge's left end (the level's ground ends at x -4000)
        Level(Creature("Merp", -4100, 80, """{ "type": "MerpScript", "layers": { "value": 65792 } }""", Clips("Merp_Walking")) + "," + """
            { "name": "Ledge", "layer": "Ground", "position": [-4100, 32, 0], "components": [ { "type": "BoxCollider", "size": [200, 64, 1] } ] }
            """, hueX: 1000);
        // The second Level call loaded a new scene, so the merp is fetched again. The same layout
        // moved by -4000, with no wall, puts the turns at -4185 to -4183 and -4017 to -4015.
        merp = Find("Merp").transform;
        Assert.True(Play.Until(() => merp.GetComponent<tk2dSprite>().FlipX, 3));
        Assert.InRange(merp.position.x, -4185, -4183);
        Assert.True(Play.Until(() => !merp.GetComponent<tk2dSprite>().FlipX, 5));
        Assert.InRange(merp.position.x, -4017, -4015);
    }

    [Fact]
    public void Chaser_WakesChasesGoesHomeAndDiesWhenItsSwitchFires()
    {
        // The chaser at x 140 has a 24 x 24 trigger and tetherRange 64. The switch at x -96 is
        // tied to it by wallSetId and relatedWallId 1. The # values name the chaser's and switch's
        // own child particle systems.
        MarioScript hue = Level(Creature("Chaser", 140, 16, """
            { "type": "BoxCollider", "size": [24, 24, 1], "isTrigger": true },
            { "type": "ChaserScript", "tetherRange": 64, "wallSetId": 1, "vanish": "#Chaser/Vanish", "particles1": "#Chaser/P1", "particles2": "#Chaser/P2" }
            """, more: """ "layer": "Monster", "children": [ { "name": "Vanish", "components": [ { "type": "ParticleSystem" } ] },"""
              + """ { "name": "P1", "components": [ { "type": "ParticleSystem" } ] }, { "name": "P2", "components": [ { "type": "ParticleSystem" } ] } ], """) + ","
            + Creature("TimedSwitchSkulls", -96, 16, """
            { "type": "BoxCollider", "size": [32, 32, 1], "isTrigger": true },
            { "type": "TimedSwitchScriptSkulls", "relatedWallId": 1, "hasWall": false, "vanish": "#TimedSwitchSkulls/Vanish" }
            """, more: """ "layer": "Checkpoint", "children": [ { "name": "Vanish", "components": [ { "type": "ParticleSystem" } ] } ], """));
        var chaser = Find("Chaser").GetComponent<ChaserScript>();

        // The tether limit is near 140 - 64 = 76 (70 to 76 allowed). After that the chaser must
        // deactivate and stand at exactly x 140 again.
        Assert.True(Play.Until(() => chaser.tethering, 1));
        Assert.InRange(chaser.transform.position.x, 70, 76);
        Assert.True(Play.Until(() => !chaser.activated, 1));
        Assert.Equal(140, chaser.transform.position.x);

        // Walking left takes the player into the switch's trigger. The chaser must die within 2 s
        // and its renderer be off a frame later, while the player lives.
        Input.Hold(KeyCode.LeftArrow);
        Assert.True(Play.Until(() => !chaser.isAlive, 2));
        Play.Frames(1);
        Assert.False(chaser.GetComponent<Renderer>().enabled);
        Assert.False(hue.IsDead());
    }

    /// <summary>
    /// Replace puts the creature's name into each #NAME/P, so vanish and both particle fields point
    /// at that creature's own child P.
    /// </summary>
    static string Skull(string name, int x) => Creature(name, x, 100, """
        { "type": "BoxCollider", "size": [24, 24, 1], "isTrigger": true }, { "type": "Rigidbody", "isKinematic": true },
        { "type": "ChaserScript", "vanish": "#NAME/P", "particles1": "#NAME/P", "particles2": "#NAME/P" }
        """.Replace("NAME", name), more: """ "layer": "Monster", "children": [ { "name": "P", "components": [ { "type": "ParticleSystem" } ] } ], """);

    [Fact]
    public void Chasers_PushEachOtherApart_ADeadOneNoLonger()
    {
        // The centres are 12 apart and the triggers 24 wide, so they overlap by 12, and within
        // three frames B must move right of 12. After A is killed, B's x is sampled and must hold
        // for a second.
        Level(Skull("ChaserA", 0) + "," + Skull("ChaserB", 12), hueX: 1000);
        Transform b = Find("ChaserB").transform;
        Play.Frames(3);
        Assert.True(b.position.x > 12);

        Find("ChaserA").GetComponent<ChaserScript>().kill();
        Play.Frames(2);
        float x = b.position.x;
        Play.Seconds(1);
        Assert.Equal(x, b.position.x);
    }

    [Fact]
    public void Pacer_PatrolsItsRangeAndItsLaserStopsAtGroundOrFreezesThePlayer()
    {
        // The pacer at (0, 200) patrols horizontally two blocks each way, with the player at x 40
        // below it. Its beam end starts at (pacer x, 5, 5), then ends at y 36 within 0.5 once the
        // player plays Frozen.
        MarioScript hue = Level(Creature("Pacer", 0, 200, """
            { "type": "LineRenderer" },
            { "type": "PacerScript", "isHorz": true, "faceOpposite": true, "moveDistanceRightUp": 2, "moveDistanceLeftDown": 2 }
            """), hueX: 40);
        Transform pacer = Find("Pacer").transform;
        var beam = pacer.GetComponent<LineRenderer>();

        Play.Frames(2);
        Assert.Equal(new Vector3(pacer.position.x, 5, 5), beam.GetPosition(1));
        Assert.True(Play.Until(() => hue.GetComponent<tk2dSpriteAnimator>().IsPlaying("Frozen"), 1));
        Assert.Equal(36, beam.GetPosition(1).y, 0.5f);
        float max = 0;
        // max keeps the furthest right x seen. The condition holds once the pacer has come back
        // past -60, and max must be 60 to 64, about two 32-unit blocks.
        Assert.True(Play.Until(() => (max = Mathf.Max(max, pacer.position.x)) > 0 && pacer.position.x < -60, 2));
        Assert.InRange(max, 60, 64);
    }

    [Fact]
    public void Mopz_FiresAtTheEndOfItsClipAndTheShotBurstsAtTheCeiling()
    {
        // The ceiling, 32 high and centred at y 316, has its lower face at 316 - 16 = 300. The
        // burst must sit between 300 and 300 + 512/60.
        Level(Creature("Mopz", 0, 16, """{ "type": "MopzScript" }""", Clips("Mopz_Idle")) + "," + """
            { "name": "Ceiling", "layer": "Ground", "position": [0, 316, 0], "components": [ { "type": "BoxCollider", "size": [400, 32, 1] } ] }
            """, hueX: 600);
        var mopz = Find("Mopz").GetComponent<tk2dSpriteAnimator>();

        Assert.True(Play.Until(() => mopz.IsPlaying("Mopz_Attacking"), 3));
        // The projectile appears within 1 s of Mopz_Attacking starting, by which time Mopz_Idle
        // plays again. It must be gone within another second.
        Assert.True(Play.Until(() => Clones("MopzProjectilePrefab").Length == 1, 1));
        Assert.True(mopz.IsPlaying("Mopz_Idle"));
        Assert.True(Play.Until(() => Clones("MopzProjectilePrefab").Length == 0, 1));
        Transform burst = MarioScript.junk.transform.Cast<Transform>().Single(t => t.name == "SmallExplosionPrefab(Clone)");
        Assert.InRange(burst.position.y, 300, 300 + 512 / 60f);
    }

    [Fact]
    public void Patroller_WalksItsWaypointsAtTheSetSpeed()
    {
        // Waypoint seq 0 is at x 0 and seq 1 at x 128, both at y 100. The patroller starts on the
        // first, and the waypoints' renderers must be off.
        Level("""
            { "name": "Patrol0", "position": [0, 100, 0], "components": [ { "type": "MeshRenderer" }, { "type": "PatrolScript", "seq_id": 0 } ] },
            { "name": "Patrol1", "position": [128, 100, 0], "components": [ { "type": "MeshRenderer" }, { "type": "PatrolScript", "seq_id": 1 } ] },
            { "name": "Patroller", "position": [0, 100, 0], "components": [ { "type": "PatrollerScript", "overrideSetSpeed": 64 } ] }
            """, hueX: 600);
        var patroller = Find("Patroller").GetComponent<PatrollerScript>();

        Assert.False(Find("Patrol0").GetComponent<Renderer>().enabled);
        // At speed 64, one second puts the patroller near x 64 (60 to 66). seq_id turns back to 0
        // with it at 128, and a second later it is near 128 - 64 = 64 (62 to 68).
        Play.Seconds(1);
        Assert.InRange(patroller.transform.position.x, 60, 66);
        Assert.True(Play.Until(() => patroller.seq_id == 0, 2));
        Assert.Equal(128, patroller.transform.position.x, 2f);
        Play.Seconds(1);
        Assert.InRange(patroller.transform.position.x, 62, 68);
    }

    [Fact]
    public void Bubble_RisesCapturesThePlayerCarriesItUpAndPops()
    {
        // The maker at the origin starts after 0.5 s, with the player at y 300 above it. Capture
        // shows as the player's parent becoming the BubblePrefab clone.
        MarioScript hue = Level("""
            { "name": "BubbleMaker", "position": [0, 0, 0], "components": [ { "type": "BubbleMakerScript", "heartbeat": 100, "initWaitTime": 0.5,
              "diesAfterLock": true, "bubble_liveAfterLockTime": 2, "bubble": "@Prefabs/Creatures/BubblePrefab" } ] }
            """, hueY: 300);

        Assert.True(Play.Until(() => hue.transform.parent != null, 3));
        Transform bubble = hue.transform.parent;
        Assert.Equal("BubblePrefab(Clone)", bubble.name);
        // Over the half second after another half second, the player must rise more than 10. The
        // bubble must pop within 2 s and leave the player without a parent.
        Play.Seconds(0.5f);
        float y = hue.transform.position.y;
        Play.Seconds(0.5f);
        Assert.True(hue.transform.position.y > y + 10);
        Assert.True(Play.Until(() => bubble == null, 2));
        Assert.Null(hue.transform.parent);
    }

    [Fact]
    public void Torch_BurningPlayerLightsATorchThatGoesOut_DeflameShowsWhileOnFire()
    {
        // Both torches share playAutomatically and the RedIdle and RedPlaying loops, but each gets
        // its own DefaultClipName.
        string clips = ", \"playAutomatically\": true" + Clips("RedIdle", "RedPlaying");
        const string trigger = """{ "type": "BoxCollider", "size": [32, 32, 1], "isTrigger": true },""";
        MarioScript hue = Level(Creature("TorchLit", 0, 16, trigger + """{ "type": "TorchScript", "hueBurnTime": 0.5 }""",
                """, "DefaultClipName": "RedPlaying" """ + clips, """ "layer": "Checkpoint", """) + ","
            + Creature("TorchIdle", 128, 16, trigger + """{ "type": "TorchScript", "hueBurnTime": 0.5, "canGoOut": true, "timeToStayLit": 1 }""",
                """, "DefaultClipName": "RedIdle" """ + clips, """ "layer": "Checkpoint", """) + ","
            + Creature("Deflame", -400, 16, """{ "type": "DeflameScript" }"""));
        var torch = Find("TorchIdle").GetComponent<TorchScript>();
        var deflame = Find("Deflame").GetComponent<tk2dSprite>();

        // The player starts at x 0 inside TorchLit's trigger, so it catches fire within 0.5 s, and
        // Deflame shows at alpha 1 while it burns.
        Assert.True(Play.Until(() => hue.IsOnFire(), 0.5f));
        Play.Seconds(1);
        Assert.Equal(1, deflame.color.a, 0.001f);
        // Running right through TorchIdle at x 128 lights it. Past x 250 the player's fire ends,
        // the torch returns to RedIdle within 1.5 s, and Deflame drops to alpha 0.4.
        Input.Hold(KeyCode.RightArrow);
        Assert.True(Play.Until(() => torch.IsBurning(), 2));
        Assert.True(Play.Until(() => hue.transform.position.x > 250, 2));
        Input.Release(KeyCode.RightArrow);
        Assert.True(Play.Until(() => !hue.IsOnFire(), 1));
        Assert.True(Play.Until(() => torch.spriteAnimation.IsPlaying("RedIdle"), 1.5f));
        Play.Seconds(1);
        Assert.Equal(0.4f, deflame.color.a, 0.001f);
    }

    [Fact]
    public void GreyBlock_TouchedByThePlayerTakesFullColour()
    {
        // The block's trigger is centred on the player's default spot (0, 16), so two frames set
        // touched and turn its 0.5 grey tint white.
        Level("""
            { "name": "GreyBlock", "layer": "Checkpoint", "position": [0, 16, 0], "components": [ { "type": "BoxCollider", "size": [32, 32, 1], "isTrigger": true },
              { "type": "tk2dSprite", "color": [0.5, 0.5, 0.5, 1] }, { "type": "GreyBlockScript" } ] }
            """);
        var block = Find("GreyBlock").GetComponent<GreyBlockScript>();

        Play.Frames(2);
        Assert.True(block.touched);
        Assert.Equal(Color.white, block.GetComponent<tk2dSprite>().color);
    }
}
