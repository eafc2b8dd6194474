/*
 * Pause screen that slows time to 1% when no network socket exists and restores normal speed on
 * close.
 */
using UnityEngine;
using BeardedManStudios.Network;

public class UIScreenPause : UIScreen 
{
	protected override void ActionsOnActivation()
	{
		if(Networking.PrimarySocket == null)
			Time.timeScale = 0.01f;
	}

	protected override void ActionsOnDeactivation()
	{
		Time.timeScale = 1f;
	}
}
