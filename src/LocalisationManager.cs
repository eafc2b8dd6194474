using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Texts in the scenes hold a key of the language file; translating puts its value in place. A
/// text that is no key stays as it is.
/// </summary>
public static class LocalisationManager
{
    static LanguageManager languageManager;

    public static void Initialise()
    {
        languageManager = LanguageManager.Instance;
    }

    public static void Initialise(GameObject root)
    {
        foreach (Text text in root.GetComponentsInChildren<Text>(true))
            text.text = Translate(text.text);
    }

    public static string Translate(string key)
    {
        if (languageManager == null)
            Initialise();

        string value = languageManager.GetTextValue(key);
        return value != null ? value : key;
    }
}
