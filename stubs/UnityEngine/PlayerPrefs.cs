// Stand-in for the Unity engine (UnityEngine.dll): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // In memory; mirrored to the file named by UNITY_PLAYERPREFS (one key=value a line) when set.
    public static class PlayerPrefs
    {
        /// <summary>
        /// Loads the file on first access, and each SetString rewrites it, where Unity writes to
        /// disk on Save or quit.
        /// </summary>
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private static bool loaded;

        public static string GetString(string key, string defaultValue)
        {
            Load();
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Load();
            values[key] = value ?? "";
            Save();
        }

        public static float GetFloat(string key, float defaultValue)
        {
            Load();
            string text;
            float value;
            if (values.TryGetValue(key, out text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Clears memory only and leaves the file until the next SetString rewrites it, unlike
        /// Unity, which deletes the stored keys.
        /// </summary>
        public static void DeleteAll()
        {
            values.Clear();
            loaded = true;
        }

        private static void Load()
        {
            if (loaded)
            {
                return;
            }
            loaded = true;
            string file = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
            {
                int equals = line.IndexOf('=');
                if (equals > 0)
                {
                    values[line.Substring(0, equals)] = line.Substring(equals + 1);
                }
            }
        }

        private static void Save()
        {
            string file = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
            if (string.IsNullOrEmpty(file))
            {
                return;
            }
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in values)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            File.WriteAllLines(file, lines, new UTF8Encoding(false));
        }
    }
}
