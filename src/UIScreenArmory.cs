/*
 * Armory screen that switches the menu camera into armory mode while shown, switches it back when
 * hidden, and marks the armory manager initialized.
 */
using UnityEngine;

public class UIScreenArmory : UIScreen 
{
    public ArmoryManager armoryManager;
    Camera mainCamera;

    protected override void ActionsOnActivation()
    {
        // The camera is looked up in FindComponents; if none was found, the mode switch is
        // skipped.
        if (mainCamera != null)
            mainCamera.GetComponent<CameraMenu>().ActivateArmoryCameraMode(true);

        armoryManager.initialized = true;
    }
    protected override void ActionsOnDeactivation()
    {
        if (mainCamera != null)
            mainCamera.GetComponent<CameraMenu>().ActivateArmoryCameraMode(false);
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        
        mainCamera = ObjectFinder.GetCamera();
    }
}
