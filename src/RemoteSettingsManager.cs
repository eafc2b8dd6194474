/// <summary>
/// Settings that the game's server may change after release: the newest app version and the
/// experience progression. Without a server the defaults stand.
/// </summary>
public static class RemoteSettingsManager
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
}
