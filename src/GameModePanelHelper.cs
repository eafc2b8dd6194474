/*
 * ChangeMode hides all four mode panels and then switches on the one whose mode string matches, so
 * exactly one panel is visible after each call.
 */
using UnityEngine;

/// <summary>
/// Shows the panel of the game mode, as the level list shows its banner.
/// </summary>
public class GameModePanelHelper : MonoBehaviour
{
	public GameObject singleplayerModePanel;
	public GameObject multiplayerModeAssaultPanel;
	public GameObject multiplayerModeCoopPanel;
	public GameObject multiplayerModeDmPanel;

	public void ChangeMode(string gameMode)
	{
		// Hiding every panel first keeps the previous mode's panel from staying on beside the new
		// one.
		singleplayerModePanel.SetActive(false);
		multiplayerModeAssaultPanel.SetActive(false);
		multiplayerModeCoopPanel.SetActive(false);
		multiplayerModeDmPanel.SetActive(false);

		switch (gameMode)
		{
			case "PVE":
				multiplayerModeCoopPanel.SetActive(true);
				break;
			case "PVP":
				multiplayerModeDmPanel.SetActive(true);
				break;
			case "Assault":
				multiplayerModeAssaultPanel.SetActive(true);
				break;
			// Any other string, and null, shows the singleplayer panel.
			default:
				singleplayerModePanel.SetActive(true);
				break;
		}
	}
}
