/*
 * Sends custom analytics events for level completion, life purchases and theme choice. Every
 * method reuses one static parameter dictionary and clears it before and after each event, so no
 * parameter carries over to the next event.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;
using com.evnetec.infra.core;

namespace com.evnetec.smartturns.analytics
{
    public class GameAnalytics
    {
        private const string LevelEventNameFormat = "{0}_{1:0}";
        private const string ThemeIDFormat        = "Theme{0}";

        private static readonly Dictionary<string, object> AnalyticsParams = new Dictionary<string, object>();
        
        public static void LevelCompleted(string modeName, int levelID, int lives, int wallet, int starsEarned)
        {
            AnalyticsParams.Clear();
            // For example, mode "Classic" and level 12 give the event name "Classic_12".
            var name = string.Format(LevelEventNameFormat, modeName, levelID);
            AnalyticsParams.Add("lives", lives);
            AnalyticsParams.Add("wallet", wallet);
            // Stars are sent only when some were earned, so a zero-star result has no stars
            // parameter.
            if (starsEarned > 0)
                AnalyticsParams.Add("stars", starsEarned);
            Analytics.CustomEvent(name, AnalyticsParams);
            AnalyticsParams.Clear();
        }

        public static void LifePurchased()
        {
            AnalyticsParams.Clear();
            // This reads the active popup's object name, so a popup must be showing when this is
            // called.
            AnalyticsParams.Add("screen_id", Flipflop.Popup.ActivePopup.gameObject.name);
            Analytics.CustomEvent("LifePurchased", AnalyticsParams);
            AnalyticsParams.Clear();
        }

        public static void ThemeSelected(int themeID)
        {
            AnalyticsParams.Clear();
            // Theme 7 is sent as "Theme7".
            AnalyticsParams.Add("theme_id", string.Format(ThemeIDFormat, themeID));
            Analytics.CustomEvent("ThemeSelected", AnalyticsParams);
            AnalyticsParams.Clear();
        }
    }
}
