// Stand-in for Unity Ads (UnityEngine.Advertisements): once initialized, every placement is ready and a shown ad
// plays to its end, so the result callback gets Finished (at once). Nothing is shown; the placement is printed and
// kept in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Stand-in only: the placements shown in this run, oldest first.</summary>
        public static readonly List<string> ShownPlacements = new List<string>();

        public static bool isInitialized { get; private set; }
        /// <summary>An ad plays to its end inside Show, so none is showing between calls.</summary>
        public static bool isShowing { get { return false; } }
        public static bool isSupported { get { return true; } }
        public static bool debugMode { get; set; }
        public static bool testMode { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Advertisement.testMode = testMode;
            isInitialized = true;
        }

        public static bool IsReady(string placementId) { return isInitialized; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (!isInitialized)
            {
                showOptions?.resultCallback?.Invoke(ShowResult.Failed);
                return;
            }
            Console.WriteLine("Unity Ads: the ad for " + placementId + " plays to its end");
            ShownPlacements.Add(placementId);
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
