/*
 * Checks game rules at two levels: plain functions (spline evaluation and closest point, spring
 * smoothing, ease-out) and play inside the level (the bear and death-zone triggers, the mosquito
 * and its net, the rope's catch delay, the nearest vertex lights given to a material, and sounds
 * placed against the camera). The level tests open a Play in a using block and place the player
 * with InLevel.Put. They advance play with Do commands such as "wait 0.2" or "tap jump", then read
 * component state, singletons, or the text that "look" returns.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Spline = QuadraticBezierSpline2D;

public class SplineRuleTests
{
    /// <summary>
    /// The inner pair sits on opposite sides of the x axis, (1, 2) above and (3, -1) below, so the
    /// curve bends both ways.
    /// </summary>
    static readonly Vector2[] bend = { new Vector2(0f, 0f), new Vector2(1f, 2f), new Vector2(3f, -1f), new Vector2(4f, 1f) };

    /// <summary>
    /// Compares by distance within 1e-4, not exactly; a failure message shows the actual x and y.
    /// </summary>
    static void Near(Vector2 expected, Vector2 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-4f, "(" + actual.x + ", " + actual.y + ")");
    }

    [Fact]
    public void OpenSplineRunsFromFirstPointToLast()
    {
        Near(bend[0], Spline.EvaluateSplinePosition(0f, bend, CurveType.Open));
        Near(bend[3], Spline.EvaluateSplinePosition(1f, bend, CurveType.Open));
        // between the two segments: midway between the inner points
        Near(new Vector2(2f, 0.5f), Spline.EvaluateSplinePosition(0.5f, bend, CurveType.Open));
    }

    [Fact]
    public void ClosedSplineWrapsAround()
    {
        Vector2 start = Spline.EvaluateSplinePosition(0f, bend, CurveType.Closed);
        Near(start, Spline.EvaluateSplinePosition(1f, bend, CurveType.Closed));
        // Just below 1 must already be within 1e-4 of the start, so the closed curve has no jump
        // where t wraps.
        Near(start, Spline.EvaluateSplinePosition(0.999999f, bend, CurveType.Closed));
        Assert.True((start - Spline.EvaluateSplinePosition(0.5f, bend, CurveType.Closed)).magnitude > 1f);
    }

    [Fact]
    public void ClosestPointGivesParameterAndDistance()
    {
        // The points are evenly spaced on the x axis, so the curve is the segment from x = 0 to 4;
        // (3.1, 1) is nearest at x = 3.1, which the asserts expect at t = 3.1 / 4 = 0.775 and
        // distance 1.
        Vector2[] line = { new Vector2(0f, 0f), new Vector2(2f, 0f), new Vector2(4f, 0f) };
        ClosestPoint2D above = Spline.GetClosestPoint(new Vector2(3.1f, 1f), line, CurveType.Open, 20);
        Assert.InRange(above.t, 0.774f, 0.776f);
        Assert.InRange(above.distance, 0.999f, 1.001f);
        // A point behind the start clamps to exactly t = 0, at distance 2 from (0, 0).
        ClosestPoint2D beyond = Spline.GetClosestPoint(new Vector2(-2f, 0f), line, CurveType.Open, 20);
        Assert.Equal(0f, beyond.t);
        Assert.InRange(beyond.distance, 1.999f, 2.001f);
    }
}

public class SmoothingRuleTests
{
    [Fact]
    public void SpringReachesTargetWithoutOvershootAndZeroStepLeavesIt()
    {
        float x = 0f, v = 0f;
        // 120 steps of 1/60 give two seconds of updates; no step may pass the target 1, and the
        // end must be within 0.01 of it.
        for (int i = 0; i < 120; i++)
        {
            x = Smoothing.SpringSmooth(x, 1f, ref v, 0.5f, 1f / 60f);
            Assert.True(x <= 1f);
        }
        Assert.InRange(x, 0.99f, 1f);
        // Saves the velocity so the zero-step call can be shown to return 0.3 unchanged and leave
        // the velocity as it was.
        float still = v;
        Assert.Equal(0.3f, Smoothing.SpringSmooth(0.3f, 1f, ref v, 0.5f, 0f));
        Assert.Equal(still, v);
    }

    [Fact]
    public void SinusoidalEaseOutClampsToZeroAndOne()
    {
        // Below 0 gives exactly 0, above 1 gives 1 to five decimals, and 0.5 gives √0.5 ≈ 0.70711,
        // which is sin(0.5 · π/2).
        Assert.Equal(0f, Smoothing.SinusoidalEaseOut(-2f));
        Assert.Equal(1f, Smoothing.SinusoidalEaseOut(3f), 5);
        Assert.Equal(Mathf.Sqrt(0.5f), Smoothing.SinusoidalEaseOut(0.5f), 5);
    }
}

public class TriggerRuleTests
{
    // A body on the player's layer that is not the player.
    static GameObject Crate(string at)
    {
        GameObject crate = new GameObject("crate");
        crate.layer = Constants.Layer_Player;
        crate.AddComponent<Rigidbody>();
        crate.AddComponent<BoxCollider>();
        crate.transform.position = InLevel.Get(at).transform.position;
        return crate;
    }

    [Fact]
    public void BearIsCollectedByThePlayerOnlyOnceAndRestoredWhenLevelBegins()
    {
        using (Play play = InLevel.Enter())
        {
            GameObject bear = InLevel.Get("bear1");
            // A crate resting on the bear for 0.2 s must not collect it; the player moved there
            // next does, which also hides its renderer.
            Crate("bear1");
            play.Do("wait 0.2");
            Assert.False(bear.GetComponent<CollectibleBear>().Collected);
            InLevel.Put("bear1", 0.3f);
            play.Do("wait 0.2");
            Assert.True(bear.GetComponent<CollectibleBear>().Collected);
            Assert.False(bear.GetComponent<Renderer>().enabled);
            // After moving away and back, the look text after the second touch must not contain
            // teddy0, so the bear is not collected again.
            InLevel.Put(0f, 0.3f);
            play.Do("wait 1.2");
            InLevel.Put("bear1", 0.3f);
            Assert.DoesNotContain("teddy0", play.Do("wait 0.2", "look"));
            play.Do("tap pause", "wait 0.5", "tap onRestart", "wait 1");
            Assert.False(bear.GetComponent<CollectibleBear>().Collected);
            Assert.True(bear.GetComponent<Renderer>().enabled);
        }
    }

    [Fact]
    public void DeathZoneKillsOnlyThePlayer()
    {
        using (Play play = InLevel.Enter())
        {
            Crate("EnvironmentDeath-0");
            play.Do("wait 0.2");
            Assert.False(GameManager.Instance.PlayerIsDead);
            InLevel.Put("EnvironmentDeath-0", 0.5f);
            play.Do("wait 0.2");
            Assert.True(GameManager.Instance.PlayerIsDead);
            Assert.True(PlayerControl.Instance.Acid);
        }
    }
}

public class MosquitoRuleTests
{
    static Animator Mosquito { get { return GameObject.Find("MosquitoDeath-0").GetComponent<Animator>(); } }
    /// <summary>
    /// InNet is 0.7 left of the net object's x, and InReach is 1.8 right of the track's x; both are
    /// x values given to InLevel.Put.
    /// </summary>
    static float InNet { get { return InLevel.Get("mosquitoNet").transform.position.x - 0.7f; } }
    static float InReach { get { return InLevel.Get("mosquitoTrack").transform.position.x + 1.8f; } }

    [Fact]
    public void PlayerInNetIsNotPursued()
    {
        using (Play play = InLevel.Enter())
        {
            InLevel.Put(InNet, 0.3f);
            // Thirty checks 0.1 s apart cover three seconds in the net, and Engage must be false
            // at each one.
            for (int i = 0; i < 30; i++)
            {
                play.Do("wait 0.1");
                Assert.True(PlayerControl.Instance.InMosquitoNet);
                Assert.False(Mosquito.GetBool("Engage"));
            }
        }
    }

    [Fact]
    public void PursuerReturnsToPatrolWhenPlayerEntersNet()
    {
        using (Play play = InLevel.Enter())
        {
            Transform mosquito = Mosquito.transform;
            MosquitoTrack track = InLevel.Get("mosquitoTrack").GetComponent<MosquitoTrack>();
            InLevel.Put(InReach, 0.3f);
            play.Do("wait 1");
            Assert.True(Mosquito.GetBool("Engage"));
            // The mosquito's distance from its track during pursuit; once the player is in the
            // net, the same measure must shrink.
            float away = track.GetClosestPoint(mosquito.localPosition).distance;
            InLevel.Put(InNet, 0.3f);
            play.Do("wait 1.5");
            Assert.False(Mosquito.GetBool("Engage"));
            Assert.True(track.GetClosestPoint(mosquito.localPosition).distance < away, "back towards its track");
            Assert.False(GameManager.Instance.PlayerIsDead);
        }
    }
}

public class RopeRuleTests
{
    [Fact]
    public void RopeCatchesOnlyAfterASecondAndIgnoresAnEarlyJump()
    {
        using (Play play = InLevel.Enter())
        {
            BoxCollider rope = InLevel.Get("rope").GetComponent<BoxCollider>();
            InLevel.Put("rope", 0.3f);
            play.Do("wait 0.2", "tap jump", "wait 0.4");
            Assert.True(PlayerControl.Instance.GetComponent<BoxCollider>().bounds.Intersects(rope.bounds));
            Assert.False(PlayerControl.Instance.Rope);
            int frames = 0;
            while (!PlayerControl.Instance.Rope && frames++ < 60) Engine.RunFrame();
            Assert.True(PlayerControl.Instance.Rope);
            play.Do("tap jump", "wait 0.1");
            Assert.True(PlayerControl.Instance.Rope);
        }
    }
}

public class CustomRendererRuleTests
{
    [Fact]
    public void MaterialGetsTheNearestFourOfFiveLightsInOrder()
    {
        using (Play play = new Play())
        {
            // Each light's intensity equals its x, so the y of each data vector shows which light
            // filled a slot; the nearest to the lit object at the origin are 1, 3, 5 and 7, which
            // are expected in slots 1 to 4 in that order, leaving out 9.
            foreach (float x in new[] { 1f, 5f, 7f, 9f, 3f })
            {
                GameObject go = new GameObject("light" + x);
                go.transform.position = new Vector3(x, 0f, 0f);
                VertexLight light = go.AddComponent<VertexLight>();
                Scenes.Set(light, "range", 1f);
                Scenes.Set(light, "intensity", x);
            }
            GameObject lit = new GameObject("lit");
            lit.AddComponent<MeshRenderer>();
            lit.AddComponent<CustomRenderer>();
            Material m = lit.GetComponent<Renderer>().sharedMaterial;
            Assert.Equal(new[] { 1f, 3f, 5f, 7f }, Enumerable.Range(1, 4).Select(k => m.GetVector("VertexLightPosition_" + k).x));
            Assert.Equal(new[] { 1f, 3f, 5f, 7f }, Enumerable.Range(1, 4).Select(k => m.GetVector("VertexLightData_" + k).y));
        }
    }
}

public class SoundPoolRuleTests
{
    [Fact]
    public void PositionedSoundIsPannedAndFadedByDistanceToCamera()
    {
        using (Play play = InLevel.Enter())
        {
            // The sound 25 units away must give no line, and the one 10 units right at volume 0.5
            // exactly one line, with volume 0.67 and pan 0.50.
            Vector2 camera = PlatformerCamera.Instance.Position;
            SoundEffects.Instance.PlayCellBounce(camera + new Vector2(10f, 0f), 0.5f);
            SoundEffects.Instance.PlayCellBounce(camera + new Vector2(-25f, 0f), 0.5f);
            string[] heard = play.Do("look").Split('\n').Where(l => l.Contains("cellBounce")).ToArray();
            Assert.Equal(new[] { "sound: cellBounce volume 0.67 pan 0.50" }, heard);
        }
    }
}
