/*
 * Checks the Challenge rules both on their model objects and through the running game: the move
 * budget, generated levels, the bounded undo history, the undo price, and resuming, losing or
 * restarting a saved run. The model tests call ChallengeObjective, LevelGenerator, History and
 * HistoryPriceController directly. The play-through tests seed a Challenge autosave between
 * Play.Build and RunToMenu, unlock Challenge, and drive the screens by pressing labelled buttons.
 * The helpers Mode, Grid, TapMove, Miss and Win come from ChallengeTests and read the current
 * level from the mode's autosave.
 */
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using Xunit;
using com.evnetec.smartturns.Assets.Scripts.UI.Component;
using com.evnetec.smartturns.level;
using com.evnetec.smartturns.mode;
using com.evnetec.smartturns.mode.data;
using com.evnetec.smartturns.util;
using static Tests.ChallengeTests;

namespace Tests
{
    /// <summary>
    /// The rules under a Challenge run and its undo.
    /// </summary>
    public class ChallengeRulesTests
    {
        [Fact]
        public void ObjectiveSetupCapsMovesAndBackMovesStopAtTheBudget()
        {
            var objective = new ChallengeObjective();
            var reported = new List<int>();
            // Records every value the objective reports, in order, so the final assertion also
            // shows which calls raised no event.
            objective.MovesChanged += reported.Add;

            // A first argument of 0 gives the full budget of 3, 5 is capped to 3 and 2 is kept;
            // BackMove then raises 2 to 3 but never past it.
            objective.Setup( 0, 3 );
            Assert.Equal( 3, objective.Moves );
            objective.Setup( 5, 3 );
            Assert.Equal( 3, objective.Moves );
            objective.Setup( 2, 3 );
            objective.BackMove();
            objective.BackMove();
            Assert.Equal( 3, objective.Moves );

            objective.PlayerMove();
            objective.PlayerMove();
            Assert.False( objective.IsLost );
            // The third move of a 3-move budget leaves 0 and loses; one BackMove gives a move back
            // and clears the loss.
            objective.PlayerMove();
            Assert.True( objective.IsLost );
            objective.BackMove();
            Assert.False( objective.IsLost );
            // Traced: Setup 3, Setup 3, Setup 2, BackMove 3, the second BackMove at the cap
            // reports nothing, three moves 2, 1, 0, and the last BackMove 1.
            Assert.Equal( new[] { 3, 3, 2, 3, 2, 1, 0, 1 }, reported );
        }

        [Fact]
        public void GeneratedLevelsComeFromTheTableThenAtRandomAndAreSolvedByTheirMoves()
        {
            // The table must be loaded before the first GenerateLevel; difficulties 3 and 19 come
            // from it, giving 3×4 with 2 moves and 5×5 with 4 moves.
            LevelGenerator.LoadData( "challenge.levels" );
            var first = LevelGenerator.GenerateLevel( 3 );
            Assert.Equal( new[] { 3, 4, 2 }, new[] { first.Rows, first.Cols, first.Moves.Length } );
            var last = LevelGenerator.GenerateLevel( 19 );
            Assert.Equal( new[] { 5, 5, 4 }, new[] { last.Rows, last.Cols, last.Moves.Length } );

            for( var difficulty = 0; difficulty < 300; difficulty++ )
            {
                var level = LevelGenerator.GenerateLevel( difficulty );
                // From difficulty 20 on, sizes are random in 3 to 5 a side, and every fifth
                // difficulty (24, 29, ...) takes 3 or 4 moves instead of 2 or 3.
                if( difficulty >= 20 )
                {
                    Assert.InRange( level.Rows, 3, 5 );
                    Assert.InRange( level.Cols, 3, 5 );
                    Assert.InRange( level.Moves.Length, difficulty % 5 == 4 ? 3 : 2, difficulty % 5 == 4 ? 4 : 3 );
                }
                // Moves are distinct cells, so each tap in the solution counts once.
                Assert.Equal( level.Moves.Length, level.Moves.Distinct().Count() );
                var grid = level.PlayerGridData;
                foreach( var move in level.Moves )
                {
                    Assert.InRange( move, 0, level.Rows * level.Cols - 1 );
                    // Replays each move by flipping bit r * Cols + c for the cell and its in-grid
                    // neighbours; e.g. move 0 on a 3×4 grid flips only cells 0, 1, 4 and 5.
                    for( var r = move / level.Cols - 1; r <= move / level.Cols + 1; r++ )
                        for( var c = move % level.Cols - 1; c <= move % level.Cols + 1; c++ )
                            if( r >= 0 && r < level.Rows && c >= 0 && c < level.Cols ) grid ^= 1UL << ( r * level.Cols + c );
                }
                // Applying all moves must turn the start grid into the target, so Win can solve
                // any generated level.
                Assert.Equal( level.TargetGridData, grid );
            }
        }

