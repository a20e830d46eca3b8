/*
 * Checks Classic rules on the mode and model objects rather than through the screens: stars
 * against par, coins for newly gained stars, the life lost on leaving a started level, the
 * clock-based life recharger, grid size limits and inversion masks, and where the level list
 * opens. Classic selects the mode on the game before casting it. Finish plays a level by calling
 * LevelStart and OnTurn directly, with the grid value each turn reports.
 */
using System;
using System.Linq;
using System.Threading;
using Xunit;
using com.evnetec.infra.health;
using com.evnetec.infra.persistence;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.level.board;
using com.evnetec.smartturns.mode;
using com.evnetec.smartturns.ui.component;

namespace Tests
{
    /// <summary>
    /// The rules under Classic play: stars, milestones, coins, the quit penalty, lives, grids, the list.
    /// </summary>
    public class ClassicRulesTests
    {
        private static ClassicMode Classic( Play play )
        {
            // The cast reads the selected mode, so SelectMode must come first.
            play.Game.SelectMode( GameModes.Classic );
            return (ClassicMode)play.Game.Mode;
        }

        /// <summary>
        /// Plays a level to its end in that many moves, the last one matching the target when won.
        /// </summary>
        private static void Finish( ClassicMode mode, int level, int moves, bool won )
        {
            var data = mode.LevelDataForDifficulty( level );
            mode.LevelStart( level, data, false );
            // Every turn but the last reports the unchanged start grid, so only the last can match
            // the target.
            for( var i = 1; i < moves; i++ ) mode.OnTurn( 0, data.PlayerGridData, false );
            mode.OnTurn( 0, won ? data.TargetGridData : data.PlayerGridData, false );
        }

        [Fact]
        public void StarsDropEveryTwoMovesOverParAndTheMilestoneShowsTheNextDrop()
        {
            var stars = new int[ 5 ];
            for( var over = 0; over < stars.Length; over++ )
            {
                var objective = new ClassicObjective();
                objective.Setup( 2, 2 );
                // With par 2, zero to four extra moves give 3, 2, 2, 1, 1 stars: a star drops at 1
                // and at 3 moves over par.
                for( var i = 0; i < 2 + over; i++ ) objective.PlayerMove();
                stars[ over ] = objective.Stars;
            }
            Assert.Equal( new[] { 3, 2, 2, 1, 1 }, stars );

            var moves = new ClassicObjective();
            moves.Setup( 2, 2 );
            var milestones = new int[ 7 ];
            for( var i = 0; i < milestones.Length; i++ )
            {
                // After 0 to 6 moves the milestone reads 2, 2, 4, 4, 6, 6, 6, the last move count
                // that keeps the current stars; only the sixth move, par + 4, loses.
                milestones[ i ] = moves.NextStarMilestone;
                Assert.Equal( i == 6, moves.IsLost );
                if( i < 6 ) moves.PlayerMove();
            }
            Assert.Equal( new[] { 2, 2, 4, 4, 6, 6, 6 }, milestones );
        }

        [Fact]
        public void CoinsPayOnlyTheStarsAboveTheStoredOnes()
        {
            var play = Play.ToMenu();
            var mode = Classic( play );
            // A 4-move win earns 2 stars and 2 coins, a 6-move win earns none and keeps the stored
            // 2, and a 2-move win pays only the third star, 1 coin, for a wallet of 3.
            Finish( mode, 0, 4, true );
            Assert.Equal( 2, mode.CoinsEarned );
            Finish( mode, 0, 6, true );
            Assert.Equal( 0, mode.CoinsEarned );
            Assert.Equal( 2, mode.LevelProgression[ 0 ] );
            Finish( mode, 0, 2, true );
            Assert.Equal( 1, mode.CoinsEarned );
            Assert.Equal( 3, play.Game.Wallet.Value );

            // The progress file, read back from disk, holds the 3 stars.
            var saved = new FilePersistence<ClassicMode.ClassicModePlayerData>();
            saved.Load( "mode.classic.progress" );
            Assert.Equal( 3, saved.Data.Levels[ 0 ] );
        }

