// Stand-in for Unity's engine (UnityEngine): the player application (device pages are printed).
// Written from the game's calls; not Unity's code.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static void OpenURL(string url) { Console.WriteLine("Open URL: " + url); }

        // Replaces the scene after a few frames, reporting progress.
        public static AsyncOperation LoadLevelAsync(int index) { return Engine.LoadAsync(index); }

        // Adds the scene at the end of the frame.
        public static void LoadLevelAdditive(int index) { Engine.QueueAdditive(index); }
    }
}
