/*
 * Level-selection screen that, each time it opens, passes the UI manager's current game mode to
 * every level button and shows the one banner panel matching that mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenLevelsList : UIScreen 
{
	public GameObject singleplayerModeBannerPanel;
	public GameObject multiplayerModeAssaultBannerPanel;
    public GameObject multiplayerModeCoopBannerPanel;
    public GameObject multiplayerModeDmBannerPanel;

    LevelButton[] levelButtons;

    protected override void ActionsOnActivation()
    {
        PrepareLevelList();
    }
    protected override void ActionsOnDeactivation()
    {
    }

    protected void PrepareLevelList()
	{
		string gameMode = uiManager.GameMode;
		
		foreach(LevelButton levelButton in levelButtons)
			levelButton.GameMode = gameMode;
		
		// All banners are hidden first so only the matched one stays visible after the mode
		// changes.
		singleplayerModeBannerPanel.SetActive(false);
		multiplayerModeAssaultBannerPanel.SetActive(false);
        multiplayerModeCoopBannerPanel.SetActive(false);
        multiplayerModeDmBannerPanel.SetActive(false);
        
        switch(gameMode)
		{
			case("single"):
				singleplayerModeBannerPanel.SetActive(true);
				break;
			case("PVE"):
                multiplayerModeCoopBannerPanel.SetActive(true);
				break;
            case("PVP"):
                multiplayerModeDmBannerPanel.SetActive(true);
                break;
			case("Assault"):
				multiplayerModeAssaultBannerPanel.SetActive(true);
				break;
			// Unknown modes fall back to the singleplayer banner.
			default:
				singleplayerModeBannerPanel.SetActive(true);
				break;
		}
	}

    protected override void FindComponents()
    {
        base.FindComponents();

        // Passing true includes inactive children, so buttons hidden at startup still receive the
        // mode.
        levelButtons = GetComponentsInChildren<LevelButton>(true);
    }
}
