/*
 * Builds each boss arena as a JSON scene file at test time, loads it and plays it frame by frame
 * to check the boss's phases. Level writes the file with a MainScript object, a wide ground and
 * the player prefab, then loads it and returns the player from MainScript. O, Box, Part and
 * Animator only compose JSON fragments, and the three arena strings are built once as static
 * fields. Each test then advances time through the Play helpers and asserts on status fields,
 * positions, spawned clones and whether the player is still alive.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The three bosses, each in its level scene: the scene file the test writes (the boss by the name its
/// parts look up, its parts, markers and arena), then the MainScript object and the player.</summary>
public class BossTests
{
    /// <summary>A level scene file: the MainScript object, a long ground with its top at y 0, the player at (hueX, hueY) and the given objects.</summary>
    static MarioScript Level(string scene, string objects, float hueX, float hueY)
    {
        // The file is written as the scene's name plus ".json" into this folder, and the same
        // folder becomes ScenesFolder below, so LoadNow(scene) reads exactly this file.
        string dir = Play.NewWorld(scene);
        // With $$ only doubled braces interpolate, so single braces stay literal JSON. The ground
        // is 32 high and centred at y -16, which puts its top at y 0. The objects text is spliced
        // in after the player, so it must be a comma-separated list of objects with no trailing
        // comma.
        File.WriteAllText(Path.Combine(dir, scene + ".json"), $$"""
            { "objects": [ { "name": "MainScript", "components": [ { "type": "MainScript" } ] },
              { "name": "Ground", "layer": "Ground", "position": [0, -16, 0], "components": [ { "type": "BoxCollider", "size": [4000, 32, 1] } ] },
              { "prefab": "Prefabs/Hue/HuePrefab", "position": [{{hueX}}, {{hueY}}, 0] }, {{objects}} ] }
            """);
        // Set before LoadNow so the load uses the folder just written.
        SceneManager.ScenesFolder = dir;
        SceneManager.LoadNow(scene);
        // The player is read only after the load, through the MainScript singleton that the
        // scene's MainScript object sets up.
        return MainScript.m_instance.player;
    }

    /// <summary>An object of a scene file: name, layer, position, components (JSON) and any more keys.</summary>
    static string O(string name, string layer, float x, float y, string components, string more = "") =>
        $"{{ \"name\": \"{name}\", \"layer\": \"{layer}\", \"position\": [{x}, {y}, 0], \"components\": [ {components} ] {more} }}";
    /// <summary>
    /// isTrigger is written even when false, so every collider states it explicitly. The depth is
    /// always 1.
    /// </summary>
    static string Box(float w, float h, bool trigger = false) => $"{{ \"type\": \"BoxCollider\", \"size\": [{w}, {h}, 1], \"isTrigger\": {(trigger ? "true" : "false")} }}";
    /// <summary>
    /// Two components, not a whole object: it is joined into a components list with commas.
    /// </summary>
    const string Sprite = """{ "type": "tk2dSprite" }, { "type": "MeshRenderer" }""";
    /// <summary>
    /// Each named clip is a looping clip with no frames, so the animator's Update returns early on
    /// it and fires no events. A clip name missing from this list is made by GetClipByName as a
    /// one-shot clip of four frames at 10 fps, which completes after 0.4 seconds.
    /// </summary>
    static string Animator(params string[] loops) =>
        "{ \"type\": \"tk2dSpriteAnimator\", \"clips\": [ " + string.Join(", ", loops.Select(c => $"{{ \"name\": \"{c}\", \"wrapMode\": \"Loop\" }}")) + " ] }";

    /// <summary>
    /// A boss body piece on the Death layer with a sprite, a 24 by 24 solid box and a Rigidbody.
    /// The more argument lets a part carry children, as the left hand does with the fire.
    /// </summary>
    static string Part(string name, float x, float y, string more = "") =>
        O(name, "Death", x, y, Sprite + ", " + Box(24, 24) + """, { "type": "Rigidbody" }""", more);

    /// <summary>The ice boss's arena: a floor a stage (tops at y 2944, 2240...) with a fading block linked to the boss beside the
    /// first floor's right end, static spikes where he falls and a ceiling spike; the boss 20 below his first rest height, with
    /// his floor spike (kept under an inactive object, as a prefab) and the fire in his left hand.</summary>
    static readonly string IceBoss = string.Join(", ", new[] {
        O("Floor1", "Ground", 1000, 2928, Box(1600, 32)), O("Floor2", "Ground", 1000, 2224, Box(2000, 32)),
        O("Templates", "Default", 0, 0, "", """, "active": false, "children": [ """
            + O("IceBossFloorSpike", "Death", 0, 0, Box(16, 32) + """, { "type": "MeshRenderer" }, { "type": "IceBossFloorSpike", "nextSpike": "#Templates/IceBossFloorSpike" }""") + " ]"),
        O("IceBossPrefab 1", "Death", 1000, 3002, """{ "type": "IceBossScript", "floorSpike": "#Templates/IceBossFloorSpike" }""", """, "children": [ """
            + string.Join(", ", O("Sprite_Head", "Death", 0, 24, Sprite), Part("Sprite_Body", 0, 0), Part("Sprite_Mid", 0, -24), Part("Sprite_Tail", 0, -48),
                Part("Sprite_Left_Arm1", -24, 8), Part("Sprite_Left_Arm2", -40, 0), Part("Sprite_Right_Arm1", 24, 8), Part("Sprite_Right_Arm2", 40, 0),
                Part("Sprite_Right_Hand", 56, -8), Part("Sprite_Left_Hand", -56, -8, """, "children": [ """
                    + O("FireEffectPrefab 1", "Default", 0, 0, """{ "type": "ParticleSystem" }""") + ", "
                    + O("IceBossFire", "Checkpoint", 0, 0, Box(32, 32, true)) + " ]")) + " ]") }
        .Concat(new[] { 1, 2, 3, 4 }.SelectMany(l => new[] {
            O("FadingBlock" + l, "Ground", l == 1 ? 1900 : 0, 2928 - 704 * (l - 1), Box(200, 32) + ", " + Sprite + ", " + Animator()
                + $", {{ \"type\": \"MeltingScript\", \"isIceBossLinked\": true, \"iceBossLevel\": {l} }}"),
            O("StaticSpikes" + l, "Death", new[] { 1784, 296, 1720, 1016 }[l - 1], 2960 - 704 * (l - 1), Box(32, 32) + ", " + Sprite + ", " + Animator()
                + $", {{ \"type\": \"MovingSpikeBlockScript\", \"isIceBossStatic\": true, \"iceBossLevel\": {l} }}"),
            O("CeilingSpike" + l, "Death", 900, 3300 - 704 * (l - 1), Box(16, 32) + """, { "type": "LineRenderer" }, """ + Animator("Idle")
                + $", {{ \"type\": \"IceBossFallingSpikeScript\", \"level\": {l}, \"respawnTime\": 2 }}") })));

    /// <summary>
    /// Matches only names ending in "(Clone)", so templates and scene objects of the same base name
    /// are never counted, only instantiated copies.
    /// </summary>
    static GameObject[] Clones(string name) => Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name + "(Clone)").ToArray();

    /// <summary>The ice boss's scene with the player on the first floor. His status (private constants): 0 dormant, 1 rising,
    /// 2 stomping, 3 chasing, 4 raining, 5 falling, 6 dying.</summary>
    static IceBossScript IceBossScene(float hueX, out MarioScript hue)
    {
        // Floor1 is centred at y 2928 and 32 high, so its top is at 2944, and the player starts 16
        // above it.
        hue = Level("Blue_boss", IceBoss, hueX, 2960);
        return GameObject.Find("IceBossPrefab 1").GetComponent<IceBossScript>();
    }

    /// <summary>
    /// The player stands at x 280 on Floor1, which spans x 200 to 1800, to the left of the boss at
    /// x 1000.
    /// </summary>
    [Fact]
    public void IceBoss_WakesRisesChasesAndStompsWithSpikesAndFire()
    {
        IceBossScript boss = IceBossScene(280, out MarioScript hue);
        var fire = GameObject.Find("IceBossFire").GetComponent<Collider>();
        // Two frames are enough for the boss to leave status 0 for rising.
        Play.Frames(2);
        Assert.Equal(1, boss.status);
        Assert.True(Play.Until(() => boss.status == 3, 5));
        // He starts at y 3002, 20 below his rest height, so rising must end exactly at 3022.
        Assert.Equal(3022f, boss.transform.position.y);
        Assert.True(Play.Until(() => boss.status == 2, 5));
        // Precision 0 compares after rounding to whole units, so the stomp need only land near x
        // 448.
        Assert.Equal(448f, boss.transform.position.x, 0);
        // The fire collider is on while he stomps and is off again once he is back to chasing.
        Assert.True(fire.enabled);
        // Floor spikes are copies of the spike template kept under the inactive Templates object.
        Assert.True(Play.Until(() => Clones("IceBossFloorSpike").Length > 0, 2));
        Assert.True(Play.Until(() => boss.status == 3, 5));
        Assert.False(fire.enabled);
        Assert.False(hue.IsDead());
        // Any exception logged during the played frames fails the test, even one that did not stop
        // the scene.
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }

    /// <summary>
    /// Standing at x 1900 puts the player on FadingBlock1, which spans x 1800 to 2000 just past
    /// Floor1's right end, so he is the one the melting block drops.
    /// </summary>
    [Fact]
    public void IceBoss_OnceTheFloorMeltsHeFallsApartReformsAFloorLowerAndRainsCeilingSpikes()
    {
        IceBossScript boss = IceBossScene(1900, out MarioScript hue);
        Transform mid = GameObject.Find("Sprite_Mid").transform, body = GameObject.Find("Sprite_Body").transform;
        // Falling below y 2300 means the block has gone and he is dropping toward Floor2, whose
        // top is at 2240.
        Assert.True(Play.Until(() => hue.transform.position.y < 2300, 3));
        Assert.True(boss.levelHasMelted);
        Assert.True(Play.Until(() => boss.status == 5, 15));
        // He falls toward the first stage's static spikes, which stand at x 1784.
        Assert.Equal(1784f, boss.chargeToLoc.x);
        Play.Frames(60);
        // Sixty frames later his middle has come off the body and those spikes are gone.
        Assert.Null(mid.parent);
        Assert.True(GameObject.Find("StaticSpikes1") == null);
        Assert.True(Play.Until(() => boss.status == 0, 12));
        // He reforms a stage lower. Then, at 2318, his rest height is 3022 minus the 704 between
        // stages.
        Assert.Equal(new Vector3(1088, 2304, 0), boss.transform.position);
        Assert.Same(body, mid.parent);
        var spike = GameObject.Find("CeilingSpike2").GetComponent<IceBossFallingSpikeScript>();
        Assert.True(Play.Until(() => boss.status == 4, 10));
        Assert.Equal(2318f, boss.transform.position.y);
        Assert.True(Play.Until(() => spike.isGrounded, 3));
        // The ceiling spike starts at y 3300 - 704 = 2596 and comes to rest at 2256, half its 32
        // height above Floor2's top at 2240.
        Assert.Equal(2256f, spike.transform.position.y);
        Assert.False(hue.IsDead());
    }

    /// <summary>
    /// debugSpeedRun is set right after loading, so all four stages are played through within the
    /// 40-unit limit.
    /// </summary>
    [Fact]
    public void IceBoss_StageAfterStageDownToTheFourthWhereHeSinksIntoTheLava()
    {
        IceBossScript boss = IceBossScene(280, out MarioScript hue);
        boss.debugSpeedRun = true;
        Transform body = GameObject.Find("Sprite_Body").transform;
        Assert.True(Play.Until(() => boss.status == 6, 40));
        // The last charge aims at the fourth stage's spikes at x 1016.
        Assert.Equal(1016f, boss.chargeToLoc.x);
        Assert.True(Play.Until(() => body.position.y < 724, 10));
        float y = body.position.y;
        Play.Seconds(1);
        // After one more second the body is 5 lower, to one decimal place, so he keeps sinking at
        // a steady rate.
        Assert.Equal(y - 5, body.position.y, 1);
    }

    /// <summary>The purple boss's arena: a roof over the floor (top at y 112) where the player walks, the boss in his bubble above it,
    /// eight pixies on the floor, each with its shade squid to its right; the bubble's fairy and the squids' bullet are kept under an
    /// inactive object, as prefabs.</summary>
    static readonly string PurpleBoss = string.Join(", ", new[] {
        O("Roof", "Ground", -250, 96, Box(3500, 32)),
        O("Templates", "Default", 0, 0, "", """, "active": false, "children": [ """
            + O("BubblePixie", "Default", 0, 0, Sprite + """, { "type": "PurpleBossBubblePixieScript" }""") + ", "
            + O("Bullet", "Death", 0, 0, Box(8, 8, true) + """, { "type": "Rigidbody", "isKinematic": true }, { "type": "PurpleBossBulletScript" }""") + " ]"),
        O("PurpleBossBubble", "Default", 600, 820, Animator("PurpleBossBubbleIdle")
            + """, { "type": "PurpleBossBubbleScript", "pix": "#Templates/BubblePixie", "bubbleExplosion": "@Prefabs/Particles/SmallExplosionPrefab" }"""),
        O("PurpleBossPrefab 1", "Death", 600, 820, Box(64, 64) + ", " + Sprite + ", " + Animator()
            + """, { "type": "PurpleBossScript", "animator_head": "#PurpleBossPrefab 1/PurpleBossHead", "particles_head": "#PurpleBossPrefab 1/HeadParticles", """
            + """ "deathExplosion": "@Prefabs/Particles/SmallExplosionPrefab" }""", """, "children": [ """
            + O("PurpleBossHead", "Death", 0, 0, Sprite + """, { "type": "Rigidbody" }, """ + Animator("PurpleBossHeadIdle", "PurpleBossHeadDead", "PurpleBossHeadFlash")) + ", "
            + O("HeadParticles", "Default", 0, 0, """{ "type": "ParticleSystem" }""") + " ]") }
        .Concat(Enumerable.Range(0, 8).SelectMany(i => new[] {
            O("PurpleBossPixie" + i, "Pixies", 100 + 60 * i, 16, Box(16, 16, true) + ", " + Sprite + ", " + Animator("PixieFlash", "PixieBubble", "PixieFloat")
                + $", {{ \"type\": \"PurpleBossPixieScript\", \"pixieID\": {i} }}"),
            O("ShadeSquid" + i, "Default", 130 + 60 * i, 40, $"{{ \"type\": \"ShadeSquidScript\", \"squidID\": {i}, \"bullet\": \"#Templates/Bullet\" }}") })));

    /// <summary>
    /// The player starts at (0, 16), 16 above the ground's top, and walks right until the boss
    /// starts rising. The key is released before returning, so the tests begin with no input held.
    /// </summary>
    static PurpleBossScript PurpleBossScene(out MarioScript hue, string objects = null)
    {
        // A test can pass its own arena text; without one the standard purple arena is used.
        hue = Level("Purple_boss", objects ?? PurpleBoss, 0, 16);
        Input.Hold(KeyCode.RightArrow);
        var boss = GameObject.Find("PurpleBossPrefab 1").GetComponent<PurpleBossScript>();
        Assert.True(Play.Until(() => boss.status == PurpleBossScript.RISING, 3));
        Input.Release(KeyCode.RightArrow);
        return boss;
    }

    [Fact]
    public void PurpleBoss_WaitsRisesFiresItsTwoLasersAndChasesInALoop()
    {
        PurpleBossScript boss = PurpleBossScene(out MarioScript hue);
        // The walk has taken the player past the boss's x of 600 by the time he rises.
        Assert.True(hue.transform.position.x > 600);
        Assert.All(Object.FindObjectsOfType<PurpleBossPixieScript>(), p => Assert.True(p.bubbled));
        Assert.All(Object.FindObjectsOfType<ShadeSquidScript>(), s => Assert.Equal(ShadeSquidScript.TO_ORBIT_BOSS, s.status));
        var fairies = Object.FindObjectsOfType<PurpleBossBubblePixieScript>();
        // Ten fairies are made from the BubblePixie template.
        Assert.Equal(10, fairies.Length);
        float[] x = fairies.Select(f => f.transform.localPosition.x).ToArray();
        bool[] flip = fairies.Select(f => f.GetComponent<tk2dSprite>().FlipX).ToArray();
        Play.Frames(1);
        // The flip read before the frame must be true exactly for the fairies whose local x then
        // grows, so each sprite faces the way it next moves.
        Assert.All(Enumerable.Range(0, 10), i => Assert.Equal(fairies[i].transform.localPosition.x > x[i], flip[i]));

        Assert.True(Play.Until(() => boss.status == PurpleBossScript.FIRING_LASER, 6));
        // He fires from 40 above his starting height of 820, at depth -3.5.
        Assert.Equal(new Vector3(600, 860, -3.5f), boss.transform.position);
        // The beams are captured once, so the later checks follow these same objects.
        var beams = Clones("LaserPrefab").Select(b => b.GetComponent<LaserScript>()).ToArray();
        Assert.True(Play.Until(() => beams.All(b => b.two.enabled), 3));
        // The second line ends at y 111, one below the roof's top at 112.
        Assert.Equal(111f, beams[0].two.GetPosition(1).y);
        Assert.True(Play.Until(() => boss.status == PurpleBossScript.MOVING_TOLOC, 6));
        Assert.False(beams[0].two.enabled);
        // Squid bullets appear within the limit after he starts moving.
        Assert.True(Play.Until(() => Object.FindObjectsOfType<PurpleBossBulletScript>().Length > 0, 1));
        Assert.True(Play.Until(() => boss.status == PurpleBossScript.FIRING_LASER, 7));
        // His next firing point is loosely tied to the player: within 500 of a spot 196 above him.
        Assert.True(Vector3.Distance(boss.transform.position, hue.transform.position + new Vector3(0, 196, -3.5f)) < 500);
        Assert.False(hue.IsDead());
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }

    [Fact]
    public void PurpleBoss_FreedPixiesKillTheirSquidsAndPopTheBubble_HeFliesBackAndExplodes()
    {
        // The bubble's position is recorded before the fight so his return flight can be measured
        // against it.
        PurpleBossScript boss = PurpleBossScene(out MarioScript hue);
        Vector3 bubble = GameObject.Find("PurpleBossBubble").transform.position;
        Assert.True(Play.Until(() => boss.status == PurpleBossScript.FIRING_LASER, 6));
        // Walking left while he fires is what frees the pixies in this test.
        Input.Hold(KeyCode.LeftArrow);
        Assert.True(Play.Until(() => boss.bubbleHasPopped, 6));
        Input.Release(KeyCode.LeftArrow);
        Assert.Empty(Object.FindObjectsOfType<ShadeSquidScript>());
        Assert.Empty(Object.FindObjectsOfType<PurpleBossPixieScript>());
        Assert.True(Play.Until(() => boss.status == PurpleBossScript.EXPLODING, 10));
        Assert.True(boss.allPixHere);
        // He comes back to within 32 of where the bubble was before exploding.
        Assert.InRange(Vector3.Distance(boss.transform.position, bubble), 0f, 32f);
        Assert.True(Play.Until(() => boss.status == PurpleBossScript.DEAD, 5));
        Transform head = GameObject.Find("PurpleBossHead").transform;
        Assert.Null(head.parent);
        // The head ends up unparented and non-kinematic, so it is left to the physics.
        Assert.False(head.GetComponent<Rigidbody>().isKinematic);
        Assert.False(hue.IsDead());
    }

    [Fact]
    public void PurpleBoss_HisLaserKillsThePlayerItReaches_AndTheFightStartsOver()
    {
        // Renaming Roof and marking it inactive removes the only roof; the text "Roof" in quotes
        // occurs once in the arena string.
        PurpleBossScript boss = PurpleBossScene(out MarioScript hue, PurpleBoss.Replace("\"Roof\"", "\"NoRoof\", \"active\": false"));
        Assert.True(Play.Until(() => hue.IsDead(), 10));
        Assert.Equal(PurpleBossScript.FIRING_LASER, boss.status);
        // The player object is replaced after death, which is how the start-over is detected.
        Assert.True(Play.Until(() => MainScript.m_instance.player != hue, 3));
        // The boss is looked up again by name instead of through boss, so the check reads
        // whichever object carries that name after the restart.
        Assert.Equal(PurpleBossScript.WAITING, GameObject.Find("PurpleBossPrefab 1").GetComponent<PurpleBossScript>().status);
    }

    /// <summary>The vulture wizard's arena: a roof over the left of the floor (top at y 112) where the player stands, the wizard's
    /// markers A to G, his summoning particles, his four sleeping vultures (a hit box two levels below each), a flop on a ledge and
    /// a few death particles waiting out of sight.</summary>
    static readonly string VultureWizard = string.Join(", ", new[] {
        O("Roof", "Ground", -900, 96, Box(2200, 32)),
        O("VultureWizard", "Default", 600, 300, Sprite + """, { "type": "tk2dSpriteAnimator", "clips": [ { "name": "BlueIdle", "wrapMode": "Loop" },"""
            + """ { "name": "BlueCastOnce", "frames": [ {}, {}, { "triggerEvent": true }, {} ] }, { "name": "BlueCastThree", "frames": [ {}, {}, { "triggerEvent": true }, {} ] } ] },"""
            + """ { "type": "VultureWizardScript", "position_a": "#PosA", "position_b": "#PosB", "position_c": "#PosC", "position_d": "#PosD", "position_e": "#PosE","""
            + """ "position_f": "#PosF", "position_g": "#PosG", "summonParticles": "#SummonParticles" }"""),
        O("SummonParticles", "Default", 0, 0, """{ "type": "ParticleSystem" }"""),
        O("Flop", "Monster", 300, 200, Box(48, 48) + ", " + Sprite + ", " + Animator() + """, { "type": "FlopScript", "initial_delay": 100 }""") }
        .Concat(new[] { ("A", 600, 300), ("B", 200, 400), ("C", 400, 400), ("D", 800, 400), ("E", 1000, 400), ("F", 300, 300), ("G", 900, 300) }
            .Select(p => O("Pos" + p.Item1, "Default", p.Item2, p.Item3, "")))
        .Concat(new[] { 200, 1000, 400, 1200 }.Select((x, id) => O("BossVulturePrefab " + id, "Monster", x, 480, Animator() + $", {{ \"type\": \"BossVultureScript\", \"id\": {id} }}",
            """, "children": [ { "name": "Body", "children": [ """ + O("HitBox", "Monster", 0, 0, Box(48, 48)) + " ] } ]")))
        .Concat(Enumerable.Range(0, 5).Select(i => O("DeathParticle", "Default", -9999, -9999,
            Sprite + """, { "type": "TrailRenderer" }, { "type": "Rigidbody", "isKinematic": true }, { "type": "DeathParticleScript" }"""))));

    /// <summary>
    /// Matches by part of the object name, so "BulletPrefab" also finds copies named with
    /// "(Clone)".
    /// </summary>
    static VultureProjectileScript[] Shots(string kind) => Object.FindObjectsOfType<VultureProjectileScript>().Where(p => p.name.Contains(kind)).ToArray();

    [Fact]
    public void VultureWizard_AppearsShootsRainsFireAndWakesHisVulturesOneByOne()
    {
        // Vultures 0 to 3 sleep at x 200, 1000, 400 and 1200.
        MarioScript hue = Level("Purple_boss2", VultureWizard, 0, 16);
        var wizard = GameObject.Find("VultureWizard").GetComponent<VultureWizardScript>();
        var vultures = Enumerable.Range(0, 4).Select(id => GameObject.Find("BossVulturePrefab " + id).GetComponent<BossVultureScript>()).ToArray();
        Assert.True(Play.Until(() => Shots("BulletPrefab").Length == 1, 5));
        VultureProjectileScript shot = Shots("BulletPrefab")[0];
        // He first appears at marker A's x of 600.
        Assert.Equal(600f, wizard.transform.position.x);
        Assert.True(wizard.GetComponent<Renderer>().enabled);
        // The shot's slope matches the slope from the shot to the player to two decimals, so it is
        // aimed at him.
        Assert.Equal(shot.direction.y / shot.direction.x, (hue.transform.position - shot.transform.position).y / (hue.transform.position - shot.transform.position).x, 2);
        Assert.Equal(256f, shot.rate);
        Assert.True(Play.Until(() => GameObject.Find("Flop") == null, 2));
        // All five waiting death particles are set off when the flop dies.
        Assert.Equal(5, Object.FindObjectsOfType<DeathParticleScript>().Count(d => d.activated));
        Assert.False(shot.enabled);
        Assert.True(Play.Until(() => Shots("BulletPrefab").Any(b => b.direction.y > 0), 3));
        // An upward-moving bullet is found between the roof's top at 112 and y 130.
        Assert.InRange(Shots("BulletPrefab").First(b => b.direction.y > 0).transform.position.y, 112f, 130f);

        Assert.True(Play.Until(() => Shots("WizardFirePrefab").Length > 0, 15));
        // The leftmost fire lands near x 268, to the nearest unit.
        Assert.Equal(268f, Shots("WizardFirePrefab").Min(f => f.transform.position.x), 0);
        Assert.True(Play.Until(() => wizard.next_vulture == 1, 20));
        // The first vulture woken is the one at index 2, at x 400, not index 0.
        Assert.Equal(new[] { false, false, true, false }, vultures.Select(v => v.awake));
        Assert.Equal(3, vultures[2].health);
        Assert.True(Play.Until(() => Shots("BulletPrefab").Length > 0, 5));
        // Later bullets move at 288, 32 faster than the first at 256.
        Assert.Equal(288f, Shots("BulletPrefab")[0].rate);
        Assert.True(Play.Until(() => vultures[2].health < 3, 15));
        Assert.False(hue.IsDead());
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }
}
