// Stand-in for Unity Ads (UnityEngine.Advertisements): not the real service; no ad is shown, placements are ready and a shown ad reports Finished unless a test says otherwise.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>Stand-in setting: what IsReady answers for every placement (true by default).</summary>
        public static bool Ready = true;

        /// <summary>Stand-in setting: the result every shown ad reports (Finished by default).</summary>
        public static ShowResult NextResult = ShowResult.Finished;

        /// <summary>The placements shown so far, in order.</summary>
        public static readonly List<string> Shown = new List<string>();

        public static bool IsReady(string zoneId) { return Ready; }

        /// <summary>Records the placement and reports NextResult at once.</summary>
        public static void Show(string zoneId, ShowOptions options)
        {
            Shown.Add(zoneId);
            if (options != null && options.resultCallback != null) options.resultCallback(NextResult);
        }

        public static void ResetStandIn()
        {
            Ready = true;
            NextResult = ShowResult.Finished;
            Shown.Clear();
        }
    }
}
