/*
 * Checks the shipped game data. Every theme ID must give both block colours. Every Classic level
 * loaded from its resource must start unsolved and reach its target grid when its stored moves are
 * replayed through Play.
 */
using System;
using Xunit;
using com.evnetec.infra.file;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.core.data;
using com.evnetec.smartturns.level.board;
using com.evnetec.smartturns.market;

namespace Tests
{
    /// <summary>
    /// The game's data: every theme and every Classic level as the game loads them.
    /// </summary>
    public class DataTests
    {
        [Fact]
        public void ThemesLoadAndClassicLevelsAreSolvedByTheirMoves()
        {
            for( var id = 0; id < ThemeLoader.ThemeCount; id++ )
            {
                var theme = ThemeLoader.Load( id ).Theme;
                Assert.NotNull( theme.GetElement( ColorTheme.Colors.Block ) );
                Assert.NotNull( theme.GetElement( ColorTheme.Colors.BlockTwo ) );
            }

            var file = new ResourcesBinaryFile<LevelDataList>();
            Assert.True( file.Load( "classic.levels" ) );
            var levels = file.Data.Levels;
            Assert.True( levels.Length >= 20 );
            foreach( var level in levels )
            {
                Assert.NotEqual( level.TargetGridData, level.PlayerGridData );
                Assert.Equal( level.TargetGridData, Play( level, level.Moves ) );
            }
            // Level 0 also has a two-move answer. Index 2*Cols+2 is row 2, column 2, and index 4
            // is row 0, column 4 when Cols is above 4.
            Assert.Equal( levels[ 0 ].TargetGridData, Play( levels[ 0 ], new[] { 2 * levels[ 0 ].Cols + 2, 4 } ) );
        }

        /// <summary>
        /// Replays moves given as flat indices, row*Cols+col. Each move builds a mask of the cell
        /// and its neighbours, clipped at the grid edges, and assigns it to InversionMask. For
        /// example, with 5 columns, move 0 sets bits 0, 1, 5 and 6.
        /// </summary>
        private static ulong Play( LevelData level, int[] moves )
        {
            var grid = new GridModel( level.Rows, level.Cols, level.PlayerGridData );
            foreach( var move in moves )
            {
                int row = move / level.Cols, col = move % level.Cols;
                ulong mask = 0;
                for( var r = Math.Max( row - 1, 0 ); r <= Math.Min( row + 1, level.Rows - 1 ); r++ )
                    for( var c = Math.Max( col - 1, 0 ); c <= Math.Min( col + 1, level.Cols - 1 ); c++ )
                        mask |= 1UL << ( r * level.Cols + c );
                grid.InversionMask = mask;
            }
            return grid.Data;
        }
    }
}
