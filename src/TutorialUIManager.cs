using UnityEngine;

/// <summary>
/// The tutorial's pages; each showing starts again at the first.
/// </summary>
public class TutorialUIManager : MonoBehaviour
{
    public GameObject[] tutorialPages;

    public void ShowTutorial()
    {
        for (int i = 0; i < tutorialPages.Length; i++)
            tutorialPages[i].SetActive(i == 0);
    }
}
