/*
 * Base for overlay screens that fade a CanvasGroup in and out using real time, so fades still run
 * when Time.timeScale is near zero. ActivateScreen and DeactivateScreen guard on screenActivated,
 * run the subclass hooks that register the screen with the UI manager, and start a fade coroutine
 * after stopping any previous one. Awake runs FindComponents, which starts the screen transparent.
 */
using UnityEngine;
using System.Collections;

public class UISingleScreenBase : MonoBehaviour 
{
    public float activateAnimTime = 0.2f;
    public float deactivateAnimTime = 0.2f;

    protected bool screenActivated;
    public bool ScreenActivated
    {
        get { return screenActivated; }
    }
    protected bool screenLocalized;
	
	protected CanvasGroup canvasGroup;
	protected UIManager uiManager;
	
	protected void Awake () 
	{
		FindComponents();
	}
	
    public virtual void ActivateScreen()
    {
        if (screenActivated)
            return;

        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();

        canvasGroup.interactable = true;
        screenActivated = true;
        // The object must be active before StartCoroutine, since Unity cannot start a coroutine on
        // an inactive GameObject.
        gameObject.SetActive(true);

        ActionsOnActivation();

        // Stopping first ends an unfinished fade-out, which would otherwise deactivate the object
        // after this fade-in.
        StopAllCoroutines();
        StartCoroutine(ActivateScreenCor());
	}

    public virtual void DeactivateScreen()
	{
        if (!screenActivated)
            return;
        
        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();

        canvasGroup.interactable = false;

        ActionsOnDeactivation();
        
        // The flag is cleared before the fade, so a new ActivateScreen during the fade-out is
        // accepted, and it ends the fade-out before its own fade-in.
        screenActivated = false;

        StopAllCoroutines();
        StartCoroutine(DeactivateScreenCor());
	}

    public virtual void Localize()
    {
        // Localization runs once per screen; later calls do nothing.
        if (!screenLocalized)
        {
            LocalisationManager.Initialise(gameObject);
            screenLocalized = true;
        }
    }

    protected IEnumerator ActivateScreenCor()
	{
        float effectStartTime = Time.realtimeSinceStartup;
        float effectEndTime = Time.realtimeSinceStartup + activateAnimTime;
        
        while (Time.realtimeSinceStartup <= effectEndTime)
        {
            // Alpha rises linearly; with activateAnimTime 0.2, 0.1 s after start gives 0.5, and
            // the assignment after the loop snaps it to exactly 1.
            canvasGroup.alpha = (Time.realtimeSinceStartup - effectStartTime) / activateAnimTime;
            yield return null;
        }
        canvasGroup.alpha = 1;

    }
	
    protected IEnumerator DeactivateScreenCor()
	{
        float effectStartTime = Time.realtimeSinceStartup;
        float effectEndTime = Time.realtimeSinceStartup + deactivateAnimTime;

        while (Time.realtimeSinceStartup <= effectEndTime)
        {
            canvasGroup.alpha = 1 - (Time.realtimeSinceStartup - effectStartTime) / deactivateAnimTime;
            yield return null;
        }
        canvasGroup.alpha = 0;

        // The object is deactivated only once the fade-out ends, which triggers OnDisable and
        // stops any remaining coroutines.
        gameObject.SetActive(false);
	}
	
	protected virtual void ActionsOnActivation()
	{
        if (uiManager != null)
            uiManager.AddToActiveSingleScreens(this, true);
	}
	
    protected virtual void ActionsOnDeactivation()
	{
        if (uiManager != null)
            uiManager.AddToActiveSingleScreens(this, false);
	}
	
	protected virtual void FindComponents()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0;
		uiManager = ObjectFinder.GetUIManager();
	}
	
	void OnDisable()
	{
        StopAllCoroutines();
	}
}
