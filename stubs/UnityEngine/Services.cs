// Stand-in for Unity's engine (UnityEngine): the device's services (movies, device info, log).
// Written from the game's calls; not Unity's code.
using System;

namespace UnityEngine
{
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public enum SystemLanguage { English, Russian, Chinese }

    public static class Handheld
    {
        // Prints the movie it would play.
        public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Console.WriteLine("Movie: " + path);
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return Environment.MachineName; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }
}
