// Stands in for UnityEngine.RemoteSettings, the values that Unity's remote settings service gives:
// a plain key=value file beside the PlayerPrefs file, RemoteSettings.txt; a key it lacks gives the default.
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        static string Path { get { return PlayerPrefs.Beside("RemoteSettings.txt"); } }

        static string Get(string key)
        {
            if (File.Exists(Path))
                foreach (string line in File.ReadAllLines(Path))
                {
                    string[] parts = line.Split('=', 2);
                    if (parts.Length == 2 && parts[0].Trim() == key)
                        return parts[1].Trim();
                }
            return null;
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            float value;
            return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
