using UnityEngine;

/// <summary>
/// A full screen of the UI. UIManager.ChangeMode shows one at a time; unlike the single screens,
/// a screen is not put on the list that Escape closes.
/// </summary>
public class UIScreen : UISingleScreenBase
{
    public enum UIScreenType
    {
        MenuMainUI,
        MenuSettingsUI,
        MenuLoginUI,
        MenuArmoryUI,
        MenuLevelsListUI,
        MenuMultiplayerUI,
        MenuTutorialUI,
        GameUI,
        GamePauseUI,
        GameRespawnUI,
        GameOverUI,
        GameMissionCompleteUI
    }

    public UIScreenType screenType;

    protected override void ActionsOnActivation()
    {
    }

    protected override void ActionsOnDeactivation()
    {
    }
}
