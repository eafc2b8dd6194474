/*
 * Shows one UIScreen child at a time, holding the shown one in activeUiScreen, and keeps the open
 * single screens in a list with the newest last. ChangeMode needs FindComponents to have filled
 * uiScreens first, or it meets a null array. EscapeCooldownCor sets escapeCooldown for 0.3
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one UIScreen at a time and keeps the open single screens, newest last, for Escape.
/// </summary>
public class UIManager : MonoBehaviour
{
    public UIScreen.UIScreenType defaultScreen;

    protected UIScreen[] uiScreens;
    protected List<UISingleScreenBase> singleScreens = new List<UISingleScreenBase>();
    protected UIScreen activeUiScreen;
    protected bool escapeCooldown;
    protected AudioSource clickSource;

    public string GameMode { get; set; }

    protected virtual void FindComponents()
    {
        uiScreens = GetComponentsInChildren<UIScreen>(true);
    }

    public void ChangeMode(UIScreen.UIScreenType screenType)
    {
        // Showing the screen already shown would start its fade-out and fade-in together.
        if (activeUiScreen != null && activeUiScreen.screenType == screenType)
            return;

        // If no screen has the asked type, the current screen stays shown.
        foreach (UIScreen screen in uiScreens)
        {
            if (screen.screenType == screenType)
            {
                if (activeUiScreen != null)
                    activeUiScreen.DeactivateScreen();

                activeUiScreen = screen;
                screen.Localize();
                screen.ActivateScreen();
                return;
            }
        }
    }

    public void GoToDefaultScreen()
    {
        ChangeMode(defaultScreen);
    }

    public void AddToActiveSingleScreens(UISingleScreenBase screen, bool add)
    {
        // Removing first keeps each screen in the list at most once and moves a re-added screen to
        // the end, as the newest.
        singleScreens.Remove(screen);
        if (add)
            singleScreens.Add(screen);
    }

    public void CloseLastSingleScreen()
    {
        // This throws when no single screen is open. It only deactivates the screen and does not
        // take it off the list.
        singleScreens[singleScreens.Count - 1].DeactivateScreen();
    }

    protected IEnumerator EscapeCooldownCor()
    {
        escapeCooldown = true;
        yield return new WaitForSeconds(0.3f);
        escapeCooldown = false;
    }

    public void clickPlay()
    {
        if (clickSource != null && SoundHandler.enableClicks)
            clickSource.Play();
    }

    public virtual void ShowSignInButton(bool show)
    {
    }

    public virtual void ShowLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }
}
