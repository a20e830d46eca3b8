/*
 * Plays Challenge through the game screens in two runs. The first covers a lost level and retry, a
 * life regained over five wins, saving on exit and on losing focus, and a game over that pays,
 * posts the score and doubles the coins. The second takes undo free, for coins and for a video.
 * The static helpers read the level from ChallengeMode's autosave and turn a cell index into a row
 * and column as index / Cols and index % Cols; ChallengeRulesTests reuses them.
 */
using System;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using com.evnetec.smartturns.Assets.Scripts.UI.Component;
using com.evnetec.smartturns.mode;
using com.evnetec.smartturns.ui.component;

namespace Tests
{
    /// <summary>
    /// A Challenge run and taking a Challenge move back.
    /// </summary>
    public class ChallengeTests
    {
        public static ChallengeMode Mode( Play play )
        {
            // The direct cast throws if the mode registered for Challenge is of another type.
            return (ChallengeMode)play.Game.GetMode( GameModes.Challenge );
        }

        internal static void TapMove( Play play, int i )
        {
            var level = Mode( play ).AutoSave.LevelData;
            // E.g. move 6 on a 3×4 level taps row 1, column 2.
            play.Driver.Tap( level.Moves[ i ] / level.Cols, level.Moves[ i ] % level.Cols );
        }

        /// <summary>
        /// Taps the first cell that is none of the level's moves.
        /// </summary>
        internal static void Miss( Play play, int times )
        {
            var level = Mode( play ).AutoSave.LevelData;
            // Searches upward from cell 0 for the first cell that is not a move; every call taps
            // that same cell, so repeated taps flip its neighbourhood back and forth.
            var cell = 0;
            while( level.Moves.Contains( cell ) ) cell++;
            for( var i = 0; i < times; i++ ) play.Driver.Tap( cell / level.Cols, cell % level.Cols );
        }

        internal static void Win( Play play )
        {
            var level = Mode( play ).AutoSave.LevelData;
            // Taps the moves in their stored order, which the generator test shows turn the start
            // grid into the target; the screen text is the failure message.
            foreach( var move in level.Moves ) play.Driver.Tap( move / level.Cols, move % level.Cols );
            Assert.True( play.Driver.WaitFor( "victory", 5f ), play.Screen );
        }

        public static ulong Grid( Play play )
        {
            // The player's board, one bit per cell.
            return play.Game.Level.PlayerGridModel.Data;
        }

        [Fact]
        public void ChallengeRunRetriesGivesALifeResumesAndEndsInGameOver()
        {
            var play = Play.ToMenu();
            // Challenge is unlocked and the game restarted, so the first Challenge press shows the
            // intro, which two Next presses page through.
            play.Game.Config.UnlockChallenge();
            play.Restart();
            play.Press( "Challenge" );
            Assert.Contains( "In Challenge the levels never end", play.Screen );
            play.Press( "Next" );
            play.Press( "Next" );

            // One wrong tap loses the first level, taking one of the 3 lives.
            Miss( play, 1 );
            Assert.True( play.Driver.WaitFor( "lose", 5f ) );
            Assert.Equal( 2, Mode( play ).PlayerHealth.Lives );
            play.Press( "Retry" );
            // Retry restores the start grid and the move count.
            Assert.Equal( Mode( play ).AutoSave.LevelData.PlayerGridData, Grid( play ) );
            Assert.Contains( "ChallengeMoves.Moves: 1", play.Screen );

            // Five wins; only after the first does an extra Next dismiss the undo tip. By the end,
            // the lost life is back.
            for( var level = 0; level < 5; level++ )
            {
                Win( play );
                play.Press( "Next" );
                if( level == 0 ) play.Press( "Next" );
            }
            Assert.Equal( 3, Mode( play ).PlayerHealth.Lives );
            play.Driver.Wait( 1.5f );
            play.Press( "Pause" );
            // The pause popup must show three filled life icons, read from their Animator "filled"
            // flags.
            var lives = UnityEngine.Object.FindObjectsOfType<PausePopup>()[ 0 ].LivesView.GetComponentsInChildren<Animator>();
            Assert.Equal( 3, lives.Count( icon => icon.GetBool( "filled" ) ) );
            play.Press( "Resume" );

            TapMove( play, 0 );
            // The grid after one move is what both exits must save.
            var saved = Grid( play );
            play.Press( "Pause" );
            play.Press( "Exit" );
            Assert.Equal( "menu", play.State );
            play.Press( "Challenge" );
            // Five wins put the run on zero-based level 5, shown as 6.
            Assert.Contains( "Level: 6", play.Screen );
            play.Press( "Continue" );
            Assert.Equal( saved, Grid( play ) );
            // Losing focus saves too: after a restart, Continue gives the same grid and one move
            // left.
            EngineHost.SendApplicationFocus( false );

            play.Restart();
            play.Press( "Challenge" );
            play.Press( "Continue" );
            Assert.Equal( saved, Grid( play ) );
            Assert.Contains( "ChallengeMoves.Moves: 1", play.Screen );

            // Three losses in a row, with 1, 2 and 2 wrong taps, use up the 3 lives and end the
            // run.
            Miss( play, 1 );
            Assert.True( play.Driver.WaitFor( "lose", 5f ) );
            play.Press( "Retry" );
            Miss( play, 2 );
            Assert.True( play.Driver.WaitFor( "lose", 5f ) );
            play.Press( "Retry" );
            Miss( play, 2 );
            Assert.True( play.Driver.WaitFor( "game over", 5f ) );

            play.Driver.Wait( 2f );
            // The run scores 5, the zero-based level it ended on: 5 coins are paid and 5 is
            // posted, and with no progress seeded the new-record badge shows.
            Assert.Equal( 5, play.Game.Wallet.Value );
            Assert.Contains( new System.Collections.Generic.KeyValuePair<string, long>( "LEADERBOARD_ID_PLACEHOLDER", 5 ), PlayGamesPlatform.StandIn.Scores );
            Assert.Equal( 1f, UnityEngine.Object.FindObjectsOfType<NewRecordBadge>()[ 0 ].CanvasGroup.alpha );
            play.Press( "Next" );
            // Double coins pays 5 more, for 10; the screen shows both the total and the score.
            play.Press( "Double coins" );
            play.Driver.Wait( 3f );
            Assert.Equal( 10, play.Game.Wallet.Value );
            Assert.Contains( "Value: 10", play.Screen );
            Assert.Contains( "Value: 5", play.Screen );
            Assert.Empty( EngineHost.Exceptions );
        }

