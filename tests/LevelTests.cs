/*
 * Drives a level of the demo scene through `Play` sessions and checks the player, the level's
 * elements and hazards, the level-complete flow, sound and one UI animation. `InLevel` opens a
 * session already inside a level, builds save text, and looks up level objects and menu nodes.
 * Each test then sends text commands to `Play.Do`, which returns what was printed, and asserts on
 * that text, on `play.State` and on live objects. Each session lives in a using block, so it is
 * disposed when its test ends. Level objects are looked up only after entering, because they
 * belong to the loaded level.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Ways into a level of the demo scene and to its objects.
static class InLevel
{
    /// <summary>
    /// Builds the session from optional save text and moves it into the given world and level. Both
    /// indexes are zero-based as the tests use them: (0, 11) is the last level of the first world.
    /// The caller owns and disposes the returned `Play`.
    /// </summary>
    public static Play Enter(string prefs = null, int world = 0, int level = 0)
    {
        Play play = new Play(prefs);
        // The text that `ToLevel` prints is dropped here, so tests that check a movie line call
        // `ToLevel` themselves.
        play.ToLevel(world, level);
        return play;
    }

    public static string Stars(int world, int n)
    {
        // Builds a save marked VERSION=2 that holds levels 0 to n-1 of the world at three bears
        // each. For example, Stars(1, 2) gives "VERSION=2\nW:1_L:0_Stars=3\nW:1_L:1_Stars=3".
        // There is no trailing newline, so joining two results needs a "\n" between them.
        return "VERSION=2\n" + string.Join("\n", Enumerable.Range(0, n).Select(l => "W:" + world + "_L:" + l + "_Stars=3"));
    }

    public static GameObject Get(string name)
    {
        // Only objects whose root carries a `LevelManager` match, so a same-named object outside
        // the level is skipped. `First` throws `InvalidOperationException` when nothing matches,
        // which fails the test at the lookup.
        return Engine.Objects.First(go => go.name == name && go.transform.root.GetComponent<LevelManager>() != null);
    }

    // Puts the player as LevelManager does, under the named object (or at x).
    public static void Put(float x, float y) { PlayerControl.Instance.Initialize(new Vector3(x, y, 0f)); }
    /// <summary>
    /// Only the named object's x is used; y is given, so the player starts above it at a chosen
    /// height.
    /// </summary>
    public static void Put(string name, float y) { Put(Get(name).transform.position.x, y); }

    // A node of a menu, e.g. Ui("gameMenu/bear1").
    public static T Ui<T>(string path) where T : UITransformNode
    {
        // Only the first two parts are used: the root object's name, then the child name passed to
        // `Transform.Find`.
        string[] parts = path.Split('/');
        return Engine.Objects.First(go => go.name == parts[0]).transform.Find(parts[1]).GetComponent<T>();
    }
}

public class LevelTests
{
    /// <summary>
    /// The getter reads `PlayerControl.Instance` on every use rather than caching it, so after a
    /// restart or reload it returns whichever instance is current.
    /// </summary>
    static PlayerControl P { get { return PlayerControl.Instance; } }
    // ---- play ----

    [Fact]
    public void Play_JoystickWalksAndJumpButtonJumpsDoubleJumpsFlutters()
    {
        using (Play play = new Play())
        {
            // Entering the first level from a fresh start must print the intro movie line.
            Assert.Contains("Movie: GameIntro.m4v", play.ToLevel(0, 0));
            play.Do("drag joystick 60 0", "wait 1");
            Assert.True(P.Position.x > 0.5f && P.Grounded);
            play.Do("press jump", "wait 0.1");
            Assert.True(P.Jump);
            // The 0.7 s and 0.6 s waits place each new press after the previous jump has begun.
            // This lets the presses step through jump, double jump and flutter jump while the
            // player is still in the air.
            play.Do("wait 0.7", "press jump", "wait 0.1");
            Assert.True(P.DoubleJump);
            play.Do("wait 0.6", "press jump", "wait 0.1");
            Assert.True(P.FlutterJump);
        }
    }

    [Fact]
    public void Play_HudFillsBearOnPickupAndPauseStopsTime()
    {
        using (Play play = InLevel.Enter())
        {
            // Walking right for 1.5 s reaches the first bear but not the second, so bear1 shows
            // filled and bear2 unfilled.
            play.Do("drag joystick 60 0", "wait 1.5", "release");
            Assert.Equal("bearFilled", InLevel.Ui<UITextureNode>("gameMenu/bear1").Texture.name);
            Assert.Equal("bearUnfilled", InLevel.Ui<UITextureNode>("gameMenu/bear2").Texture.name);
            play.Do("tap pause", "wait 0.5");
            // The position is taken after the pause has had 0.5 s to take hold. With the time
            // scale at 0, one more second must leave y exactly the same.
            Vector3 at = P.Position;
            play.Do("wait 1");
            Assert.Equal("Pause", play.State);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(at.y, P.Position.y);
        }
    }

    [Fact]
    public void Play_ControlsOffHidesJoystickAndJump()
    {
        using (Play play = InLevel.Enter("ScreenControls=0"))
        {
            // In the `look` listing, tappable nodes appear as "name [tap]". Each hidden control
            // must be both fully transparent and absent from that list, while pause stays
            // tappable.
            string look = play.Do("look");
            Assert.Equal(0f, InLevel.Ui<UITransformNode>("gameMenu/joystick").Transparency);
            Assert.Equal(0f, InLevel.Ui<UITransformNode>("gameMenu/jump").Transparency);
            Assert.DoesNotContain("joystick [tap]", look);
            Assert.Contains("pause [tap]", look);
        }
    }

    [Fact]
    public void Play_WorldTwoFirstLevelPlaysMiddleMovie()
    {
        // Eight levels of the first world at three bears each (24 bears) are saved before entering
        // world index 1, level 0, and `ToLevel` must print the middle movie line.
        using (Play play = new Play(InLevel.Stars(0, 8)))
            Assert.Contains("Movie: GameMiddle.m4v", play.ToLevel(1, 0));
    }

    // ---- level elements ----

    [Fact]
    public void Elements_SquishyFloorHoldsPlayerUp()
    {
        using (Play play = InLevel.Enter())
        {
            // Dropped from y 2 at x -1, the player must, after 3 s, rest between 0.2 and 0.45 and
            // count as grounded, held up by the floor's push.
            InLevel.Put(-1f, 2f);
            play.Do("wait 3");
            Assert.InRange(P.Position.y, 0.2f, 0.45f);
            Assert.True(P.Grounded);
            // turned over, the floor pushes down
            InLevel.Get("floor").transform.rotation = Quaternion.AngleAxis(180f, Vector3.right);
            // The 180° turn about x flips the floor's up direction. Placed at y 0.3, the player
            // must be pushed to a vertical velocity below -0.1 within 0.1 s.
            InLevel.Put(-1f, 0.3f);
            play.Do("wait 0.1");
            Assert.True(P.Velocity.y < -0.1f);
        }
    }

    [Fact]
    public void Elements_SquishySurfacePushesAlongItsNormalTurnedWithIt()
    {
        using (Play play = InLevel.Enter())
        {
            // Starting 0.3 above the surface's x position, the player must show an upward velocity
            // above 0.1 within 0.1 s.
            InLevel.Put("squishySurface", 0.3f);
            play.Do("wait 0.1");
            Assert.True(P.Velocity.y > 0.1f);
            // turned over, the surface pushes down
            InLevel.Get("squishySurface").transform.rotation = Quaternion.AngleAxis(180f, Vector3.forward);
            // This turn is about z, which flips the surface within the x-y plane, and the
            // velocity's sign must follow the flip.
            InLevel.Put("squishySurface", 0.3f);
            play.Do("wait 0.1");
            Assert.True(P.Velocity.y < -0.1f);
        }
    }

    [Fact]
    public void Elements_CellSquishesItsMeshAndSoundsCompressAndRelease()
    {
        using (Play play = InLevel.Enter())
        {
            Transform cell = InLevel.Get("cell").transform;
            Mesh mesh = cell.GetComponent<MeshFilter>().sharedMesh;
            // `Mesh.vertices` returns a copy, so this array is a fixed snapshot to compare against
            // while the shared mesh deforms.
            Vector3[] before = mesh.vertices;
            // The player starts 1.3 above the cell's origin and falls onto it.
            InLevel.Put(cell.position.x, cell.position.y + 1.3f);
            string heard = "";
            float moved = 0f, lowest = 99f;
            // Twenty steps of 0.05 s cover one second. Printed text is accumulated because the
            // compress and release sounds can appear in different steps.
            for (int i = 0; i < 20; i++)
            {
                heard += play.Do("wait 0.05", "look");
                // `Zip` pairs vertices by index, and the largest displacement seen in any step is
                // kept. A squish that springs back later still passes the 0.01 check.
                moved = Math.Max(moved, mesh.vertices.Zip(before, (a, b) => (a - b).magnitude).Max());
                lowest = Math.Min(lowest, P.Position.y);
            }
            Assert.Contains("sound: cellCompress", heard);
            Assert.Contains("sound: cellRelease", heard);
            Assert.True(moved > 0.01f);
            // The lowest y the player reaches must stay above the cell's origin, so the cell
            // yields without letting the player through.
            Assert.True(lowest > cell.position.y);
        }
    }

    [Fact]
    public void Elements_FlowZonePushesPlayerAndCarriesParticles()
    {
        using (Play play = InLevel.Enter())
        {
            // The particle mesh is read as quads of four vertices, one quad per particle.
            Mesh particles = InLevel.Get("flowParticles").GetComponent<MeshFilter>().sharedMesh;
            InLevel.Put(4f, 0.3f);
            // -9 lies below any emitted position, so the first counted particle replaces it.
            float farthest = -9f;
            for (int i = 0; i < 20; i++)
            {
                play.Do("wait 0.1");
                Vector3[] v = particles.vertices;
                // A quad whose first vertex is exactly at (0, 0) is skipped as unused. Otherwise
                // the particle's x is the midpoint of vertices 0 and 3; for example, 0.2 and 0.6
                // give 0.4.
                for (int p = 0; p < v.Length / 4; p++)
                    if (v[4 * p].x != 0f || v[4 * p].y != 0f) farthest = Math.Max(farthest, (v[4 * p].x + v[4 * p + 3].x) / 2f);
            }
            // Starting at x 4, two seconds in the zone must push the player past x 4.3. The
            // particle bound below means a particle was carried at least 0.1 beyond its emission
            // band, which ends at -1.0.
            Assert.True(P.Position.x > 4.3f);
            // emitted within 0.5 of x -1.5 (local); only the flow carries them further
            Assert.True(farthest > -0.9f);
        }
    }

    [Fact]
    public void Elements_RopeCatchesPlayerAndLaunchesOnJump()
    {
        using (Play play = InLevel.Enter())
        {
            Rope rope = InLevel.Get("rope").GetComponent<Rope>();
            InLevel.Put("rope", 0.3f);
            // The first jump tap comes 1.1 s after placement. 0.6 s later the player must be on
            // the rope and within 0.5 of its `Position`, comparing x and y only through the
            // `Vector2` cast.
            play.Do("wait 1.1", "tap jump", "wait 0.6");
            Assert.True(P.Rope);
            Assert.True(((Vector2)P.Position - rope.Position).magnitude < 0.5f);
            // The second jump tap must release the player with a horizontal speed of 6 ×
            // `RopeStrength` ± 0.5 (for a `RopeStrength` of 1, between 5.5 and 6.5) and some
            // upward speed.
            play.Do("wait 0.6", "tap jump");
            Assert.False(P.Rope);
            Assert.InRange(P.Velocity.x, 6f * rope.RopeStrength - 0.5f, 6f * rope.RopeStrength + 0.5f);
            Assert.True(P.Velocity.y > 0.5f);
        }
    }

    [Fact]
    public void Elements_SplineMoverPingPongsTargetBetweenEnds()
    {
        using (Play play = InLevel.Enter())
        {
            Transform target = InLevel.Get("moverTarget").transform;
            // 32 samples taken every 0.25 s cover 8 s of motion, long enough to see both ends and
            // the turn after them.
            float[] xs = new float[32];
            for (int i = 0; i < xs.Length; i++)
            {
                play.Do("wait 0.25");
                xs[i] = target.localPosition.x;
                Assert.InRange(target.localPosition.y, 0f, 0.5f);
            }
            // `IndexOf` returns the first sample at which each extreme is reached.
            int far = Array.IndexOf(xs, xs.Max()), near = Array.IndexOf(xs, xs.Min());
            // The target must pass 1.9 before it drops below 0.1, and the last sample must lie
            // above that low point. This shows it went out, came back and turned again; all
            // samples are printed if the check fails.
            Assert.True(xs[far] > 1.9f && xs[near] < 0.1f && far < near && xs[xs.Length - 1] > xs[near], string.Join(" ", xs));
        }
    }

    [Fact]
    public void Elements_CloudsScroll()
    {
        using (Play play = InLevel.Enter())
        {
            Renderer clouds = InLevel.Get("clouds").GetComponent<Renderer>();
            float before = clouds.material.GetTextureOffset("_NoiseTex").x;
            play.Do("wait 0.5");
            // A change of 0.4 to 0.6 in the x offset over 0.5 s allows a scroll rate of about one
            // texture unit per second, ± 20%.
            Assert.InRange(clouds.material.GetTextureOffset("_NoiseTex").x - before, 0.4f, 0.6f);
        }
    }

    [Fact]
    public void Elements_VertexLightsFeedPlayersMaterialTheFourNearest()
    {
        using (Play play = InLevel.Enter())
        {
            Material m = P.GetComponent<Renderer>().sharedMaterial;
            // Reads the x of the four light-position vectors on the player's material and sorts
            // them, so the order of the slots does not matter.
            Func<float[]> fed = () => Enumerable.Range(1, 4).Select(k => m.GetVector("VertexLightPosition_" + k).x).OrderBy(x => x).ToArray();
            // the player's renderer is dynamic: the four lights nearest the camera
            Func<float[]> nearest = () => Engine.Objects.Select(go => go.GetComponent<VertexLight>()).Where(l => l != null)
                .OrderBy(l => ((Vector2)l.transform.position - (Vector2)Camera.main.transform.position).magnitude)
                .Take(4).Select(l => l.transform.position.x).OrderBy(x => x).ToArray();
            // `Assert.Equal` on two float arrays compares element by element and exactly, so the
            // positions fed to the material must match the computed nearest lights without
            // tolerance.
            float[] atEntry = fed();
            Assert.Equal(nearest(), atEntry);
            // After moving the player to the neuron and waiting 1.5 s, the material must hold the
            // new nearest four, and that set must differ from the one at entry.
            InLevel.Put("neuron", 0.3f);
            play.Do("wait 1.5");
            Assert.Equal(nearest(), fed());
            Assert.NotEqual(atEntry, fed());
        }
    }

    // ---- hazards and death ----

    [Fact]
    public void Hazards_MosquitoPatrolsThenPursuesAndKills()
    {
        using (Play play = InLevel.Enter())
        {
            // `GameObject.Find` returns only active objects, so the mosquito must already be
            // active when the level is entered.
            GameObject mosquito = GameObject.Find("MosquitoDeath-0");
            MosquitoTrack track = InLevel.Get("mosquitoTrack").GetComponent<MosquitoTrack>();
            float minX = 99f, maxX = -99f;
            // Over 2 s of patrol, the mosquito must stay within 1 of its track and never set
            // Engage, while covering more than 0.5 in x.
            for (int i = 0; i < 20; i++)
            {
                play.Do("wait 0.1");
                Vector3 p = mosquito.transform.localPosition;
                minX = Math.Min(minX, p.x); maxX = Math.Max(maxX, p.x);
                Assert.True(track.GetClosestPoint(p).distance < 1f);
                Assert.False(mosquito.GetComponent<Animator>().GetBool("Engage"));
            }
            Assert.True(maxX - minX > 0.5f);
            // Placing the player 1.8 right of the track's origin draws the pursuit. Within 3 s the
            // kill must print its death line and set the player's `Mosquito` flag.
            InLevel.Put(track.transform.position.x + 1.8f, 0.3f);
            string printed = play.Do("wait 3");
            Assert.Contains("Analytics: /Nightmare/World_1/Level_1 Death Mosquito-0 1", printed);
            Assert.True(P.Mosquito);
        }
    }

    [Fact]
    public void Hazards_NeuronStunsMosquitoAndPulsesItsLight()
    {
        using (Play play = InLevel.Enter())
        {
            MosquitoControl mosquito = GameObject.Find("MosquitoDeath-0").GetComponent<MosquitoControl>();
            VertexLight light = InLevel.Get("light1").GetComponent<VertexLight>();
            InLevel.Put("neuron", 0.3f);
            // Starting low at 9 and high at 0 lets the first intensity sample replace both.
            float low = 9f, high = 0f;
            for (int i = 0; i < 20; i++)
            {
                play.Do("wait 0.1");
                low = Math.Min(low, light.Intensity); high = Math.Max(high, light.Intensity);
            }
            Assert.True(mosquito.stunned);
            // A pulse here means a peak above 1.5 and a swing of more than 0.5 between the lowest
            // and highest sampled intensity.
            Assert.True(high > 1.5f && high - low > 0.5f);
            InLevel.Put(0f, 0.3f);
            // Six seconds away from the neuron must end the stun and return the light's intensity
            // to exactly 0.5.
            play.Do("wait 6");
            Assert.False(mosquito.stunned);
            Assert.Equal(0.5f, light.Intensity);
        }
    }

    [Fact]
    public void Hazards_StabberStrikesPlayerInRange()
    {
        using (Play play = InLevel.Enter())
        {
            // in its reach but out of its strike, and away again: the chain turns to the player and back to rest
            Transform joint = InLevel.Get("stabber_01_Jnt").transform;
            // `joint.up` is a unit vector, and two unit vectors at angle θ lie 2·sin(θ/2) apart. A
            // difference above 1 therefore means the joint turned by more than 60°.
            Vector3 rest = joint.up;
            InLevel.Put(InLevel.Get("stabber").transform.position.x - 2.5f, 0.3f);
            play.Do("wait 0.5");
            Assert.True((joint.up - rest).magnitude > 1f);
            // After one second back at x 0, the difference must fall below 0.01, meaning the chain
            // is at rest again.
            InLevel.Put(0f, 0.3f);
            play.Do("wait 1");
            Assert.True((joint.up - rest).magnitude < 0.01f);
            InLevel.Put("stabber", 0.3f);
            // The death line is matched only up to "Stabber-", so the stabber's index is left out
            // of the check.
            Assert.Contains("Analytics: /Nightmare/World_1/Level_1 Death Stabber-", play.Do("wait 1"));
            Assert.Equal("Dead", play.State);
            // After the strike, the player must be above y 1.
            Assert.True(P.Position.y > 1f);
        }
    }

    [Fact]
    public void Hazards_DeathZoneKillsShowsNextFactAndRetryReloads()
    {
        using (Play play = InLevel.Enter())
        {
            // the acid pool lies left of the entry
            Assert.Contains("Analytics: /Nightmare/World_1/Level_1 Death Environment-0 1", play.Do("drag joystick -60 0", "wait 2", "release", "wait 4"));
            Assert.Equal("Dead", play.State);
            Assert.True(P.Acid);
            // Each death shows the next fact, so the first and second deaths here must show the
            // two different, fixed openings checked.
            Assert.StartsWith("Today 1.4 million", InLevel.Ui<UITextNode>("deathMenu/text").Text);
            // Resuming from the death menu reloads the level: the state returns to Game, the dead
            // flag is cleared and the player is back at x 0.
            play.Do("tap onResume", "wait 1");
            Assert.Equal("Game", play.State);
            Assert.False(GameManager.Instance.PlayerIsDead);
            Assert.Equal(0f, P.Position.x);
            InLevel.Put("EnvironmentDeath-0", 0.5f);
            play.Do("wait 4");
            Assert.StartsWith("Malaria is a mosquito-borne", InLevel.Ui<UITextNode>("deathMenu/text").Text);
        }
    }

    [Fact]
    public void Hazards_DeathScreenGiveOpensDonationAndMenuGoesToLevelSelect()
    {
        using (Play play = InLevel.Enter())
        {
            InLevel.Put("EnvironmentDeath-0", 0.5f);
            // The 4 s wait lets the death menu appear before Give is tapped, and that one tap must
            // both log analytics and open the page.
            string printed = play.Do("wait 4", "tap onGive");
            Assert.Contains("Analytics: /Nightmare/World_1/Level_1/death URL http://www.charity.example/Nightmare 1", printed);
            Assert.Contains("Open URL: http://www.charity.example/Nightmare", printed);
            // Quit on the death menu leads to level select.
            play.Do("tap onQuit", "wait 1");
            Assert.Equal("LevelSelect", play.State);
        }
    }

    // ---- level complete ----

    [Fact]
    public void Complete_ExitSavesBearsAndNextTurnsThenGoesOn()
    {
        using (Play play = InLevel.Enter())
        {
            // Eleven seconds of walking right reaches the exit with every bear, so three bears are
            // stored for world 0, level 0.
            play.Do("drag joystick 60 0", "wait 11", "release", "wait 1");
            Assert.Equal("LevelComplete", play.State);
            Assert.Equal(3, PlayerPrefs.GetInt("W:0_L:0_Stars"));
            Assert.Equal("Bears saved:    3/3", InLevel.Ui<UITextNode>("levelCompleteMenu/bearCount").Text);
            // On the first page, learn opens nothing. Next turns to a second page without leaving
            // LevelComplete, and there learn opens the page and logs it. A further next starts
            // level index 1.
            Assert.DoesNotContain("Open URL", play.Do("tap learn"));
            play.Do("tap next", "wait 0.6");
            Assert.Equal("LevelComplete", play.State);
            string learn = play.Do("tap learn");
            Assert.Contains("Open URL: http://www.charity.example/Nightmare", learn);
            Assert.Contains("Analytics: /Nightmare/World_1/Level_1/complete URL", learn);
            play.Do("tap next", "wait 2");
            Assert.Equal("Game", play.State);
            Assert.Equal(1, GameManager.Instance.CurrentLevel);
        }
    }

    [Fact]
    public void Complete_KeepsBestCountAndLockedNextGoesToLevelSelect()
    {
        using (Play play = InLevel.Enter("VERSION=2\nW:0_L:0_Stars=1"))
        {
            // Placed straight at the exit, the player saves no bears: the menu shows 0/3, but the
            // stored best of 1 stays.
            InLevel.Put("exit", 0.8f);
            play.Do("wait 2");
            Assert.Equal("Bears saved:    0/3", InLevel.Ui<UITextNode>("levelCompleteMenu/bearCount").Text);
            Assert.Equal(1, PlayerPrefs.GetInt("W:0_L:0_Stars"));
            // The first next turns the page. The second, with the next level still locked at this
            // bear count, must lead to level select instead of a new level.
            play.Do("tap next", "wait 0.6", "tap next", "wait 1");
            Assert.Equal("LevelSelect", play.State);
        }
    }

    [Fact]
    public void Complete_RestartReplaysAndMenuQuitsToLevelSelect()
    {
        using (Play play = InLevel.Enter())
        {
            InLevel.Put("exit", 0.8f);
            // Restart from the complete menu replays the level from x 0. After reaching the exit
            // again, quit leads to level select.
            play.Do("wait 2", "tap restart", "wait 2");
            Assert.Equal("Game", play.State);
            Assert.Equal(0f, P.Position.x);
            InLevel.Put("exit", 0.8f);
            play.Do("wait 2", "tap quit", "wait 1");
            Assert.Equal("LevelSelect", play.State);
        }
    }

    [Fact]
    public void Complete_WorldOneEndPlaysMiddleMovieAndGoesToWorldTwo()
    {
        // World 0, level 11 is entered with eight levels of that world saved at three bears each.
        using (Play play = InLevel.Enter(InLevel.Stars(0, 8), 0, 11))
        {
            InLevel.Put("exit", 0.8f);
            // Finishing it must print the middle movie line and then start world index 1, level 0.
            Assert.Contains("Movie: GameMiddle.m4v", play.Do("wait 2"));
            Assert.Equal("Game", play.State);
            Assert.Equal(1, GameManager.Instance.CurrentWorld);
            Assert.Equal(0, GameManager.Instance.CurrentLevel);
        }
    }

    [Fact]
    public void Complete_WorldTwoEndPlaysFinaleAndCreditsCannotBeSkipped()
    {
        // The two `Stars` results are joined with "\n" because neither ends in a newline. The save
        // then holds all twelve levels of world 0 and two of world 1, each at three bears.
        using (Play play = InLevel.Enter(InLevel.Stars(0, 12) + "\n" + InLevel.Stars(1, 2), 1, 8))
        {
            InLevel.Put("exit", 0.8f);
            Assert.Contains("Movie: GameEnd.m4v", play.Do("wait 2"));
            // Skip is tapped during the finale, yet a second later the state must be Credits.
            play.Do("tap skip", "wait 1");
            Assert.Equal("Credits", play.State);
        }
    }

    // ---- music and sound ----

    [Fact]
    public void Sound_LevelCrossFadesToItsTrack()
    {
        using (Play play = new Play())
        {
            // The home screen plays track 0 at volume 0.35. One second into the level, track 1
            // must play at the same volume and track 0 must no longer be listed.
            Assert.Contains("sound: musicTrack0 volume 0.35", play.Do("wait 1", "look"));
            play.ToLevel(0, 0);
            string look = play.Do("wait 1", "look");
            Assert.Contains("sound: musicTrack1 volume 0.35", look);
            Assert.DoesNotContain("musicTrack0", look);
        }
    }

    [Fact]
    public void Sound_JumpBearAndDeathPlayThroughThePool()
    {
        using (Play play = InLevel.Enter())
        {
            // Each sound is looked for in the listing right after its trigger: the jump, then the
            // bear pickup at full volume and centre pan, then the death.
            Assert.Contains("sound: primaryJump", play.Do("press jump", "wait 0.1", "look"));
            InLevel.Put("bear1", 0.3f);
            Assert.Contains("sound: teddy0 volume 1.00 pan 0.00", play.Do("wait 0.2", "look"));
            InLevel.Put("EnvironmentDeath-0", 0.5f);
            Assert.Contains("sound: death", play.Do("wait 0.2", "look"));
        }
    }

    [Fact]
    public void Sound_MosquitoBuzzGrowsNearIt()
    {
        using (Play play = InLevel.Enter())
        {
            // `Engine.Objects` is searched directly rather than through `InLevel.Get`, so this
            // source is found without a `LevelManager` at its root.
            AudioSource buzz = Engine.Objects.First(go => go.name == "mosquitoSource").GetComponent<AudioSource>();
            play.Do("wait 0.5");
            float far = buzz.volume;
            InLevel.Put("neuron", 0.3f);
            play.Do("wait 0.5");
            // Near the neuron, the buzz must be playing and louder than its far volume by more
            // than 0.1. On failure the message shows both volumes.
            Assert.True(buzz.isPlaying && buzz.volume > far + 0.1f, far + " -> " + buzz.volume);
            Assert.True(buzz.pan < 0f);
        }
    }

    [Fact]
    public void Sound_FlowZoneIsHeard()
    {
        using (Play play = InLevel.Enter())
        {
            InLevel.Put(4f, 0.3f);
            play.Do("wait 0.5");
            AudioSource flow = Engine.Objects.First(go => go.name == "flowSource").GetComponent<AudioSource>();
            Assert.True(flow.volume > 0.1f);
            // On failure the message names the clip, or says there is none.
            Assert.True(flow.isPlaying, "the flow source plays " + (flow.clip == null ? "no clip" : flow.clip.name));
            InLevel.Put(0f, 0.3f);
            // Three seconds after the player leaves the zone, the flow loop must no longer appear
            // in the listing.
            Assert.DoesNotContain("flowLoop", play.Do("wait 3", "look"));
        }
    }

    [Fact]
    public void Sound_WalkingPlaysFootstepsAndStandingStillNone()
    {
        using (Play play = InLevel.Enter())
        {
            // Standing still for a second prints no footsteps, while a second of walking must
            // print them.
            Assert.DoesNotContain("sound: footstep", play.Do("wait 1", "look"));
            Assert.Contains("sound: footstep", play.Do("drag joystick 60 0", "wait 1", "look"));
        }
    }

    [Fact]
    public void Sound_TrailerModeKeepsMusicOff()
    {
        using (Play play = new Play())
        {
            // `GameManager.Instance` can still be null right after construction, so frames are
            // run, at most 600, until it exists. The trailer flag has to be set before `ToLevel`,
            // and both `ToLevel`'s text and a listing are checked.
            for (int i = 0; i < 600 && GameManager.Instance == null; i++) Engine.RunFrame();
            GameManager.Instance.trailerMode = true;
            Assert.DoesNotContain("musicTrack", play.ToLevel(0, 0) + play.Do("look"));
        }
    }

    // ---- UI animation parts ----

    [Fact]
    public void Ui_TimelineSlidesItsNodeOnLeftClickAndBackOnRightClickOnlyOnTheAnimatedAxis()
    {
        using (Play play = InLevel.Enter())
        {
            // The node is first placed at x 468, so every expected position is known. A jump tap
            // slides it toward 668, the right command moves it back to 468, and y stays at 100
            // throughout.
            InLevel.Ui<UITransformNode>("gameMenu/timeline").Position = new Vector2(468f, 100f);
            Assert.Matches(@"timeline at \(5\d\d\.\d\d, 100\.00\) moving", play.Do("tap jump", "wait 0.5", "look"));
            // A position followed at once by a line break carries no "moving" marker, so the node
            // has settled at its end point.
            Assert.Contains("timeline at (668.00, 100.00)" + Environment.NewLine, play.Do("wait 1", "look"));
            Assert.Matches(@"timeline at \(6\d\d\.\d\d, 100\.00\) moving", play.Do("right", "look"));
            Assert.Contains("timeline at (468.00, 100.00)" + Environment.NewLine, play.Do("wait 0.5", "look"));
        }
    }
}
