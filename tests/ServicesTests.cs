/*
 * Drives the whole game through Play and checks the services around play. It covers tutorial pages
 * and the bit field of finished tutorials, Challenge run saves with their achievement flags,
 * sign-in, music and sound, the streak of days played, saving on focus loss, share and store
 * links, server time against a local HTTP listener, and the loader and splash. Most tests start
 * from Play.ToMenu and call Restart to prove that what was written to the data folder is read back
 * on a new launch.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using com.evnetec.infra.core;
using com.evnetec.infra.localization;
using com.evnetec.infra.persistence;
using com.evnetec.infra.tutorial.data;
using com.evnetec.smartturns.achievements;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.mode.data;

namespace Tests
{
    /// <summary>
    /// Tutorials, sign-in, music and sound, days played, focus loss, share and
    /// links, server time, loader and splash.
    /// </summary>
    public class ServicesTests
    {
        /// <summary>
        /// InlineTutorials holds one bit per finished tutorial. The Classic tutorial is bit 0
        /// (value 1) and the Challenge help is bit 1, so both give 3. The reset and double-coins
        /// tutorials together are bits 2 and 3, giving 4 + 8 = 12.
        /// </summary>
        private static uint Done( Play play )
        {
            return play.Game.Config.InlineTutorials;
        }

        [Fact]
        public void TutorialsShowOncePageByPageAndAreMarkedDone()
        {
            var play = Play.ToMenu();
            play.Press( "Classic" );
            play.Press( "Level1" );
            for( var page = 0; page < 5; page++ )
            {
                Assert.Contains( "Text: " + Localization.Get( "tutorial", "classic_" + page ), play.Screen );
                // The move counter reads 0 on pages 0 to 2 and 1 on pages 3 and 4, so the tutorial
                // itself makes a move between those pages.
                Assert.Contains( "ClassicMoves.Moves: " + ( page > 2 ? 1 : 0 ), play.Screen );
                play.Press( "Next" );
            }
            // After the last page the level reaches victory with no tap from the test, and the
            // three-star achievement is unlocked.
            Assert.True( play.Driver.WaitFor( "victory", 5f ) );
            Assert.Equal( 1u, Done( play ) );
            Assert.Contains( PlayGamesPlatform.StandIn.Achievements, a => a.Key == "ACHIEVEMENT_THREE_STARS_PLACEHOLDER" );

            play.Press( "Exit" );
            play.Press( "Help" );
            Assert.Contains( Localization.Get( "tutorial", "challenge_0" ), play.Screen );
            play.Press( "Next" );
            Assert.Contains( Localization.Get( "tutorial", "challenge_1" ), play.Screen );
            play.Press( "Next" );
            Assert.Equal( 3u, Done( play ) );
            play.Press( "Help" );
            // Once its bit is set, Help no longer opens the bubble.
            Assert.DoesNotContain( "BubblePopup", play.Screen );

            // After a restart the saved bits still keep the Classic tutorial from showing, and the
            // engine logged no exception along the way.
            play.Restart();
            play.Press( "Classic" );
            play.Press( "Level1" );
            Assert.DoesNotContain( "BubblePopup", play.Screen );
            Assert.Empty( EngineHost.Exceptions );
        }

        [Fact]
        public void ClosingEarlyOrAFixedTutorialMarksNothing()
        {
            var play = Play.ToMenu();
            play.Press( "Classic" );
            play.Press( "Level1" );
            play.Press( "Next" );
            // Backing out after one page closes the tutorial without setting its bit.
            play.Driver.Back();
            play.Press( "Exit" );
            Assert.DoesNotContain( "BubblePopup", play.Screen );
            Assert.Equal( 0u, Done( play ) );

            // A tutorial marked Fixed is shown in full but never recorded, so Help keeps opening
            // it from its first page.
            Resources.Load<TutorialDataList>( "tutorials" ).Data[ 1 ].Fixed = true;
            play.Press( "Help" );
            play.Press( "Next" );
            play.Press( "Next" );
            Assert.Equal( 0u, Done( play ) );
            play.Press( "Help" );
            Assert.Contains( Localization.Get( "tutorial", "challenge_0" ), play.Screen );
        }

        /// <summary>
        /// A Challenge run saved on its second level with one life left, at the menu.
        /// </summary>
        private static Play SavedChallengeRun()
        {
            // The challenge is unlocked before the autosave is seeded, because Seed writes under
            // the data folder of the last build. Restart then makes the new launch read both.
            // LevelID 1 is the second level.
            var play = Play.ToMenu();
            play.Game.Config.UnlockChallenge();
            Play.Seed( "mode.challenge.autosave", new ChallengeAutoSaveData { Valid = true, LevelID = 1, Lives = 1 } );
            return play.Restart();
        }

        [Fact]
        public void UndoAndDoubleCoinsTutorialsShowInAChallengeRun()
        {
            var play = SavedChallengeRun();
            play.Press( "Challenge" );
            play.Press( "Continue" );
            Assert.Contains( Localization.Get( "tutorial", "reset_0" ), play.Screen );
            play.Press( "Next" );
            play.Driver.Tap( 0, 0 );
            play.Driver.Tap( 0, 0 );
            Assert.True( play.Driver.WaitFor( "game over", 5f ) );
            play.Driver.Wait( 1f );
            // The run with its single life ends in game over, and the double-coins tutorial
            // appears a second later.
            Assert.Contains( Localization.Get( "tutorial", "ad_double_coins_0" ), play.Screen );
            play.Press( "Next" );
            // Only bits 2 and 3 are set, since this run showed neither of the first two tutorials.
            // The leaderboard receives a score of 1.
            Assert.Equal( 12u, Done( play ) );
            Assert.Contains( new System.Collections.Generic.KeyValuePair<string, long>( "LEADERBOARD_ID_PLACEHOLDER", 1 ), PlayGamesPlatform.StandIn.Scores );
        }

        [Fact]
        public void RunAchievementFlagsAreSavedWithTheirRunAndClearedForANewOne()
        {
            var play = SavedChallengeRun();
            play.Press( "Challenge" );
            play.Press( "Continue" );
            play.Press( "Next" );
            play.Driver.Wait( 1.5f );
            play.Driver.Tap( 0, 0 );
            play.Press( "Undo" );
            play.Press( "Use coins" );
            play.Driver.Wait( 1.5f );
            // Losing focus saves the run together with its achievement flags, so after the restart
            // a flag cleared by hand comes back true on Continue.
            EngineHost.SendApplicationFocus( false );

            play.Restart();
            Achievements.RegretNothingLost = false;
            play.Press( "Challenge" );
            play.Press( "Continue" );
            Assert.True( Achievements.RegretNothingLost );

            Achievements.PerfectoLost = true;
            play.Driver.Back();
            play.Press( "Exit" );
            play.Press( "Challenge" );
            // Start over begins a new run and clears both flags, including the one set just
            // before.
            play.Press( "Start over" );
            Assert.False( Achievements.RegretNothingLost );
            Assert.False( Achievements.PerfectoLost );
        }

        [Fact]
        public void SignInButtonOpensTheServicesAndSignOutSetsNoSocial()
        {
            var play = Play.ToMenu();
            play.Press( "Services" );
            play.Press( "Leaderboards" );
            play.Press( "Achievements" );
            Assert.Equal( new[] { "leaderboard", "achievements" }, PlayGamesPlatform.StandIn.OpenedUis );
            // Signing out sets NoSocial, signs the user out and closes the services popup.
            play.Press( "Sign out" );
            Assert.True( play.Game.Config.NoSocial );
            Assert.False( Social.localUser.authenticated );
            Assert.DoesNotContain( "GoogleServicesPopup", play.Screen );

            // A failed sign-in shows an error dialog instead of the popup, which OK dismisses. A
            // later successful sign-in opens the popup and clears NoSocial.
            PlayGamesPlatform.StandIn.SignInSucceeds = false;
            play.Press( "Services" );
            Assert.Contains( "Something went wrong", play.Screen );
            Assert.DoesNotContain( "GoogleServicesPopup", play.Screen );
            play.Press( "OK" );

            PlayGamesPlatform.StandIn.SignInSucceeds = true;
            play.Press( "Services" );
            Assert.Contains( "GoogleServicesPopup", play.Screen );
            Assert.False( play.Game.Config.NoSocial );
        }

        [Fact]
        public void MusicFollowsTheFlowAndSoundsPlayUnlessMuted()
        {
            var play = Play.ToMenu();
            var source = Flipflop.Music.Source;
            Assert.Equal( "menu", source.clip.name );
            play.Press( "Classic" );
            play.Press( "Level1" );
            play.Driver.Wait( 1f );
            // Entering a level drops the volume to 0.6 at once but keeps the menu clip. The
            // level's track starts within the next 60 seconds.
            Assert.Equal( 0.6f, source.volume, 3 );
            Assert.Equal( "menu", source.clip.name );
            play.Driver.Wait( 60f );
            Assert.Equal( "level1", source.clip.name );

            AudioSource.Log.Clear();
            for( var page = 0; page < 5; page++ ) play.Press( "Next" );
            play.Driver.WaitFor( "victory", 5f );
            play.Driver.Wait( 2f );
            // The tutorial's two moves, the win and the three stars are the only one-shots, in
            // this order.
            Assert.Equal( new[] { "oneshot turn", "oneshot turn", "oneshot win", "oneshot star.1", "oneshot star.2", "oneshot star.3" }, AudioSource.Log );
            Assert.Contains( "gui label: 3", play.Screen );

            play.Press( "Exit" );
            play.Driver.Wait( 1f );
            Assert.Equal( "menu", source.clip.name );
            Assert.Equal( 1f, source.volume, 3 );

            AudioSource.Log.Clear();
            play.Driver.Back();
            // Back opens the leave confirmation, and No closes it with the cancel sound. Once both
            // channels are muted, Yes adds no sound, and the music call is still logged but
            // flagged muted.
            play.Press( "No" );
            play.Driver.Back();
            Flipflop.Sound.Muted = true;
            Flipflop.Music.Muted = true;
            play.Press( "Yes" );
            play.Press( "level2" );
            Assert.Equal( new[] { "oneshot cancel", "play level2 (muted)" }, AudioSource.Log );
        }

        [Fact]
        public void LeavingALevelBeforeTheStageChangesKeepsTheMenuTrack()
        {
            var play = Play.ToMenu();
            play.Press( "Classic" );
            play.Press( "Level1" );
            play.Driver.Back();
            play.Press( "Exit" );
            // Leaving within the first minute drops the pending switch to the level track, so 61
            // seconds later the menu clip still plays.
            play.Driver.Wait( 61f );
            Assert.Equal( "menu", Flipflop.Music.Source.clip.name );
            Assert.True( Flipflop.Music.Source.isPlaying );
        }

        /// <summary>
        /// Rewrites the saved config with a last-played time daysAgo before now and the given
        /// streak, then restarts so the start reads both.
        /// </summary>
        private static void SeedDays( Play play, double daysAgo, int days )
        {
            var config = new FilePersistence<ConfigData>();
            config.Load( "config" );
            config.Data.LastTimePlayed = DateTime.UtcNow.AddDays( -daysAgo );
            config.Data.ConsecutiveDaysPlayed = days;
            config.Save();
            play.Restart();
        }

        [Fact]
        public void DaysPlayedInARowCountOnlyTheNextDay()
        {
            var play = Play.ToMenu();
            var data = play.Game.Config.Data;
            Assert.Equal( 0, data.ConsecutiveDaysPlayed );

            // A gap of 1.5 days counts as the next day: the streak goes from 3 to 4 and the time
            // is stamped now.
            SeedDays( play, 1.5, 3 );
            data = play.Game.Config.Data;
            Assert.Equal( 4, data.ConsecutiveDaysPlayed );
            Assert.True( DateTime.UtcNow - data.LastTimePlayed < TimeSpan.FromMinutes( 1 ) );

            // A gap of 0.5 days is the same day: the streak stays 3 and the old time is kept, so
            // it is still over 11 hours back. A gap of 2.5 days resets the streak to 0.
            SeedDays( play, 0.5, 3 );
            data = play.Game.Config.Data;
            Assert.Equal( 3, data.ConsecutiveDaysPlayed );
            Assert.True( DateTime.UtcNow - data.LastTimePlayed > TimeSpan.FromHours( 11 ) );

            SeedDays( play, 2.5, 3 );
            Assert.Equal( 0, play.Game.Config.Data.ConsecutiveDaysPlayed );
        }

        [Fact]
        public void LosingFocusInALevelSavesIt()
        {
            var play = Play.ToMenu();
            play.Press( "Classic" );
            play.Press( "Level1" );
            play.Driver.Tap( 0, 0 );
            EngineHost.SendApplicationFocus( false );

            play.Restart();
            play.Press( "Classic" );
            // The tap was saved on focus loss, so the restored Classic mode shows 2 lives.
            Assert.Equal( 2, play.Game.Mode.PlayerHealth.Lives );
        }

        [Fact]
        public void ShareRateLinkAndTheBackKey()
        {
            var play = Play.ToMenu();
            play.Press( "Share" );
            // Share builds an Android intent whose calls are written to the screen text, with
            // subject and body taken from localisation.
            Assert.Contains( "putExtra(EXTRA_SUBJECT, " + Localization.Get( "share_subject" ) + ")", play.Screen );
            Assert.Contains( "putExtra(EXTRA_TEXT, " + Localization.Get( "share_text" ) + ")", play.Screen );
            Assert.Contains( "startActivity(android.content.Intent.createChooser())", play.Screen );

            play.Press( "Rate" );
            play.Press( "Link" );
            // Rate opens the Android store link until the platform is switched to iPhone, and the
            // iOS store link after that. Link opens the more-games page, and all three are
            // recorded in order.
            EngineHost.Platform = RuntimePlatform.IPhonePlayer;
            play.Press( "Rate" );
            Assert.Equal( new[] { "market://details?id=com.example.puzzle", "https://example.com/more-games", "itms-apps://itunes.apple.com/app/id123456789" }, EngineHost.OpenedUrls );

            // Back at the menu asks to leave, and Yes requests the quit.
            play.Driver.Back();
            Assert.Contains( Localization.Get( "leave_confirmation" ), play.Screen );
            play.Press( "Yes" );
            Assert.True( EngineHost.QuitRequested );
        }

        /// <summary>
        /// Answers on this machine only: the path names the reply.
        /// </summary>
        private static HttpListener TimeServer( out string address )
        {
            // Binds a TCP listener to port 0 so the system picks a free loopback port, then frees
            // it and reuses that number for the HTTP listener.
            var probe = new TcpListener( IPAddress.Loopback, 0 );
            probe.Start();
            address = "http://127.0.0.1:" + ( (IPEndPoint)probe.LocalEndpoint ).Port + "/";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add( address );
            listener.Start();
            // A background thread answers one request at a time until Stop makes GetContext throw,
            // which ends the loop. Because it is a background thread, it does not keep the test
            // process alive.
            new Thread( () =>
            {
                try
                {
                    while( true )
                    {
                        var context = listener.GetContext();
                        var path = context.Request.Url.AbsolutePath;
                        // The /ok path gives a well-formed reply. The /range path has a zero month
                        // field, /count has only three fields and /text has a non-numeric field.
                        // Any other path, such as /empty, gets an empty body.
                        var body = Encoding.ASCII.GetBytes( path == "/ok" ? "2024:05:06:07:08:09" : path == "/count" ? "1:2:3" : path == "/text" ? "2024:a:6:7:8:9" : path == "/range" ? "2024:0:6:7:8:9" : "" );
                        context.Response.OutputStream.Write( body, 0, body.Length );
                        context.Response.Close();
                    }
                }
                catch( Exception ) { }
            } ) { IsBackground = true }.Start();
            return listener;
        }

        private static void RunUntil( Play play, Func<bool> done )
        {
            // Steps the game in 1/30-second frames and also sleeps in real time so the request on
            // the server thread can finish. It gives up after 10 wall-clock seconds.
            var end = DateTime.UtcNow.AddSeconds( 10 );
            while( !done() && DateTime.UtcNow < end )
            {
                play.Driver.Wait( 1f / 30 );
                Thread.Sleep( 5 );
            }
        }

        [Fact]
        public void ServerTimeAsksItsAddressOnAwakeAndRejectsBadReplies()
        {
            string address;
            var server = TimeServer( out address );
            try
            {
                // The address is passed at build time and the scene asks it on awake, so the test
                // only has to wait.
                var play = Play.Build( address + "ok" ).RunToMenu();
                var time = play.Driver.Scene.ServerTime;
                RunUntil( play, () => time.Ready );
                Assert.True( time.Success );
                Assert.Equal( new DateTime( 2024, 5, 6, 7, 8, 9 ), time.LastTime );
                Assert.Contains( "server time: 2024-05-06 07:08:09", play.Screen );

                foreach( var path in new[] { "range", "empty", "count", "text" } )
                {
                    bool? success = null;
                    time.Address = address + path;
                    // Each bad reply makes CheckTime call back with false and resets LastTime to
                    // its default.
                    time.CheckTime( ( t, ok ) => success = ok );
                    RunUntil( play, () => success.HasValue );
                    Assert.False( success );
                    Assert.Equal( default( DateTime ), time.LastTime );
                }
            }
            finally
            {
                // Stopping the listener also ends the answering thread.
                server.Stop();
            }
        }

        [Fact]
        public void LoaderSplashAndLoadingAnimationCallBack()
        {
            var play = Play.Build();
            // Starting from another scene makes the loader load Main. With a 4-second sign-in, the
            // services state comes first. The waiting popup appears before the 4 seconds are up
            // and closes once sign-in succeeds.
            EngineHost.ActiveSceneName = "Other";
            PlayGamesPlatform.StandIn.SignInDelay = 4f;
            Assert.True( play.Driver.WaitFor( "splash", 1f ) );
            Assert.Equal( new[] { "Main" }, EngineHost.LoadedScenes );
            Assert.Contains( "SplashPopup", play.Screen );

            Assert.True( play.Driver.WaitFor( "services", 5f ) );
            Assert.DoesNotContain( "SplashPopup", play.Screen );
            play.Driver.Wait( 3.9f );
            Assert.Contains( "ServicesLoadingPopup", play.Screen );
            Assert.True( play.Driver.WaitFor( "menu", 1.5f ) );
            Assert.DoesNotContain( "ServicesLoadingPopup", play.Screen );
            Assert.True( Social.localUser.authenticated );
        }
    }
}