        [Fact]
        public void HistoryDropsTheOldestPastCapacityAndPopsMinusOneWhenEmpty()
        {
            var history = new History( 5 );
            // Popping an empty history yields -1 rather than throwing.
            Assert.Equal( -1, history.Pop() );
            for( var move = 1; move <= 7; move++ ) history.Push( move );
            // Seven pushes into 5 slots keep only 3 to 7; they pop newest first, and then -1.
            Assert.Equal( new[] { 7, 6, 5, 4, 3, -1 }, Enumerable.Range( 0, 6 ).Select( i => history.Pop() ) );

            // Setup takes the slot contents and how many are in use: with 2, the top is the second
            // entry, 8.
            history.Setup( new[] { 4, 8, 0, 0, 0 }, 2 );
            Assert.Equal( 8, history.Pop() );
            // Null contents still leave 5 slots to push into, and nothing to pop.
            history.Setup( null, 3 );
            Assert.Equal( -1, history.Pop() );
            history.Push( 1 );
            Assert.Equal( 5, history.Content.Length );

            var play = Play.Build();
            var mode = Mode( play );
            // With no move yet, HistoryBack returns -1 and does not count a back move for the
            // game.
            Assert.Equal( -1, mode.HistoryBack() );
            Assert.Equal( 0, mode.HistoryPrice.GameBackCount );
        }

        [Fact]
        public void FirstUndoOfAGameIsFreeThenFiveTimesItsNumberInTheLevel()
        {
            var price = new HistoryPriceController();
            // Setup(0, 0) is a game with no undo yet: it is free, and no ad is offered.
            price.Setup( 0, 0 );
            Assert.Equal( 0, price.Price );
            Assert.False( price.AllowAd );
            // Once the game has an undo, the numbers fit five times the number of the next undo in
            // the level: Back makes it the second (10), Reset starts the level over (5), and
            // Setup(4, 2) asks for the third (15).
            price.Back();
            Assert.Equal( 10, price.Price );
            Assert.True( price.AllowAd );
            price.Reset();
            Assert.Equal( 5, price.Price );
            price.Setup( 4, 2 );
            Assert.Equal( 15, price.Price );
        }

        [Fact]
        public void ResumeWithoutSavedLevelDataRegeneratesTheLevelAtItsStart()
        {
            var play = Play.Build();
            // The autosave has no LevelData, and its MovesLeft and PlayerGrid are not applied on
            // resume.
            Play.Seed( "mode.challenge.autosave", new ChallengeAutoSaveData { Valid = true, LevelID = 3, Lives = 2, MovesLeft = 1, PlayerGrid = 5 } );
            play.RunToMenu();
            play.Game.Config.UnlockChallenge();
            play.Press( "Challenge" );
            // The saved zero-based LevelID 3 shows as level 4.
            Assert.Contains( "Level: 4", play.Screen );
            play.Press( "Continue" );

            var level = Mode( play ).AutoSave.LevelData;
            // The rebuilt level is the 3×4, two-move level the generator gives for difficulty 3,
            // back at its start grid with both moves left, while the saved 2 lives are kept.
            Assert.Equal( new[] { 3, 4, 2 }, new[] { level.Rows, level.Cols, level.Moves.Length } );
            Assert.Equal( level.PlayerGridData, Grid( play ) );
            Assert.Contains( "ChallengeMoves.Moves: 2", play.Screen );
            Assert.Equal( 2, Mode( play ).PlayerHealth.Lives );
            Win( play );
        }

