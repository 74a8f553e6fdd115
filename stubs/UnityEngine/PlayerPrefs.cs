// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a file (PlayerPrefs.txt)
// under Application.persistentDataPath. Save writes the file; quitting the loop saves too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // key -> (kind, value); kind is 'i' or 's'.
        static Dictionary<string, KeyValuePair<char, string>> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, KeyValuePair<char, string>> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, KeyValuePair<char, string>>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                    {
                        // kind \t escaped key \t escaped value
                        string[] parts = line.Split('\t');
                        if (parts.Length != 3 || parts[0].Length != 1) continue;
                        values[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
                    }
                }
                return values;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        public static void SetInt(string key, int value) => Values[key] = new KeyValuePair<char, string>('i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Values[key] = new KeyValuePair<char, string>('s', value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out var v) && v.Key == 'i' && int.TryParse(v.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : defaultValue;
        }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out var v) && v.Key == 's' ? v.Value : defaultValue;
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        /// <summary>
        /// Unity keeps prefs in a platform store, such as the registry on Windows; this stub
        /// rewrites a tab-separated text file holding every key each time.
        /// </summary>
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Values)
                sb.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }

        // Reloads from the file on next use (after the host changes the data folder).
        internal static void Reload() { values = null; }
    }
}
