/*
 * In-game HUD screen that shows health bars while active and shows the additional game UI in every
 * scene except one named lobby.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIScreenGame : UIScreen 
{
    public GameObject gameAdditionalUI;
    public Canvas HealthBarsCanvas;
    bool showAdditionalUi;

    protected override void ActionsOnActivation()
    {
        gameAdditionalUI.SetActive(showAdditionalUi);
        HealthBarsCanvas.enabled = true;
    }
    protected override void ActionsOnDeactivation()
    {
        HealthBarsCanvas.enabled = false;
    }

    protected override void FindComponents()
    {
        base.FindComponents();

        // Decided once in FindComponents, so the scene at that moment fixes the choice for later
        // activations.
        if (SceneManager.GetActiveScene().name != "lobby")
        {
            showAdditionalUi = true;
        }
        else
        {
            showAdditionalUi = false;
        }
    }
}
