/*
 * Shows loadingPanel while AdManager reports no video ad ready, and hides it once one is. On
 * enable it checks the current state. It then listens to AdManager's static events: a finished or
 * skipped show re-checks readiness, and a load event passes its flag straight in.
 */
using UnityEngine;

public class AdLoadingPanel : MonoBehaviour
{
    public GameObject loadingPanel;
    private AdManager adManager;
    private bool videoIsLoaded;

    private void Awake()
    {
        adManager = FindObjectOfType<AdManager>();
    }

    private void EnableLoadingPanel(bool enable)
    {
        loadingPanel.SetActive(enable);
    }

    private void CheckIfLoaded()
    {
        videoIsLoaded = adManager.VideoIsLoaded();
        EnableLoadingPanel(!videoIsLoaded);
    }

    private void VideoAdLoaded (bool loaded)
    {
        videoIsLoaded = loaded;
        EnableLoadingPanel(!videoIsLoaded);
    }


    private void OnEnable()
    {
        CheckIfLoaded();
        AdManager.onVideoAdShowFinished += CheckIfLoaded;
        AdManager.onVideoAdShowSkipped += CheckIfLoaded;
        AdManager.onVideoAdLoaded += VideoAdLoaded;
    }

    private void OnDisable()
    {
        // The events are static, so without these removals they would keep calling this component
        // after it is disabled or destroyed.
        AdManager.onVideoAdShowFinished -= CheckIfLoaded;
        AdManager.onVideoAdShowSkipped -= CheckIfLoaded;
        AdManager.onVideoAdLoaded -= VideoAdLoaded;
    }
}
