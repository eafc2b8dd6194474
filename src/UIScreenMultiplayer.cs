/*
 * Multiplayer screen that, on activation, runs a resource check with a decrypted request string
 * and, if the check fails, localizes and shows the assigned panel.
 */
using UnityEngine;
using Assets.Scripts.Common;

public class UIScreenMultiplayer : UIScreen
{
    public string NetworkDNSDataRequest;
    public string NetworkDNSData;
    public string NetworkHTTPData;
    public UISingleScreenBase hackedPanel;

	protected override void ActionsOnActivation()
	{
        if (!ResourcesChecker.CheckResources(B64X.Decrypt(NetworkDNSDataRequest, NetworkDNSData + MenuManager.MidState), NetworkHTTPData))
        {
            LocalisationManager.Initialise(hackedPanel.gameObject);
            hackedPanel.ActivateScreen();
            
        }
	}

	protected override void ActionsOnDeactivation()
	{
	}
}
