/*
 * Popup actions for the active social platform: leaderboards, achievements, and sign-out, which
 * also sets the config's NoSocial flag.
 */
using com.evnetec.infra.ui.popup;
using com.evnetec.smartturns.core;
using GooglePlayGames;
using UnityEngine;

namespace com.evnetec.smartturns.ui.popup
{
    public class GoogleServicesPopup : Popup
    {
        public void ShowScoreboards()
        {
            Social.ShowLeaderboardUI();
        }

        public void ShowAchievements()
        {
            Social.ShowAchievementsUI();
        }

        /// <summary>
        /// The cast requires Social.Active to be a PlayGamesPlatform; otherwise it throws before
        /// NoSocial is set.
        /// </summary>
        public void SignOut()
        {
            ((PlayGamesPlatform) Social.Active).SignOut();
            Game.Instance.Config.NoSocial = true;
        }
    }
}
