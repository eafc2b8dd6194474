using UnityEngine;
using Assets.Scripts.Common;

/// <summary>
/// Settings that the game's server may change after release: the newest app version and the
/// experience progression. The menu reads them when it starts; new progression constants are saved
/// with the previous ones for ExperienceVisualizer to rebuild its table.
/// </summary>
public class RemoteSettingsManager : MonoBehaviour
{
    public static int appVersion;
    public static bool versionChecked;

    // PlayerPrefs keys of the progression constants (B64X with CrystalsManager.expPswd).
    public static string levSettingsUpdatedK = "levSettingsUpdated";
    public static string prevProgrConstCountK = "prevProgrConstCount";
    public static string prevProgrConstSpeedK = "prevProgrConstSpeed";
    public static string progrConstCountK = "progrConstCount";
    public static string progrConstSpeedK = "progrConstSpeed";

    public static int defaultStartExpCount = 5000;
    public static float defaultLevelRiseSpeed = 1.08f;

    void Awake()
    {
        appVersion = RemoteSettings.GetInt("appVersion", 0);

        string count = RemoteSettings.GetInt(progrConstCountK, defaultStartExpCount).ToString();
        string speed = RemoteSettings.GetFloat(progrConstSpeedK, defaultLevelRiseSpeed).ToString();
        string savedCount = PlayerPrefs.GetString(progrConstCountK, B64X.Encrypt(defaultStartExpCount.ToString(), CrystalsManager.expPswd));
        string savedSpeed = PlayerPrefs.GetString(progrConstSpeedK, B64X.Encrypt(defaultLevelRiseSpeed.ToString(), CrystalsManager.expPswd));
        if (B64X.Decrypt(savedCount, CrystalsManager.expPswd) != count || B64X.Decrypt(savedSpeed, CrystalsManager.expPswd) != speed)
        {
            PlayerPrefs.SetString(prevProgrConstCountK, savedCount);
            PlayerPrefs.SetString(prevProgrConstSpeedK, savedSpeed);
            PlayerPrefs.SetString(progrConstCountK, B64X.Encrypt(count, CrystalsManager.expPswd));
            PlayerPrefs.SetString(progrConstSpeedK, B64X.Encrypt(speed, CrystalsManager.expPswd));
            PlayerPrefs.SetInt(levSettingsUpdatedK, 1);
            PlayerPrefs.Save();
        }
    }
}
