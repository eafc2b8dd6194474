using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings read during play. The sound flag is SoundHandler's, which loads and saves it with
/// its toggle; the third-person camera mode is kept here.
/// </summary>
public class SettingsManager : MonoBehaviour
{
    public delegate void ThirdPersonModeChangeEvent(bool enable);
    public static event ThirdPersonModeChangeEvent OnThirdPersonModeChange;

    public static bool enableThirdPersonMode = true;
    public static bool enableSounds { get { return SoundHandler.enableSounds; } }

    public Toggle thirdPersonToggle;

    private string ENABLE_THIRD_PERSON = "enableThirdPersonMode";

    void OnEnable()
    {
        enableThirdPersonMode = PlayerPrefs.GetInt(ENABLE_THIRD_PERSON, 1) > 0;
        if (thirdPersonToggle != null)
            thirdPersonToggle.isOn = enableThirdPersonMode;
    }

    public void SetThirdPersonMode(bool enable)
    {
        enableThirdPersonMode = enable;
        PlayerPrefs.SetInt(ENABLE_THIRD_PERSON, enable ? 1 : 0);
        PlayerPrefs.Save();

        if (OnThirdPersonModeChange != null)
            OnThirdPersonModeChange(enable);
    }
}
