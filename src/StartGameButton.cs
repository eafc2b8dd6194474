/*
 * Shows or hides the start-game button by moving its RectTransform and toggling its GameObject,
 * and shows it only in the scene named "lobby".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartGameButton : MonoBehaviour
{
    public GameObject sgButton;
    private Vector2 activePos;
    private Vector2 hidePos;
    private RectTransform myRectTransform;

    private void Awake() 
    {
        myRectTransform = sgButton.GetComponent<RectTransform>();
        // The position set up in the editor is kept so that showing the button can restore it.
        activePos = myRectTransform.GetComponent<RectTransform>().anchoredPosition;
        hidePos = new Vector2(0, -1000f);
    }
	
    public void HideButton(bool hidden) 
    {
        if (hidden)
        {
            myRectTransform.anchoredPosition = hidePos;
            sgButton.SetActive(false);
        }
        else
        {
            // Outside the lobby a request to show does nothing, and the button stays as it was.
            if (SceneManager.GetActiveScene().name == "lobby")
            {
                sgButton.SetActive(true);
                myRectTransform.anchoredPosition = activePos;
            }
            else 
            {
                return;
            }
        }
	}
}
