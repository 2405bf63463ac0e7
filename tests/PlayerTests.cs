/*
 * Drives the player prefab through movement, walls, one-way platforms, death, checkpoints and
 * pixies, hard mode, the camera and riding, using Play to advance frames and Input to hold keys.
 * Level starts a new world and runs the optional first callback. It then adds MainScript, a
 * 4000-wide ground with its top at y 0 and the player, and plays two frames. Anything the callback
 * builds therefore exists before MainScript does, which HardMode and the camera tests depend on.
 * Checkpoint and Pixie build level objects, Lit reads a checkpoint's light, and Top plays for a
 * while and keeps the highest y.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>A level scene: the MainScript object, a long ground with its top at y 0, and the player standing on it.</summary>
    static MarioScript Level(string scene = "Purple_01", float x = 0, System.Action first = null, float y = 16)
    {
        Play.NewWorld(scene);
        // The callback runs before MainScript is created, so the flags, limits, checkpoints and
        // scroll points it places are present when MainScript starts.
        first?.Invoke();
        new GameObject("MainScript").AddComponent<MainScript>();
        // A unit box scaled to 4000 × 32 at y -16 gives a top at 0 that spans x -2000 to 2000.
        Play.Box("Ground", new Vector3(0, -16, 0), Vector3.one, MainScript.LAYER_GROUND).transform.localScale = new Vector3(4000, 32, 1);
        // Resources.Load returns an Object, hence the cast of the instantiated prefab to
        // GameObject.
        var hue = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Hue/HuePrefab"), new Vector3(x, y, 0), Quaternion.identity);
        Play.Frames(2);
        return hue.GetComponent<MarioScript>();
    }

    /// <summary>A checkpoint as a level holds it: a trigger on layer Checkpoint with its sprite, animator and script.</summary>
    static CheckpointScript Checkpoint(int id, float x)
    {
        // Centred at y 16 with a height of 64, the trigger spans y -16 to 48, covering a player
        // standing on the ground.
        GameObject g = Play.Box("Checkpoint", new Vector3(x, 16, 0), new Vector3(32, 64, 1), MainScript.LAYER_CHECKPOINT, true);
        g.AddComponent<MeshRenderer>();
        g.AddComponent<tk2dSpriteAnimator>();
        CheckpointScript c = g.AddComponent<CheckpointScript>();
        // Pixies refer to a checkpoint by this id through needsCheckpointId.
        c.checkpointId = id;
        return c;
    }

    static PixieScript Pixie(float x, int checkpoint)
    {
        GameObject g = Play.Box("Pixie", new Vector3(x, 16, 0), new Vector3(16, 16, 1), MainScript.LAYER_PIXIES, true);
        g.AddComponent<MeshRenderer>();
        g.AddComponent<tk2dSprite>();
        g.AddComponent<tk2dSpriteAnimator>();
        PixieScript p = g.AddComponent<PixieScript>();
        // The pixie stays pending until the checkpoint with this id is touched; touching another
        // checkpoint does not collect it.
        p.needsCheckpointId = checkpoint;
        return p;
    }

    /// <summary>
    /// Transform.Find returns null when the light child is missing, so a checkpoint without it
    /// makes Lit throw rather than return false.
    /// </summary>
    static bool Lit(CheckpointScript c) => c.transform.Find("CheckpointLightsPrefab(Clone)").GetComponent<ParticleSystem>().emission.enabled;

    static float Top(MarioScript hue, float seconds)
    {
        float top = hue.transform.position.y;
        // The loop plays ceil(seconds / Play.Frame) single frames and samples y after each; top
        // starts at the current y, so the result is never below the start.
        for (int i = 0; i < seconds / Play.Frame; i++) { Play.Frames(1); top = Mathf.Max(top, hue.transform.position.y); }
        return top;
    }

    [Fact]
    public void RunAndJump()
    {
        MarioScript hue = Level();
        Input.Hold(KeyCode.RightArrow);
        Play.Seconds(0.5f);
        // Half a second of holding right reaches the exact running speed of 340.
        Assert.Equal(340f, hue.horzCurrent);
        Input.Release(KeyCode.RightArrow);
        Play.Seconds(0.25f);
        // A quarter second after release, the speed is back to 0.
        Assert.Equal(0f, hue.horzCurrent);
        float x = hue.transform.position.x;
        Assert.True(x > 150);

        Input.Hold(KeyCode.Space);
        // A held jump peaks between 150 and 170 and lands back at y 16 within 1.2 s, on the same x
        // since no arrow is held.
        float top = Top(hue, 1.2f);
        Assert.InRange(top, 150f, 170f);
        Assert.False(hue.inAir);
        Assert.Equal(16f, hue.transform.position.y, 3);
        Assert.Equal(x, hue.transform.position.x);
        Input.Release(KeyCode.Space);

        // The ceiling spans y 80 to 112, straight above the player.
        Play.Box("Ceiling", new Vector3(x, 96, 0), new Vector3(64, 32, 1), MainScript.LAYER_GROUND);
        Play.Frames(2);
        Input.Hold(KeyCode.Space);
        // With the ceiling's underside at 80, the held jump only reaches y 76.
        Assert.Equal(76f, Top(hue, 1f), 3);
        Assert.False(hue.inAir);
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }

    [Fact]
    public void WallsAndFloat()
    {
        MarioScript hue = Level();
        var anim = hue.GetComponent<tk2dSpriteAnimator>();
        // The wall's left face is at 84.
        Play.Box("Wall", new Vector3(100, 200, 0), new Vector3(32, 400, 1), MainScript.LAYER_GROUND);
        Input.Hold(KeyCode.RightArrow);
        Input.Hold(KeyCode.Space);
        // Holding right and jump into the wall starts WallJump within a second.
        Assert.True(Play.Until(() => anim.IsPlaying("WallJump"), 1f));
        // The player is held 12.1 units left of the wall face, at x 71.9.
        Assert.Equal(84f - 12.1f, hue.transform.position.x, 3);
        Input.Release(KeyCode.RightArrow);
        Input.Release(KeyCode.Space);
        Play.Seconds(0.2f);
        // After letting go, the slide down the wall runs at exactly -130 vertical speed, still
        // against the wall.
        Assert.Equal(-130f, hue.prevVert);
        Assert.Equal(84f - 12.1f, hue.transform.position.x, 3);

        Play.Press(KeyCode.Space);
        // A jump off the wall kicks the player left at -400.
        Assert.Equal(-400f, hue.horzCurrent);
        // Holding S makes the fall float: once past 100, the falling speed is still between 120
        // and 200 0.3 s later.
        Input.Hold(KeyCode.S);
        Assert.True(Play.Until(() => hue.prevVert < -100, 2f));
        Play.Seconds(0.3f);
        Assert.InRange(hue.prevVert, -200f, -120f);
        Assert.True(hue.inAir);
        Assert.True(hue.transform.position.x < 0);
    }

    [Fact]
    public void OneWayPlatforms()
    {
        MarioScript hue = Level();
        // The platform's top is at 64, within a full jump's reach.
        Play.Box("Platform", new Vector3(0, 48, 0), new Vector3(128, 32, 1), MainScript.LAYER_ONEWAYPLATFORM);
        Input.Hold(KeyCode.Space);
        Play.Seconds(1.2f);
        Input.Release(KeyCode.Space);
        // Landing puts the player at 64 + 16 and makes the platform its parent.
        Assert.Equal(80f, hue.transform.position.y, 3);
        Assert.Equal("Platform", hue.transform.parent.name);

        // Holding down while jump is pressed drops through the platform instead of jumping, back
        // onto Ground.
        Input.Hold(KeyCode.DownArrow);
        Play.Press(KeyCode.Space);
        Input.Release(KeyCode.DownArrow);
        Play.Seconds(0.6f);
        Assert.Equal(16f, hue.transform.position.y, 3);
        Assert.Equal("Ground", hue.transform.parent.name);
    }

    [Fact]
    public void DeathAndRespawn()
    {
        MarioScript hue = Level();
        var anim = hue.GetComponent<tk2dSpriteAnimator>();
        // The spikes are a solid death-layer box with its left face at 84, in the player's way to
        // the right.
        Play.Box("Spikes", new Vector3(100, 16, 0), new Vector3(32, 32, 1), MainScript.LAYER_DEATH);
        Input.Hold(KeyCode.RightArrow);
        Assert.True(Play.Until(() => hue.IsDead(), 1f));
        Input.Release(KeyCode.RightArrow);
        Assert.True(Play.Until(() => anim.IsPlaying("Death"), 0.5f));
        // While dead, the player's collider is off.
        Assert.False(hue.GetComponent<Collider>().enabled);
        Assert.True(Play.Until(() => hue.IsRespawning(), 0.5f));
        // With no checkpoint touched, respawn puts the player back at its start (0, 16).
        Assert.Equal(new Vector3(0, 16, 0), hue.transform.position);
        Assert.True(Play.Until(() => !hue.IsRespawning(), 0.5f));
        Assert.True(hue.GetComponent<Collider>().enabled);

        // Holding Q kills the player after a hold of between 0.9 and 1.1 s.
        Input.Hold(KeyCode.Q);
        Play.Seconds(0.9f);
        Assert.False(hue.IsDead());
        Play.Seconds(0.2f);
        Assert.True(hue.IsDead());
        Input.Release(KeyCode.Q);
        Assert.True(Play.Until(() => !hue.IsDead() && !hue.IsRespawning(), 1f));

        // With godMode on, the player walks through the spikes past x 100 without dying.
        hue.godMode = true;
        Input.Hold(KeyCode.RightArrow);
        Play.Seconds(0.5f);
        Assert.False(hue.IsDead());
        Assert.True(hue.transform.position.x > 100);
        hue.godMode = false;
        Input.Release(KeyCode.RightArrow);
        Play.Seconds(0.5f);

        // LockPlayer ignores left, jump and Q for 1.2 s, so the player keeps its x, stays grounded
        // and stays alive.
        hue.LockPlayer();
        float x = hue.transform.position.x;
        Input.Hold(KeyCode.LeftArrow);
        Input.Hold(KeyCode.Space);
        Input.Hold(KeyCode.Q);
        Play.Seconds(1.2f);
        Assert.Equal(x, hue.transform.position.x);
        Assert.False(hue.inAir);
        Assert.False(hue.IsDead());
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }

    [Fact]
    public void Checkpoints()
    {
        MarioScript hue = Level();
        // Checkpoint 0 is at x 100 and checkpoint 1 at 300, with a pixie between them that only
        // checkpoint 1 collects.
        CheckpointScript first = Checkpoint(0, 100), second = Checkpoint(1, 300);
        Pixie(200, 1);
        Play.Frames(1);
        // Untouched checkpoints are not lit.
        Assert.False(Lit(first));

        Input.Hold(KeyCode.RightArrow);
        Assert.True(Play.Until(() => hue.transform.position.x > 100, 1f));
        // Passing x 100 makes the first checkpoint current and lights it.
        Assert.Same(first, MainScript.m_instance.currentCheckpoint);
        Assert.True(Lit(first));
        Assert.True(Play.Until(() => hue.transform.position.x > 230, 1f));
        // The pixie at 200 is picked up but stays pending until its own checkpoint is reached.
        Assert.Equal(1, MainScript.m_instance.pixiesPending);
        Assert.True(Play.Until(() => hue.transform.position.x > 300, 1f));
        Input.Release(KeyCode.RightArrow);
        // Reaching checkpoint 1 moves the light to it, clears the first checkpoint's hasActivated
        // and turns the pending pixie into a collected one.
        Assert.Same(second, MainScript.m_instance.currentCheckpoint);
        Assert.True(Lit(second));
        Assert.False(Lit(first));
        Assert.False(first.hasActivated);
        Assert.Equal(1, MainScript.m_instance.pixiesCollected);
        Assert.Equal(0, MainScript.m_instance.pixiesPending);

        hue.kill();
        Assert.True(Play.Until(() => hue.IsRespawning(), 1f));
        // Respawn happens at the current checkpoint's x, 300.
        Assert.Equal(300f, hue.transform.position.x);
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }

    [Fact]
    public void HardMode()
    {
        CheckpointScript zero = null;
        // Checkpoint 1 is made before checkpoint 0, and the hardmode flag object sits beside them,
        // all before MainScript exists.
        MarioScript hue = Level(first: () => { Checkpoint(1, 300); zero = Checkpoint(0, 100); new GameObject("flag_hardmode"); });
        Assert.True(MainScript.m_instance.hardmode);
        // Hard mode starts at checkpoint 0 even though it was created second, then removes the
        // flag and every checkpoint from the scene.
        Assert.Same(zero, MainScript.m_instance.currentCheckpoint);
        Assert.Null(GameObject.Find("flag_hardmode"));
        Assert.Empty(Object.FindObjectsOfType<CheckpointScript>());
    }

    [Fact]
    public void Camera_FollowsInsideTheLimitsAndShakes()
    {
        MarioScript hue = Level(first: () =>
        {
            // Four Limit objects mark the corners of x -100 to 300 and y -100 to 200.
            foreach (var corner in new[] { new Vector3(-100, -100), new Vector3(300, -100), new Vector3(-100, 200), new Vector3(300, 200) })
                new GameObject("Limit").AddComponent<LimitScript>().transform.position = corner;
        });
        Transform cam = CameraScript.m_instance.transform;
        // The camera starts on the player at z -10, and the Limit objects are gone once read.
        Assert.Equal(new Vector3(0, 16, -10), cam.position);
        Assert.Null(GameObject.Find("Limit"));

        Input.Hold(KeyCode.RightArrow);
        Play.Seconds(2f);
        Input.Release(KeyCode.RightArrow);
        Play.Seconds(1f);
        Assert.True(hue.transform.position.x > 500);
        // Past x 500, the camera stops at the right limit of 300.
        Assert.Equal(300f, cam.position.x);

        Input.Hold(KeyCode.LeftArrow);
        Assert.True(Play.Until(() => hue.transform.position.x < 100, 2f));
        Input.Release(KeyCode.LeftArrow);
        Play.Seconds(1f);
        // Back inside the limits, the camera follows the player to within 8 units.
        Assert.InRange(cam.position.x - hue.transform.position.x, -8f, 8f);

        Vector3 rest = cam.position;
        // A shake moves the camera on the next frame, and it is back at rest within a second.
        CameraScript.CameraShake();
        Play.Frames(1);
        Assert.NotEqual(rest, cam.position);
        Play.Seconds(1f);
        Assert.Equal(rest, cam.position);
    }

    [Fact]
    public void Camera_ScrollsByItselfAndKillsAPlayerLeftBehind()
    {
        MarioScript hue = Level("Purple_Scroll_01", first: () =>
        {
            // The start checkpoint doubles as scroll point 0 with acceleration and top speed of
            // 600, while scroll point 1 sits at x 2000.
            ScrollPointScript start = Checkpoint(0, 0).gameObject.AddComponent<ScrollPointScript>();
            ScrollPointScript end = new GameObject("ScrollPoint").AddComponent<ScrollPointScript>();
            end.pointID = 1;
            end.transform.position = new Vector3(2000, 0, 0);
            start.scroll_accel = start.scroll_max_speed = 600;
        });
        Transform cam = CameraScript.m_instance.transform;
        Assert.Equal(0, MainScript.m_instance.currentCheckpoint.checkpointId);
        // The camera begins at 200 and stays there for a second, since the player has not moved.
        Assert.Equal(200f, cam.position.x);
        Play.Seconds(1f);
        Assert.Equal(200f, cam.position.x);

        // One press starts the scroll; the player, no longer moving, is left behind and dies
        // within 3 s, with the camera past 600.
        Play.Press(KeyCode.RightArrow);
        Assert.True(Play.Until(() => hue.IsDead(), 3f));
        Assert.True(cam.position.x > 600);
        Assert.True(Play.Until(() => hue.IsRespawning(), 1f));
        Play.Seconds(1f);
        // After respawn, the camera returns to about 200 and the player to x 0.
        Assert.InRange(cam.position.x, 199.5f, 200.5f);
        Assert.Equal(0f, hue.transform.position.x);
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }

    [Fact]
    public void Riding()
    {
        MineCartScript cart = null;
        MarioScript hue = Level(y: 48, first: () =>
        {
            Play.Box("Wall", new Vector3(600, 100, 0), new Vector3(32, 200, 1), MainScript.LAYER_GROUND);
            // The cart is 64 wide, with only an animator and MineCartScript added; the player
            // drops from y 48 onto its top at 16.
            GameObject g = Play.Box("Minecart", new Vector3(0, 8, 0), new Vector3(64, 16, 1), MainScript.LAYER_GROUND);
            g.AddComponent<tk2dSpriteAnimator>();
            cart = g.AddComponent<MineCartScript>();
        });
        Play.Seconds(2f);
        // Two seconds later, the player is the cart's child, has moved past x 100 with it and
        // shares its x.
        Assert.Same(cart.transform, hue.transform.parent);
        Assert.True(cart.transform.position.x > 100);
        Assert.Equal(cart.transform.position.x, hue.transform.position.x, 3);

        hue = Level(x: -250, first: () =>
        {
            var burst = new GameObject("Burst").AddComponent<ParticleSystem>();
            // Two trigger mushrooms on layer 0 share one burst: the purple one at -300 and the
            // blue one at -600.
            foreach (var (name, x) in new[] { ("MushroomPurple", -300f), ("MushroomBlue", -600f) })
                Play.Box(name, new Vector3(x, 16, 0), new Vector3(32, 32, 1), 0, true).AddComponent<MushroomScript>().particles = burst;
        });
        Input.Hold(KeyCode.LeftArrow);
        // Walking left from -250 past -500, the player ends exactly at the blue mushroom's (-600,
        // 16, 0) and is still there 0.4 s later.
        Assert.True(Play.Until(() => hue.transform.position.x < -500, 1f));
        Input.Release(KeyCode.LeftArrow);
        Assert.Equal(new Vector3(-600, 16, 0), hue.transform.position);
        Play.Seconds(0.4f);
        Assert.Equal(new Vector3(-600, 16, 0), hue.transform.position);

        // World_hub with the purple parallax prefab made before MainScript, and the player at x
        // 1640.
        hue = Level("World_hub", 1640, () => Object.Instantiate(Resources.Load("Prefabs/Parallax_Purple")));
        Input.Hold(KeyCode.RightArrow);
        // Although right is held, x falls below 1000 within a second and ends between 326 and 340.
        Assert.True(Play.Until(() => hue.transform.position.x < 1000, 1f));
        Assert.InRange(hue.transform.position.x, 326f, 340f);
        Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
    }

    [Fact]
    public void Jump_ShortHopCoyoteTimeNoDoubleJump()
    {
        // X 1950 is 50 units from the ground's right end at 2000.
        MarioScript hue = Level(x: 1950);
        Play.Press(KeyCode.Space);
        // A tapped jump gives a short hop, while a held one rises more than 60 above it.
        float hop = Top(hue, 1f);
        Input.Hold(KeyCode.Space);
        Assert.True(Top(hue, 1.2f) > hop + 60);
        Input.Release(KeyCode.Space);

        Input.Hold(KeyCode.RightArrow);
        // Walking right off the end puts the player in the air, yet a jump pressed then still
        // launches upward faster than 700.
        Assert.True(Play.Until(() => hue.inAir, 1f));
        Play.Press(KeyCode.Space);
        Assert.True(hue.prevVert > 700);
        Play.Seconds(0.2f);
        float v = hue.prevVert;
        // A second jump 0.2 s later in the air adds no speed, so vertical speed keeps dropping.
        Play.Press(KeyCode.Space);
        Assert.True(hue.prevVert < v);
    }

    [Fact]
    public void Checkpoint_TouchedAgainOrWithOthersPixies_DeathDropsPending()
    {
        MarioScript hue = Level();
        CheckpointScript one = Checkpoint(1, 100);
        // The pixie at x 50 needs checkpoint 2, so touching checkpoint 1 leaves it pending rather
        // than collected.
        PixieScript pixie = Pixie(50, 2);
        Input.Hold(KeyCode.RightArrow);
        Assert.True(Play.Until(() => hue.transform.position.x > 120, 1f));
        Input.Release(KeyCode.RightArrow);
        Assert.Same(one, MainScript.m_instance.currentCheckpoint);
        Assert.Equal(1, MainScript.m_instance.pixiesPending);
        Assert.Equal(0, MainScript.m_instance.pixiesCollected);
        // Activating the current checkpoint again returns false and leaves it activated.
        Assert.False(MainScript.m_instance.ActivateCheckpoint(one));
        Assert.True(one.hasActivated);

        // Death drops the pending pixie: the count returns to 0, and the pixie returns to state 0
        // with its collider on.
        hue.kill();
        Assert.True(Play.Until(() => hue.IsRespawning(), 1f));
        Assert.Equal(0, MainScript.m_instance.pixiesPending);
        Assert.Equal(0, pixie.state);
        Assert.True(pixie.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void Camera_LockMarkerHoldsIt()
    {
        Level(first: () =>
        {
            var marker = new GameObject("Limit").AddComponent<LimitScript>();
            // A lock_camera Limit pins the camera to its own position, whatever the player does.
            marker.lock_camera = true;
            marker.transform.position = new Vector3(500, 300, 0);
        });
        Input.Hold(KeyCode.RightArrow);
        Play.Seconds(1f);
        // The -10 is the camera's depth, added to the marker's (500, 300).
        Assert.Equal(new Vector3(500, 300, -10), CameraScript.m_instance.transform.position);
    }
}
