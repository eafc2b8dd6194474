/*
 * Hooks its Button's click to ChangeMode. ChangeMode stores setGameMode on the UIManager when that
 * string is non-empty, switches the UI to uiType and, if playClickSound is set, plays the click
 * sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeModeButton : MonoBehaviour
{
    
    public UIScreen.UIScreenType uiType;
    public string setGameMode;
    public bool playClickSound = true;

    private UIManager uiManager;

    // Use this for initialization
    void Awake()
    {
        uiManager = ObjectFinder.GetUIManager();

        Button button = GetComponent<Button>();
        button.onClick.AddListener(ChangeMode);
    }

    public void ChangeMode()
    {
        if(!string.IsNullOrEmpty(setGameMode))
        {
            uiManager.GameMode = setGameMode;
        }
        
        uiManager.ChangeMode(uiType);
        if (playClickSound)
        {
            uiManager.clickPlay();
        }
    }
}
