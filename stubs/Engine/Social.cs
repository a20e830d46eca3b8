// Stand-in for the Unity engine API (UnityEngine.Social, UnityEngine.SocialPlatforms) and the Google Play Games plug-in (PlayGamesPlatform).
using System;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    /// <summary>Before PlayGamesPlatform.Activate, the same stand-in platform answers.</summary>
    public static class Social
    {
        private static ISocialPlatform _active;

        public static ISocialPlatform Active { get { return _active ?? PlayGamesPlatform.Instance; } set { _active = value; } }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }

        internal static void ResetStandIn()
        {
            _active = null;
            PlayGamesPlatform.Instance.authenticated = false;
            PlayGamesPlatform.StandIn.Reset();
        }
    }
}

namespace GooglePlayGames
{
    /// <summary>Sign-in answers PlayGamesPlatform.StandIn.SignInSucceeds after StandIn.SignInDelay game
    /// seconds (0: at once; PositiveInfinity: never). Scores and achievements are kept while signed in.</summary>
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            UnityEngine.Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get; internal set; }

        public void Authenticate(Action<bool> callback)
        {
            StandIn.SignInRequests++;
            if (authenticated) { if (callback != null) callback(true); return; }
            Action answer = () =>
            {
                authenticated = StandIn.SignInSucceeds;
                if (callback != null) callback(authenticated);
            };
            if (StandIn.SignInDelay <= 0) answer();
            else UnityEngine.EngineHost.After(StandIn.SignInDelay, answer);
        }

        public void SignOut() { authenticated = false; }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            // The score is only added to StandIn.Scores and the callback runs at once; the plug-in
            // sends it to Play Games and answers later.
            if (authenticated) StandIn.Scores.Add(new KeyValuePair<string, long>(board, score));
            if (callback != null) callback(authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (authenticated) StandIn.Achievements.Add(new KeyValuePair<string, double>(achievementID, progress));
            if (callback != null) callback(authenticated);
        }

        /// <summary>
        /// Nothing is shown here: the call only records the screen's name, where the plug-in opens
        /// the Play Games screen.
        /// </summary>
        public void ShowAchievementsUI() { StandIn.OpenedUis.Add("achievements"); }
        public void ShowLeaderboardUI() { StandIn.OpenedUis.Add("leaderboard"); }

        /// <summary>Host/test API, not the plug-in's. EngineHost.Reset restores the defaults.</summary>
        public static class StandIn
        {
            public static bool SignInSucceeds = true;
            public static float SignInDelay;
            public static int SignInRequests;
            public static readonly List<KeyValuePair<string, long>> Scores = new List<KeyValuePair<string, long>>();
            public static readonly List<KeyValuePair<string, double>> Achievements = new List<KeyValuePair<string, double>>();
            public static readonly List<string> OpenedUis = new List<string>();

            internal static void Reset()
            {
                SignInSucceeds = true;
                SignInDelay = 0;
                SignInRequests = 0;
                Scores.Clear();
                Achievements.Clear();
                OpenedUis.Clear();
            }
        }
    }
}