        [Fact]
        public void UndoIsFreeThenPaidByCoinsOrVideo()
        {
            var play = Play.ToMenu();
            play.Game.Config.UnlockChallenge();
            play.Press( "Challenge" );
            play.Press( "Next" );
            play.Press( "Next" );
            Win( play );
            play.Press( "Next" );
            Assert.Contains( "Made a wrong move?", play.Screen );
            play.Press( "Next" );
            play.Driver.Wait( 1.5f );
            // The undo button stays disabled until a move is in the history.
            Assert.Contains( "[Undo] (disabled)", play.Screen );

            var start = Grid( play );
            var highlight = play.Game.Level.GetComponentInChildren<TurnBackButton>().GetComponentInChildren<Animator>();
            TapMove( play, 0 );
            Assert.DoesNotContain( "[Undo] (disabled)", play.Screen );
            // The first move also fires the button's highlight trigger.
            Assert.True( highlight.IsTriggerSet( "highlight" ) );
            play.Press( "Undo" );
            // The game's first undo is free and offers no video.
            Assert.Contains( "Price: Free", play.Screen );
            Assert.DoesNotContain( "[Watch video]", play.Screen );
            play.Press( "Use coins" );
            // The grid flips back only after the undo animation, about a second later, which also
            // gives the move back.
            Assert.NotEqual( start, Grid( play ) );
            play.Driver.Wait( 1f );
            Assert.Equal( start, Grid( play ) );
            Assert.Contains( "ChallengeMoves.Moves: 2", play.Screen );

            TapMove( play, 0 );
            play.Press( "Undo" );
            // The second undo costs 10; with an empty wallet, Use coins opens the store instead.
            Assert.Contains( "Price: §10", play.Screen );
            play.Press( "Use coins" );
            Assert.Contains( "popup StorePopup", play.Screen );
            play.Press( "Close" );
            play.Game.Wallet.Deposit( 10 );
            play.Press( "Use coins" );
            play.Driver.Wait( 1f );
            Assert.Equal( start, Grid( play ) );
            // Paying takes all 10 coins.
            Assert.Equal( 0, play.Game.Wallet.Value );

            TapMove( play, 1 );
            play.Press( "Undo" );
            // The third undo costs 15 and can be paid by video.
            Assert.Contains( "Price: §15", play.Screen );
            Advertisement.NextResult = ShowResult.Skipped;
            // A skipped video leaves the move in place; only a finished one undoes it.
            play.Press( "Watch video" );
            play.Driver.Wait( 1f );
            Assert.NotEqual( start, Grid( play ) );
            Advertisement.NextResult = ShowResult.Finished;
            play.Press( "Watch video" );
            play.Driver.Wait( 1f );
            Assert.Equal( start, Grid( play ) );

            // A second undo asked before the first flips back finds the history empty.
            TapMove( play, 0 );
            play.Press( "Undo" );
            play.Press( "Watch video" );
            play.Press( "Undo" );
            play.Driver.Wait( 1f );
            Assert.Equal( start, Grid( play ) );
            // This video finishes with nothing left to undo; the later tap must still change the
            // grid, so the board keeps taking moves.
            play.Press( "Watch video" );
            play.Driver.Wait( 1.5f );
            TapMove( play, 0 );
            Assert.NotEqual( start, Grid( play ) );
            Assert.Empty( EngineHost.Exceptions );
        }
    }
}
