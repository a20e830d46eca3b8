/*
 * Wraps Unity Ads playback for three placements and turns each result into a single bool callback.
 * Show checks the Enabled switch (unless forced) and whether the placement is ready, and reports
 * false at once if either check fails. Otherwise it stores the caller's callback, and OnAdFinished
 * delivers it when the ad ends. Only one callback is held at a time, so a later show replaces a
 * pending one.
 */
using System;
using UnityEngine.Advertisements;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.analytics;

namespace com.evnetec.smartturns.ads
{
    public static class Ads
    {
        private const string LongInterstitialZone  = "video";
        private const string ShortInterstitialZone = "shortVideo";
        private const string RewardZone            = "rewardedVideo";

        /// <summary>
        /// Callback for the ad now showing. It is cleared after it runs, so a later result cannot
        /// fire it a second time.
        /// </summary>
        private static Action<bool> _onComplete;

        /// <summary>
        /// Game sets this after startup from the ads-removed flag; ForceShowReward ignores it.
        /// </summary>
        public static bool Enabled;


        private static bool IsReady(string zoneID)
        {
            return Advertisement.IsReady(zoneID);
        }

        public static bool IsRewardReady
        {
            get { return IsReady(RewardZone); }
        }

        private static void Show(string zoneID, bool checkEnabled, Action<bool> onComplete)
        {
            bool show = !checkEnabled || Enabled;
            if (!show || !IsReady(zoneID))
            {
                if (onComplete != null)
                    onComplete(false);
                return;
            }

            var options = new ShowOptions
            {
                resultCallback = OnAdFinished
            };

            if (string.IsNullOrEmpty(zoneID))
                zoneID = null;

            _onComplete = onComplete;

            Advertisement.Show(zoneID, options);
        }

        public static void ShowLongInterstitial(Action<bool> onComplete)
        {
            Show(LongInterstitialZone, true, onComplete);
        }

        public static void ShowShortInterstitial(Action<bool> onComplete)
        {
            Show(ShortInterstitialZone, true, onComplete);
        }

        public static void ShowReward(Action<bool> onComplete)
        {
            Show(RewardZone, true, onComplete);
        }

        public static void ForceShowReward(Action<bool> onComplete)
        {
            Show(RewardZone, false, onComplete);
        }

        private static void OnAdFinished(ShowResult result)
        {
            if (_onComplete == null)
                return;

            // Only a fully watched ad counts as success; a skipped or failed ad reports false.
            _onComplete(result == ShowResult.Finished);
            _onComplete = null;
        }
    }
}
