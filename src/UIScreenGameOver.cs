/*
 * Game-over screen that reports the result to the game manager, then shows the winner or loser
 * panel, the reward when positive, and the restart button as the manager allows.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenGameOver : UIScreen
{
	public GameObject winnerPanel;
	public GameObject looserPanel;
	public GameObject restartButton;
    
    public GameObject rewardGroup;
    public Text rewardText;
    
    GameManager gameManager;
	bool win;
	
	protected override void ActionsOnActivation()
	{
        gameManager = ObjectFinder.GetGameManager();
        win = gameManager.Win;
		gameManager.GameOverHandler(win);
 
 		winnerPanel.SetActive(win);
		looserPanel.SetActive(!win);

        int rewardVal = gameManager.GetReward();
        // A reward of zero or less hides the reward group instead of showing 0.
        if (rewardVal > 0)
        {
            rewardGroup.SetActive(true);
            rewardText.text = rewardVal.ToString();
        }
        else
            rewardGroup.SetActive(false);
        
        restartButton.SetActive(gameManager.GetRestartButtonStatus());
	}

	protected override void ActionsOnDeactivation()
	{
		
	}	
}
