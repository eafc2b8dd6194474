/*
 * Respawn screen that can re-enable the respawn button on activation, shows the director's
 * remaining respawn count, and disables the button on deactivation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenRespawn : UIScreen
{
    public Text respawnsLeftCount;
    public Button respawnButton;
    public bool activateRespawnButtonOnStart;

    protected override void ActionsOnActivation()
    {
        base.ActionsOnActivation();
        
        // Each optional reference is null-checked, so the screen works without a button, counter
        // or director.
        if (activateRespawnButtonOnStart && respawnButton != null)
             respawnButton.interactable = true;
        
        if (respawnsLeftCount != null)
        {
            Director director = ObjectFinder.GetDirector();

            if(director != null)
                respawnsLeftCount.text = director.RespawnCount.ToString();
        }
    }
    protected override void ActionsOnDeactivation()
    {
        base.ActionsOnDeactivation();
        
        if (respawnButton != null)
            respawnButton.interactable = false;
    }

}
