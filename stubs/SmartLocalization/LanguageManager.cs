// Stands in for SmartLocalization's LanguageManager: the game's texts in one language, read from the
// plain "key=value" file Resources/Language.txt that ships with the main code.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        static LanguageManager instance;
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                    foreach (string line in Resources.Load<TextAsset>("Language").text.Split('\n'))
                    {
                        int split = line.IndexOf('=');
                        if (split > 0)
                            instance.texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                    }
                }
                return instance;
            }
        }

        // null for a key the file lacks
        public string GetTextValue(string key)
        {
            string value;
            return key != null && texts.TryGetValue(key, out value) ? value : null;
        }
    }
}
