// Plain stand-in for the ad service (Unity Ads): supported, initialized by Initialize; Show shows
// nothing and reports Finished once initialized, Failed before.
// Host-only member, for tests: shown (the placements shown).
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static readonly List<string> shown = new List<string>();

        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (isInitialized)
            {
                shown.Add(placementId);
            }
            if (showOptions.resultCallback != null)
            {
                showOptions.resultCallback(isInitialized ? ShowResult.Finished : ShowResult.Failed);
            }
        }

        internal static void Reset()
        {
            isInitialized = false;
            shown.Clear();
        }
    }
}
