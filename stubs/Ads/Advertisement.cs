// Stands in for the ad network (Unity Ads, UnityEngine.Advertisements): once initialised, a rewarded
// video is loaded; when shown, it prints so and reports that it finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool initialized;

        public static void Initialize(string gameId) { initialized = true; }

        public static bool IsReady(string placementId) { return initialized; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("Ad: rewarded video " + placementId + " shown to the end");
            showOptions.resultCallback(ShowResult.Finished);
        }
    }
}
