using UnityEngine;

namespace com.evnetec.smartturns.achievements
{
    /// <summary>
    /// Reports achievements to the social platform. PerfectoLost and RegretNothingLost mark a
    /// Challenge run that lost a level or took a move back.
    /// </summary>
    public static class Achievements
    {
        private const string FirstCoinsID     = "ACHIEVEMENT_FIRST_COINS_PLACEHOLDER";
        private const string ClassicWinID     = "ACHIEVEMENT_CLASSIC_WIN_PLACEHOLDER";
        private const string ThreeStarsID     = "ACHIEVEMENT_THREE_STARS_PLACEHOLDER";
        private const string ChallengeTenID   = "ACHIEVEMENT_CHALLENGE_TEN_PLACEHOLDER";
        private const string PerfectoID       = "ACHIEVEMENT_PERFECTO_PLACEHOLDER";
        private const string RegretNothingID  = "ACHIEVEMENT_REGRET_NOTHING_PLACEHOLDER";
        private const string ThemePurchasedID = "ACHIEVEMENT_THEME_PURCHASED_PLACEHOLDER";

        /// <summary>
        /// Levels a Challenge run must win for its run achievements.
        /// </summary>
        private const int ChallengeRunLevels = 10;

        public static bool PerfectoLost      { get; set; }
        public static bool RegretNothingLost { get; set; }

        public static void OnDeposit( int amount )
        {
            if( amount > 0 ) Report( FirstCoinsID );
        }

        public static void ClassicLevelFinished( bool won, int levelID, int coins )
        {
            if( !won ) return;
            Report( ClassicWinID );
            // Coins are paid one per new star, so three in one go is a first three-star win.
            if( coins >= 3 ) Report( ThreeStarsID );
        }

        /// <summary>
        /// The run achievements are reported once a run wins its tenth level.
        /// </summary>
        public static void ChallengeLevelFinished( bool won, int levelID )
        {
            if( !won || levelID + 1 != ChallengeRunLevels ) return;
            Report( ChallengeTenID );
            if( !PerfectoLost ) Report( PerfectoID );
            if( !RegretNothingLost ) Report( RegretNothingID );
        }

        public static void ThemePurchased()
        {
            Report( ThemePurchasedID );
        }

        private static void Report( string id )
        {
            Social.ReportProgress( id, 100.0, null );
        }
    }
}