        [Fact]
        public void OnlyLeavingALevelAfterAMoveCostsALife()
        {
            var mode = Classic( Play.ToMenu() );
            var data = mode.LevelDataForDifficulty( 1 );
            mode.LevelStart( 1, data, false );
            // Before any move, leaving is free.
            Assert.False( mode.ExitLoseLife );
            mode.LevelExit();
            Assert.Equal( 3, mode.PlayerHealth.Lives );

            mode.LevelStart( 1, data, false );
            // One reported turn is enough to make leaving cost a life.
            mode.OnTurn( 0, data.PlayerGridData, false );
            Assert.True( mode.ExitLoseLife );
            mode.LevelExit();
            Assert.Equal( 2, mode.PlayerHealth.Lives );

            // Losing on the sixth move already takes a life and clears the flag, so leaving
            // charges nothing more; a won level is also left for free.
            Finish( mode, 1, 6, false );
            Assert.Equal( 1, mode.PlayerHealth.Lives );
            Assert.False( mode.ExitLoseLife );
            Finish( mode, 1, 3, true );
            Assert.False( mode.ExitLoseLife );
            mode.LevelExit();
            Assert.Equal( 1, mode.PlayerHealth.Lives );
        }

        [Fact]
        public void RechargerAddsTheLivesEarnedSinceTheLastAndCountsDownToTheNext()
        {
            var play = Play.ToMenu();
            var health = new PlayerHealth();
            var recharger = new HealthRecharger( play.Game, health, 3600 );
            // One life per 3600 s: starting from 0 lives, 150 minutes back gives 2 lives and 30
            // minutes, 1800 s, to the next; the range allows a second of drift.
            recharger.Setup( DateTime.UtcNow.AddMinutes( -150 ), 0, 3 );
            Assert.Equal( 2, health.Lives );
            Assert.InRange( recharger.SecondsRemaining, 1799, 1800 );

            // Ten hours would earn more than the 2 missing lives, so lives stop at the max of 3,
            // and no countdown runs until a life is lost.
            recharger.Setup( DateTime.UtcNow.AddHours( -10 ), 1, 3 );
            Assert.Equal( 3, health.Lives );
            Assert.Equal( 0, recharger.SecondsRemaining );
            health.LoseLife();
            Assert.InRange( recharger.SecondsRemaining, 3599, 3600 );

            var fast = new PlayerHealth();
            // With a 1-second period set 0.8 s back, nothing is earned yet; after 300 ms of real
            // time and one engine update the second life arrives, so the recharger reads the wall
            // clock as the engine ticks.
            new HealthRecharger( play.Game, fast, 1 ).Setup( DateTime.UtcNow.AddSeconds( -0.8 ), 1, 3 );
            Assert.Equal( 1, fast.Lives );
            Thread.Sleep( 300 );
            play.Driver.Wait( 0.1f );
            Assert.Equal( 2, fast.Lives );
        }

        [Fact]
        public void GridsTakeThreeToEightCellsASideAndAMaskFlipsBack()
        {
            // Each side must be 3 to 8 cells; 2 and 9 are refused on either side.
            Assert.Throws<Exception>( () => new GridModel( 2, 5, 0 ) );
            Assert.Throws<Exception>( () => new GridModel( 9, 5, 0 ) );
            Assert.Throws<Exception>( () => new GridModel( 5, 2, 0 ) );
            Assert.Throws<Exception>( () => new GridModel( 5, 9, 0 ) );

            var grid = new GridModel( 8, 8, 0 );
            // An 8×8 grid uses all 64 bits; the mask flips cells 0 and 63, and setting it again
            // flips them back to 0.
            grid.InversionMask = 1UL << 63 | 1UL;
            Assert.Equal( new[] { 1, 0, 0, 1 }, new[] { grid[ 0 ], grid[ 1 ], grid[ 62 ], grid[ 63 ] } );
            grid.InversionMask = 1UL << 63 | 1UL;
            Assert.Equal( 0UL, grid.Data );
        }

        [Fact]
        public void LevelListOpensTheFirstLevelAtFirstAndKeepsOnlyAsManyLevelsAsThereAre()
        {
            var play = Play.ToMenu();
            play.Press( "Classic" );
            // On a fresh start only level 1 is open, with no disabled suffix before the line end;
            // level 2 is locked, and level 1's unearned stars are faded to alpha 0.2.
            Assert.Contains( "[Level1: 1]\n", play.Screen.Replace( "\r", "" ) );
            Assert.Contains( "[Level2: 2] (disabled)", play.Screen );
            Assert.All( UnityEngine.Object.FindObjectOfType<LevelListPanel>().Items[ 0 ].Stars, s => Assert.Equal( 0.2f, s.color.a ) );

            play = ClassicTests.Seeded( ClassicTests.Stars( 30, 2 ) );
            play.Press( "Classic" );
            // Thirty saved levels are cut to the 24 that exist, and the list opens on the last
            // page, 21 to 24, with level 24's two stars.
            Assert.Equal( 24, ( (ClassicMode)play.Game.Mode ).LevelProgression.Length );
            Assert.Contains( "[Level4: 24 Star1 Star2]\n", play.Screen.Replace( "\r", "" ) );
            Assert.DoesNotContain( "Level5", play.Screen );
        }
    }
}
