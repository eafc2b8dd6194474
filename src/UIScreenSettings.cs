/*
 * Settings screen that shows either a Google Play sign-in panel or a signed-in panel on Android,
 * and hides both on other platforms.
 */
using UnityEngine;

public class UIScreenSettings : UIScreen 
{
    public GameObject gpSignInPanel;
    public GameObject gpSignedInPanel;

    protected override void ActionsOnActivation()
    {
        // The sign-in panel is shown only when the Play Games platform reports the player is not
        // authenticated.
        if (Application.platform == RuntimePlatform.Android)
        {
            ShowSignInButton(!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated());
        }
        else
        {
            HideGPButtons();
        }
    }

    protected override void ActionsOnDeactivation()
    {
        
    }
    
    public void ShowSignInButton(bool show)
	{
        if (gpSignedInPanel != null && gpSignInPanel != null)
        {
            // Panels are hidden by moving them 1000 units down rather than deactivating them, so
            // toggling between them keeps both objects active.
            Vector2 activePos = new Vector2(0, 0);
            Vector2 deactivePos = new Vector2(0, -1000f);
            
            if (show)
            {
                gpSignInPanel.GetComponent<RectTransform>().anchoredPosition = activePos;
                gpSignedInPanel.GetComponent<RectTransform>().anchoredPosition = deactivePos;
            }
            else
            { 
                gpSignInPanel.GetComponent<RectTransform>().anchoredPosition = deactivePos;
                gpSignedInPanel.GetComponent<RectTransform>().anchoredPosition = activePos;
            }
        }
	}

    public void HideGPButtons()
    {
        if (gpSignedInPanel != null && gpSignInPanel != null)
        {
            Vector2 deactivePos = new Vector2(0, -1000f);
            gpSignInPanel.GetComponent<RectTransform>().anchoredPosition = deactivePos;
            gpSignedInPanel.GetComponent<RectTransform>().anchoredPosition = deactivePos;
            // Off Android the parent of the signed-in panel is also deactivated, removing the
            // whole group from view.
            gpSignedInPanel.transform.parent.gameObject.SetActive(false);
        }
    }
}