        [Fact]
        public void GameOverAtTheHighScoreIsNoRecordAndDoublesItselfWithAdsRemoved()
        {
            var play = Play.Build();
            Play.Seed( "mode.challenge.autosave", new ChallengeAutoSaveData { Valid = true, LevelID = 2, Lives = 1 } );
            // A stored best of 2 equals the level the run ends on, so the run ties the record
            // instead of beating it.
            Play.Seed( "progress", 2 );
            play.RunToMenu();
            play.Game.Config.UnlockChallenge();
            play.Game.Config.RemoveAds();
            play.Press( "Challenge" );
            play.Press( "Continue" );
            // Two wrong taps lose the level, and with one life left the run ends.
            Miss( play, 2 );
            Assert.True( play.Driver.WaitFor( "game over", 5f ) );

            play.Driver.Wait( 1f );
            // With ads removed, no Double coins button is offered; the 2 coins double to 4 by
            // themselves about two seconds later.
            Assert.Equal( 2, play.Game.Wallet.Value );
            Assert.DoesNotContain( "[Double coins]", play.Screen );
            play.Driver.Wait( 2f );
            Assert.Equal( 4, play.Game.Wallet.Value );
            // A tie is not a new record: the badge stays hidden and no leaderboard score is
            // posted.
            Assert.False( Mode( play ).IsNewRecord );
            Assert.Equal( 0f, UnityEngine.Object.FindObjectsOfType<NewRecordBadge>()[ 0 ].CanvasGroup.alpha );
            Assert.Empty( PlayGamesPlatform.StandIn.Scores );
            Assert.Contains( "Value: 2", play.Screen );

            play.Press( "Exit" );
            // The finished run leaves nothing to continue, so Challenge goes straight to a new
            // level with 3 lives.
            play.Press( "Challenge" );
            Assert.Equal( "level", play.State );
            Assert.Equal( 3, Mode( play ).PlayerHealth.Lives );
        }

        [Fact]
        public void StartOverBeginsAFreshRunWhoseFirstUndoStaysFreeAfterResuming()
        {
            var play = Play.Build();
            // GameBackCount 3 would make an undo paid if it carried over into the new run.
            Play.Seed( "mode.challenge.autosave", new ChallengeAutoSaveData { Valid = true, LevelID = 6, Lives = 1, GameBackCount = 3 } );
            play.RunToMenu();
            play.Game.Config.UnlockChallenge();
            play.Press( "Challenge" );
            play.Press( "Start over" );
            Assert.Contains( "Level: 1", play.Screen );
            Assert.Equal( 3, Mode( play ).PlayerHealth.Lives );
            // Two Next presses page through the Challenge intro, and after the win two more pass
            // the undo tip; the 1.5-second wait outlasts the level presentation.
            play.Press( "Next" );
            play.Press( "Next" );
            Win( play );
            play.Press( "Next" );
            play.Press( "Next" );
            play.Driver.Wait( 1.5f );

            TapMove( play, 0 );
            play.Press( "Pause" );
            play.Press( "Exit" );
            play.Press( "Challenge" );
            play.Press( "Continue" );
            play.Driver.Wait( 1.5f );
            play.Press( "Undo" );
            // Start over cleared the saved undo count, and saving and resuming the new run keep it
            // at zero.
            Assert.Contains( "Price: Free", play.Screen );
        }
    }
}
