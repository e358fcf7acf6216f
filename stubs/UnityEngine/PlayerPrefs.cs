// Stand-in for UnityEngine.PlayerPrefs (Unity engine): small saved settings, kept in a text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Int and string values by key, kept in FilePath as "key=type:value" lines (key and value
    /// escaped). Loaded on first use; written on each Set, Delete and Save.
    /// </summary>
    public static class PlayerPrefs
    {
        static string s_path;
        static Dictionary<string, object> s_values;

        /// <summary>Stand-in API: the file; default $UNITY_PREFS or playerprefs.txt in the current directory. Setting it reloads.</summary>
        public static string FilePath {
            get {
                if (s_path == null) {
                    string env = Environment.GetEnvironmentVariable("UNITY_PREFS");
                    s_path = string.IsNullOrEmpty(env) ? Path.Combine(Environment.CurrentDirectory, "playerprefs.txt") : env;
                }
                return s_path;
            }
            set { s_path = value; s_values = null; }
        }

        public static int GetInt(string key, int defaultValue) {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        /// <summary>Writes every value to FilePath.</summary>
        public static void Save() {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values) {
                string type = kv.Value is int ? "i" : "s";
                string val = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(Escape(kv.Key)).Append('=').Append(type).Append(':').Append(Escape(val)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        static Dictionary<string, object> Values {
            get {
                if (s_values == null) Load();
                return s_values;
            }
        }

        static void Load() {
            s_values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath)) {
                int eq = line.IndexOf('=');
                if (eq < 0 || line.Length < eq + 3) continue;
                string key = Unescape(line.Substring(0, eq));
                char type = line[eq + 1];
                string val = Unescape(line.Substring(eq + 3));
                if (type == 'i') s_values[key] = int.Parse(val, CultureInfo.InvariantCulture);
                else s_values[key] = val;
            }
        }

        // Backslash, newline, carriage return and '=' are escaped so each entry stays on one line.
        static string Escape(string s) {
            return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("=", "\\e");
        }
        static string Unescape(string s) {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 'e' ? '=' : c);
            }
            return sb.ToString();
        }
    }
}
