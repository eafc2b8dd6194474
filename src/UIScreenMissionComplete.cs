/*
 * Mission-complete screen that, when activated, looks up the game manager and shows its unlock
 * bonus value as text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenMissionComplete : UIScreen 
{
    public Text unlockBonusText;

    GameManager gameManager;

    protected override void ActionsOnActivation()
    {
        gameManager = ObjectFinder.GetGameManager();
        unlockBonusText.text = gameManager.UnlockBonus.ToString();
    }

    protected override void ActionsOnDeactivation()
    {
        
    }	
}
