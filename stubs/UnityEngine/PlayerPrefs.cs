// Stands in for UnityEngine.PlayerPrefs: saved settings kept in one text file (PLAYERPREFS_PATH, default PlayerPrefs.txt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string Path { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "PlayerPrefs.txt"; } }

        // A file of the other stand-ins, kept in the PlayerPrefs file's folder.
        internal static string Beside(string fileName)
        {
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)), fileName);
        }

        // One entry a line: kind (i or s), key and value, tab separated, with \, tab and newline escaped.
        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null)
                    return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(Path))
                    foreach (string line in File.ReadAllLines(Path))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length != 3)
                            continue;
                        string key = Unescape(parts[1]), value = Unescape(parts[2]);
                        prefs[key] = parts[0] == "i" ? int.Parse(value) : (object)value;
                    }
                return prefs;
            }
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { Prefs.Remove(key); }

        /// <summary>
        /// Unlike Unity, there are no float entries here: only ints and strings are kept and
        /// written.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { Prefs[key] = value; }

        public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { Prefs[key] = value; }

        /// <summary>
        /// Entries reach the file only here, and each call rewrites the whole file.
        /// </summary>
        public static void Save()
        {
            var text = new StringBuilder();
            foreach (var pair in Prefs)
                text.Append(pair.Value is int ? "i" : "s").Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value.ToString())).Append('\n');
            File.WriteAllText(Path, text.ToString());
        }

        /// <summary>
        /// Not a Unity member: it empties the entries in memory and leaves the file as it is until
        /// the next Save.
        /// </summary>
        internal static void Clear() { prefs = new Dictionary<string, object>(); }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var result = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}
