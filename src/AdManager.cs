/*
 * Polls the ad network each frame and turns changes in the rewarded placement's readiness into
 * onVideoAdLoaded events. Start initializes the network with gameId before the first Update polls
 * it. ShowVideoAds plays the placement only while that polled state is true, and the show result
 * goes to the finished or skipped event.
 */
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded videos from the ad network. The loaded state is checked each frame and a change is
/// announced through onVideoAdLoaded.
/// </summary>
public class AdManager : MonoBehaviour
{
    public delegate void VideoAdShowEvent();
    public static event VideoAdShowEvent onVideoAdShowFinished;
    public static event VideoAdShowEvent onVideoAdShowSkipped;

    public delegate void VideoAdLoadedEvent(bool loaded);
    public static event VideoAdLoadedEvent onVideoAdLoaded;

    public string gameId = "GAME_ID";
    public string rewardedPlacementId = "rewardedVideo";

    bool videoLoaded;

    void Start()
    {
        Advertisement.Initialize(gameId);
    }

    void Update()
    {
        // videoLoaded flips only when readiness changes, so listeners hear each false-to-true or
        // true-to-false change once.
        if (videoLoaded != Advertisement.IsReady(rewardedPlacementId))
        {
            videoLoaded = !videoLoaded;
            if (onVideoAdLoaded != null)
                onVideoAdLoaded(videoLoaded);
        }
    }

    public bool VideoIsLoaded()
    {
        return videoLoaded;
    }

    public void ShowVideoAds()
    {
        if (videoLoaded)
            Advertisement.Show(rewardedPlacementId, new ShowOptions { resultCallback = HandleShowResult });
    }

    /// <summary>
    /// A Failed result raises neither event.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished && onVideoAdShowFinished != null)
            onVideoAdShowFinished();
        else if (result == ShowResult.Skipped && onVideoAdShowSkipped != null)
            onVideoAdShowSkipped();
    }
}
