using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh game as the start builds it, with its own PlayerPrefs file, driven by the start's commands.
public sealed class Play : IDisposable
{
    readonly StringWriter printed = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly string prefs = Path.Combine(Path.GetTempPath(), "nightmare-test-" + Guid.NewGuid() + ".prefs");
    public readonly GameStart Game;

    // savedPrefs: "key=value" lines the game finds saved from an earlier run.
    public Play(string savedPrefs = null)
    {
        // The file must exist before GameStart is built to be read as saved; null leaves no file.
        if (savedPrefs != null) File.WriteAllText(prefs, savedPrefs);
        // FilePath and Console.Out are process-wide, which is why test parallelization is
        // disabled.
        PlayerPrefs.FilePath = prefs;
        Console.SetOut(printed);
        Game = new GameStart();
    }

    // Runs the commands and returns what was printed meanwhile.
    public string Do(params string[] commands)
    {
        // Output accumulates across calls, so only text printed after this offset belongs to these
        // commands.
        int from = printed.GetStringBuilder().Length;
        foreach (string command in commands) Game.Execute(command);
        return printed.ToString().Substring(from);
    }

    public string State { get { return Game.State; } }

    // From the splash through home, world select and level select into a level.
    public string ToLevel(int world, int level)
    {
        // World and level are zero-based: world 0 taps "world1".
        return Do("wait 1", "tap onTap", "wait 1.5", "tap world" + (world + 1), "wait 1.5", "tap level" + (level + 1), "wait 3");
    }

    public static T Find<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        return go == null ? null : go.GetComponent<T>();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefs);
    }
}
