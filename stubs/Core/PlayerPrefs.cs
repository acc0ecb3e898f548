// Stand-in for UnityEngine's PlayerPrefs (plain, for running the scripts outside Unity): integers kept in
// <Application.persistentDataPath>/playerprefs.txt, one "key=value" a line, saved on every change.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        static bool loaded;

        static string FilePath => Path.Combine(EngineHost.DataPath, "playerprefs.txt");

        internal static void Load()
        {
            values.Clear();
            loaded = true;
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                int eq = line.LastIndexOf('=');
                if (eq > 0 && int.TryParse(line.Substring(eq + 1), out var v)) values[line.Substring(0, eq)] = v;
            }
        }

        static Dictionary<string, int> Values { get { if (!loaded) Load(); return values; } }

        static void Save()
        {
            Directory.CreateDirectory(EngineHost.DataPath);
            var lines = new List<string>();
            foreach (var pair in values) lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(FilePath, lines);
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Each set or delete rewrites the whole file at once. Unity keeps changes in memory until
        /// PlayerPrefs.Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }
}
