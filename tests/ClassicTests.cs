/*
 * Plays Classic through the screens over seeded progress: the Challenge lock, the paged level
 * list, taps and their animation, and stars and coins on a win. It also covers lives lost by
 * losing, exiting or leaving the app, their hourly return, and the Back button. Seeded writes a
 * Classic progress file between Play.Build and RunToMenu, and Solve taps the stored moves of the
 * level in play. Taps repeats taps on cell (0, 0), and Cells turns cell indices into the bitmask
 * the grid model holds.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using com.evnetec.infra.core;
using com.evnetec.infra.ui.bubble;
using com.evnetec.smartturns.level.board;
using com.evnetec.smartturns.mode;
using com.evnetec.smartturns.ui.component;
using com.evnetec.smartturns.ui.popup;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// Choosing a mode, picking, playing and finishing Classic levels, pause and back.
    /// </summary>
    public class ClassicTests
    {
        /// <summary>
        /// A game run to the menu over a Classic progress file with these stars and lives.
        /// </summary>
        public static Play Seeded( int[] stars, int lives = 3, double minutesAgo = 0 )
        {
            var play = Play.Build();
            // LastTimeEarnedLife is set minutesAgo back, so the recharger counts that much time as
            // already passed; the default of 0 means none.
            var progress = new ClassicMode.ClassicModePlayerData { Lives = lives, LastTimeEarnedLife = DateTime.UtcNow.AddMinutes( -minutesAgo ) };
            foreach( var star in stars ) progress.Levels.Add( star );
            Play.Seed( "mode.classic.progress", progress );
            return play.RunToMenu();
        }

        public static int[] Stars( int count, int stars )
        {
            // E.g. Stars(19, 3) marks levels 1 to 19 as won with three stars.
            return Enumerable.Repeat( stars, count ).ToArray();
        }

        private static void Solve( Play play )
        {
            // Difficulty is the zero-based level index, and each move index becomes row move /
            // Cols and column move % Cols.
            var data = play.Game.Mode.LevelDataForDifficulty( play.Game.Level.Difficulty );
            foreach( var move in data.Moves ) play.Driver.Tap( move / data.Cols, move % data.Cols );
        }

        private static void Taps( Play play, int count )
        {
            for( var i = 0; i < count; i++ ) play.Driver.Tap( 0, 0 );
        }

        private static ulong Cells( params int[] cells )
        {
            // E.g. Cells(0, 1, 5) = 1 + 2 + 32 = 35.
            return cells.Aggregate( 0UL, ( mask, cell ) => mask | 1UL << cell );
        }

        private static GameObject ChallengeLock()
        {
            return Object.FindObjectOfType<ChallengeButton>().LockedIcon;
        }

        [Fact]
        public void ChallengeIsLockedUntilClassicLevel20IsWon()
        {
            var play = Seeded( Stars( 19, 3 ) );
            // With 19 levels won, the lock icon shows.
            Assert.True( ChallengeLock().activeSelf );
            play.Press( "Challenge" );
            // Pressing the locked button shows a centred bubble and stays in the menu; Next
            // dismisses it.
            Assert.Contains( "Text: Win level 20 of Classic to unlock Challenge", play.Screen );
            var bubble = (RectTransform)Flipflop.Popup.ActivePopup.GetComponentInChildren<Bubble>().transform;
            Assert.Equal( new Vector2( 0.5f, 0.5f ), bubble.anchorMax );
            Assert.Equal( "menu", play.State );
            play.Press( "Next" );

            play.Press( "Classic" );
            // The list opens on the page holding level 20, so its tenth item is difficulty 19.
            play.Press( "Level10" );
            Assert.Equal( 19, play.Game.Level.Difficulty );
            Solve( play );
            Assert.True( play.Driver.WaitFor( "victory", 5f ) );
            play.Press( "Exit" );
            Assert.True( play.Driver.WaitFor( "menu", 2f ) );

            // Winning level 20 hides the lock, and Challenge then starts a level directly.
            Assert.False( ChallengeLock().activeSelf );
            play.Press( "Challenge" );
            Assert.Equal( "level", play.State );
            Assert.Equal( GameModes.Challenge, play.Game.Mode.ID );
        }

        [Fact]
        public void LevelListShowsStarsTheNextLevelOpenLaterOnesLockedInPages()
        {
            var play = Seeded( new[] { 3, 1 } );
            play.Press( "Classic" );
            var items = Object.FindObjectOfType<LevelListPanel>().Items;
            // Stars show by alpha: won stars 1, unwon stars of open levels 0.2, and a locked
            // level's stars 0. Level 2 has 1 of 3, level 3 is next and open, and level 4 is
            // locked.
            Assert.Equal( new[] { 1f, 1f, 1f }, items[ 0 ].Stars.Select( s => s.color.a ) );
            Assert.Equal( new[] { 1f, 0.2f, 0.2f }, items[ 1 ].Stars.Select( s => s.color.a ) );
            Assert.Equal( new[] { 0.2f, 0.2f, 0.2f }, items[ 2 ].Stars.Select( s => s.color.a ) );
            Assert.Equal( new[] { 0f, 0f, 0f }, items[ 3 ].Stars.Select( s => s.color.a ) );
            Assert.Contains( "[Level3: 3]\n", play.Screen.Replace( "\r", "" ) );
            Assert.Contains( "[Level4: 4] (disabled)", play.Screen );

            // Pages hold ten levels: the second starts at 11, the last shows 21 to 24 with no
            // fifth item, and going back lands on 11 to 20.
            play.Press( ">" );
            Assert.Contains( "[Level1: 11] (disabled)", play.Screen );
            play.Press( ">" );
            play.Press( ">" );
            Assert.Contains( "[Level4: 24] (disabled)", play.Screen );
            Assert.DoesNotContain( "Level5", play.Screen );
            play.Press( "<" );
            Assert.Contains( "[Level10: 20] (disabled)", play.Screen );

            // With no lives, opening a level offers a heart and stays on the level list.
            play = Seeded( new[] { 3 }, 0 );
            play.Press( "Classic" );
            play.Press( "Level2" );
            Assert.Contains( "popup PurchaseHeartPopup", play.Screen );
            Assert.Equal( "level selection", play.State );
        }

        [Fact]
        public void TapsFlipNeighbourhoodsAndParPlusFourMovesLose()
        {
            var play = Seeded( new[] { 3 } );
            play.Press( "Classic" );
            play.Press( "Level2" );
            Assert.Contains( "Level: 2", play.Screen );
            // Level 2 has par 2 and loses at 6 moves.
            Assert.Contains( "MovesValue: 2 / 6", play.Screen );
            play.Driver.Wait( 1.5f );
            Assert.DoesNotContain( "LevelPresentationPopup", play.Screen );

            var level = play.Game.Level;
            var start = level.PlayerGridModel.Data;
            var block = Object.FindObjectOfType<GridController>().View.Blocks[ 6 ];
            var color = block.Image.color;
            // The grid is 3 rows by 5: touching (1, 1), cell 6, flips cells 0 to 2, 5 to 7 and 10
            // to 12 in the model at once.
            level.Input.SimulateTouch( 1, 1 );
            Assert.Equal( start ^ Cells( 0, 1, 2, 5, 6, 7, 10, 11, 12 ), level.PlayerGridModel.Data );
            play.Driver.Wait( 0.1f );
            // Input locks while the turn animation runs on the block and on the turn indicator.
            Assert.True( level.Input.Locked );
            Assert.Equal( "turn", block.GetComponent<Animator>().CurrentStateName );
            Assert.Equal( "turn", Object.FindObjectOfType<TurnAnimator>().GetComponent<Animator>().CurrentStateName );
            // This tap during the lock has no effect: the count stays 1, and the next tap at (2,
            // 4) flips cells 8, 9, 13 and 14 only once. After one move the milestone is still 2.
            play.Driver.Tap( 2, 4 );
            Assert.False( level.Input.Locked );
            Assert.NotEqual( color, block.Image.color );
            Assert.Contains( "ClassicMoves.Moves: 1", play.Screen );
            Assert.Contains( "ClassicMoves.Title: /2", play.Screen );

            play.Driver.Tap( 2, 4 );
            // Cell 14 is at the bottom-right corner, so only 4 neighbourhood cells exist; after 2
            // moves the milestone is 4 and two stars remain.
            Assert.Equal( start ^ Cells( 0, 1, 2, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14 ), level.PlayerGridModel.Data );
            var stars = Object.FindObjectOfType<ClassicMovesLeftPanel>().Stars;
            Assert.Contains( "ClassicMoves.Title: /4", play.Screen );
            Assert.Equal( new[] { true, true, false }, stars.Select( s => s.activeSelf ) );
            // Four moves show milestone 6 and one star; the fifth tap keeps the level going, and
            // the sixth, par + 4, loses.
            Taps( play, 2 );
            Assert.Contains( "ClassicMoves.Title: /6", play.Screen );
            Assert.Equal( new[] { true, false, false }, stars.Select( s => s.activeSelf ) );
            Taps( play, 1 );
            Assert.Equal( "level", play.State );
            Taps( play, 1 );
            Assert.True( play.Driver.WaitFor( "lose", 5f ) );
            Assert.Empty( EngineHost.Exceptions );
        }
    

        private static int Lives( Play play )
        {
            return play.Game.Mode.PlayerHealth.Lives;
        }

        private static int Filled( Component panel )
        {
            // Counts the life icons whose Animator has the "filled" flag set.
            return panel.GetComponentsInChildren<Animator>().Count( icon => icon.GetBool( "filled" ) );
        }

        [Fact]
        public void WinningPaysTheStarsGainedAndTheProgressIsKept()
        {
            // Levels 1 to 23 have three stars and level 24 has one, so the list opens on the last
            // page and its fourth item is difficulty 23.
            var play = Seeded( Stars( 23, 3 ).Concat( new[] { 1 } ).ToArray() );
            play.Press( "Classic" );
            play.Press( "Level4" );
            Assert.Equal( 23, play.Game.Level.Difficulty );
            Solve( play );
            Assert.Equal( "level", play.State );
            Assert.True( play.Driver.WaitFor( "victory", 5f ) );
            play.Driver.Wait( 0.1f );
            // Three stars over a stored one pay 2 coins. The wallet holds them at once, while the
            // shown value counts up from 0 and Next stays disabled until it is done.
            Assert.Equal( 2, play.Game.Wallet.Value );
            Assert.Contains( "Value: 0", play.Screen );
            Assert.Contains( "[Next] (disabled)", play.Screen );
            play.Driver.Wait( 2f );
            Assert.Contains( "Value: 2", play.Screen );
            Assert.Equal( 3, Filled( Object.FindObjectOfType<StarPanel>() ) );
            // The star count also picks the sound played.
            Assert.Contains( "oneshot star.3", AudioSource.Log );

            play.Press( "Exit" );
            play.Restart();
            play.Press( "Classic" );
            // After a restart, level 24's three stars come back from the saved progress.
            Assert.Equal( new[] { 1f, 1f, 1f }, Object.FindObjectOfType<LevelListPanel>().Items[ 3 ].Stars.Select( s => s.color.a ) );
            Assert.Empty( EngineHost.Exceptions );
        }

        [Fact]
        public void LosingCostsALifeAndRetryWithoutLivesOffersAHeart()
        {
            var play = Seeded( new[] { 3 }, 2 );
            play.Press( "Classic" );
            play.Press( "Level2" );
            // Six taps on (0, 0) reach par + 4 and lose; the lose popup shows one life left of the
            // seeded 2.
            Taps( play, 6 );
            Assert.True( play.Driver.WaitFor( "lose", 5f ) );
            play.Driver.Wait( 0.1f );
            Assert.Equal( 1, Lives( play ) );
            Assert.Equal( 1, Filled( Object.FindObjectOfType<LosePopup>() ) );
            play.Press( "Retry" );
            Assert.Equal( "level", play.State );

            Taps( play, 6 );
            Assert.True( play.Driver.WaitFor( "lose", 5f ) );
            play.Press( "Retry" );
            // With no life left, Retry offers a heart and stays on the lose screen.
            Assert.Contains( "popup PurchaseHeartPopup", play.Screen );
            Assert.Equal( "lose", play.State );
        }

        [Fact]
        public void ExitAfterAMoveAsksFirstAndCostsALife()
        {
            var play = Seeded( new[] { 3 } );
            play.Press( "Classic" );
            play.Press( "Level2" );
            play.Driver.Wait( 1.5f );
            play.Press( "Pause" );
            // Without a move, Exit leaves at once and keeps every life.
            play.Press( "Exit" );
            Assert.True( play.Driver.WaitFor( "menu", 2f ) );
            Assert.Equal( 3, Lives( play ) );

            play.Press( "Classic" );
            play.Press( "Level2" );
            play.Driver.Wait( 1.5f );
            play.Driver.Tap( 0, 0 );
            play.Press( "Pause" );
            play.Press( "Exit" );
            // After a move, Exit asks first; Cancel returns to the pause popup, and confirming
            // costs a life.
            Assert.Contains( "Message: If you leave this level now you will lose a life.", play.Screen );
            play.Press( "Cancel" );
            Assert.Contains( "popup PausePopup", play.Screen );
            play.Press( "Exit" );
            play.Press( "Exit" );
            Assert.True( play.Driver.WaitFor( "menu", 2f ) );
            Assert.Equal( 2, Lives( play ) );
        }

        [Fact]
        public void LeavingTheGameDuringALevelCostsOneLifeAtTheNextStart()
        {
            var play = Seeded( new[] { 3 } );
            play.Press( "Classic" );
            play.Press( "Level2" );
            play.Driver.Tap( 0, 0 );
            // Losing focus mid-level after a move charges one life at the next start, and only
            // once over two restarts.
            EngineHost.SendApplicationFocus( false );

            for( var i = 0; i < 2; i++ )
            {
                play.Restart();
                play.Press( "Classic" );
                Assert.Equal( 2, Lives( play ) );
            }
        }

        [Fact]
        public void LivesComeBackOneAnHourWithTheCountdown()
        {
            // A single life with its last one earned 90 minutes back gives 2 lives and half an
            // hour to the next; restarting does not earn it again.
            var play = Seeded( new[] { 3 }, 1, 90 );
            for( var i = 0; i < 2; i++ )
            {
                play.Press( "Classic" );
                Assert.Equal( 2, Lives( play ) );
                Assert.Matches( "Countdown: (30:00|29:5[0-9])", play.Screen );
                play.Restart();
            }

            // One second short of two hours gives 2 lives now; the third arrives after a second of
            // real time and an engine wait, and at the full 3 the countdown is hidden.
            play = Seeded( new[] { 3 }, 1, 120 - 1.0 / 60 );
            play.Press( "Classic" );
            Assert.Equal( 2, Lives( play ) );
            System.Threading.Thread.Sleep( 1000 );
            play.Driver.Wait( 2.5f );
            Assert.Equal( 3, Lives( play ) );
            Assert.DoesNotContain( "Countdown", play.Screen );
        }

        [Fact]
        public void BackClosesPopupsPausesTheLevelAndAsksBeforeQuitting()
        {
            var play = Seeded( new[] { 3 }, 2 );
            play.Press( "Classic" );
            // Back on the level list returns to the menu, and on the menu asks to quit; No only
            // closes the question.
            play.Driver.Back();
            Assert.Equal( "menu", play.State );
            play.Driver.Back();
            Assert.Contains( "Message: Do you want to leave the game?", play.Screen );
            play.Press( "No" );
            Assert.DoesNotContain( "ConfirmationPopup", play.Screen );

            play.Press( "Classic" );
            play.Press( "Level2" );
            play.Driver.Wait( 1.5f );
            var input = play.Game.Level.Input;
            input.SimulateTouch( 0, 0 );
            // After the touches, neither Back nor the Pause button leaves a pause popup open. The
            // next Back opens it with input locked and the two lives filled, and one more Back
            // closes it and unlocks input.
            play.Driver.Back();
            input.SimulateTouch( 0, 0 );
            play.Press( "Pause" );
            Assert.DoesNotContain( "PausePopup", play.Screen );
            play.Driver.Back();
            Assert.True( input.Locked );
            Assert.Equal( 2, Filled( Object.FindObjectOfType<PausePopup>() ) );
            play.Driver.Back();
            Assert.DoesNotContain( "PausePopup", play.Screen );
            Assert.False( input.Locked );

            play.Press( "Pause" );
            play.Press( "Exit" );
            // The second Exit confirms leaving after a move; only Yes on the menu's quit question
            // requests a quit.
            play.Press( "Exit" );
            Assert.True( play.Driver.WaitFor( "menu", 2f ) );
            Assert.False( EngineHost.QuitRequested );
            play.Driver.Back();
            play.Press( "Yes" );
            Assert.True( EngineHost.QuitRequested );
            Assert.Empty( EngineHost.Exceptions );
        }
    }
}
