// Stand-in for Unity's engine (UnityEngine): PlayerPrefs (int values kept in a "key=value" file).
// Written from the game's calls; not Unity's code.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string filePath = "nightmare.prefs";
        static Dictionary<string, int> values;

        // The save file; setting it drops the values read, so the next access reads the new file.
        public static string FilePath
        {
            get { return filePath; }
            set { filePath = value; values = null; }
        }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(filePath))
                    {
                        foreach (string line in File.ReadAllLines(filePath))
                        {
                            int eq = line.LastIndexOf('=');
                            if (eq > 0) values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
                        }
                    }
                }
                return values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static int GetInt(string key) { return Values.GetValueOrDefault(key); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> pair in Values) lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(filePath, lines);
        }
    }
}
