/*
 * Runs the base activation, then raises the controls-settings event on every ActivateScreen call.
 */
using UnityEngine;

public class UISingleScreenControlsSettings : UISingleScreenBase
{
    public override void ActivateScreen()
    {
        base.ActivateScreen();
        
        EventsAgregator.ControlElementsSettingsScreenActivated();
    }
}
