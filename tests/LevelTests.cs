using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class Scratch
{
    static void Log(string s) { File.AppendAllText("/tmp/ex/log.txt", s + "\n"); }
    static string V(Vector3 v) { return $"({v.x:0.00},{v.y:0.00})"; }
    static string P() { var p = PlayerControl.Instance; return $"pos {V(p.Position)} vel {V(p.Velocity)} g {p.Grounded} rope {p.Rope} dead {GameManager.Instance.PlayerIsDead} state {GameManager.Instance.MenuState}"; }

    static Play Enter() { var play = new Play(); play.ToLevel(0, 0); return play; }
    static void At(float x, float y) { PlayerControl.Instance.Initialize(new Vector3(x, y, 0)); }

    [Fact]
    public void ExploreRope()
    {
        using (Play play = Enter())
        {
            Log("== rope");
            At(-2.5f, 0.3f);
            play.Do("wait 1.2");
            Log(P());
            play.Do("tap jump");
            var rc = GameObject.Find("rope").GetComponent<BoxCollider>();
            var pc = PlayerControl.Instance.GetComponent<BoxCollider>();
            for (int i = 0; i < 10; i++) { play.Do("wait 0.1"); Log(P() + " rt " + Scenes.Get<float>(PlayerControl.Instance, "ropeTimer") + " rb " + V(rc.bounds.min) + V(rc.bounds.max) + " pb " + V(pc.bounds.min) + V(pc.bounds.max) + " layer " + rc.gameObject.layer + " trig " + rc.isTrigger + " active " + rc.gameObject.activeInHierarchy + rc.enabled); }
            play.Do("tap jump");
            Log("jumped " + P());
            play.Do("wait 0.6");
            Log(P());
            Log(play.Do("tap jump"));
            for (int i = 0; i < 5; i++) { play.Do("wait 0.1"); Log(P()); }
        }
    }

    [Fact]
    public void ExploreCell()
    {
        using (Play play = Enter())
        {
            Log("== cell");
            var mesh = GameObject.Find("cell").GetComponent<MeshFilter>().sharedMesh;
            var v0 = mesh.vertices;
            At(-4.5f, 2.2f);
            for (int i = 0; i < 20; i++) { string o = play.Do("wait 0.1", "look"); Log(P() + " moved " + mesh.vertices.Zip(v0, (a, b) => (a - b).magnitude).Max() + " " + string.Join(";", o.Split('\n').Where(l => l.StartsWith("sound")))); }
        }
    }

    [Fact]
    public void ExploreNeuronMosquito()
    {
        using (Play play = Enter())
        {
            Log("== mosq");
            var m = GameObject.Find("MosquitoDeath-0");
            var an = m.GetComponent<Animator>();
            var light = GameObject.Find("light1").GetComponent<VertexLight>();
            for (int i = 0; i < 6; i++) { play.Do("wait 0.5"); Log(V(m.transform.position) + " engage " + an.GetBool("Engage") + " light " + light.Intensity); }
            At(-6f, 0.3f);
            for (int i = 0; i < 6; i++) { play.Do("wait 0.5"); Log(V(m.transform.position) + " stunned " + m.GetComponent<MosquitoControl>().stunned + " light " + light.Intensity + P()); }
            At(-12.5f, 0.3f);
            for (int i = 0; i < 12; i++) { string o = play.Do("wait 0.25"); Log(V(m.transform.position) + " engage " + an.GetBool("Engage") + " stunned " + m.GetComponent<MosquitoControl>().stunned + P() + o); }
        }
    }

    [Fact]
    public void ExploreStabberDeath()
    {
        using (Play play = Enter())
        {
            Log("== stab");
            At(-18f, 0.3f);
            for (int i = 0; i < 6; i++) { string o = play.Do("wait 0.25"); Log(P() + o); }
            Log(play.Do("wait 4", "look"));
            Log(play.Do("tap onResume", "wait 2", "look"));
            At(-21f, 0.5f);
            Log(play.Do("wait 4", "look"));
            Log(play.Do("tap onGive", "tap onQuit", "wait 2"));
        }
    }

    [Fact]
    public void Explore()
    {
        using (Play play = new Play())
        {
            Log("== enter\n" + play.ToLevel(0, 0));
            for (int i = 0; i < 6; i++) { play.Do("wait 0.5"); Log(P()); }
            // walk right to exit
            Log(play.Do("drag joystick 60 0"));
            for (int i = 0; i < 30; i++) { play.Do("wait 0.5"); Log(P()); if (play.State != "Game") break; }
            Log(play.Do("wait 1", "look"));
        }
    }
}
