/*
 * Produces level layouts: the first difficulties come from a tab-separated table, and higher ones
 * get random sizes and move counts. A puzzle is made by copying a random target pattern to the
 * player grid and pressing distinct cells on the copy, each press flipping the cell's clipped 3x3
 * neighbourhood. Since pressing the same cells again cancels those flips, the returned moves list
 * gives a known solution.
 */
using System;
using System.Collections.Generic;
using com.evnetec.smartturns.core.data;
using UnityEngine;
using Random = System.Random;

namespace com.evnetec.smartturns.level
{
    public static class LevelGenerator
    {
        private class LevelGenerationData
        {
            public int Rows;
            public int Cols;
            public int MovesCount;
        }

        private const int GenMinGridSize       = 3;
        private const int GenMaxGridSize       = 5;

        private const int GenMinMoves          = 2;
        private const int GenMaxMoves          = 4;
        
        /// <summary>
        /// Indexed by difficulty and filled by LoadData, which must run before GenerateLevel.
        /// </summary>
        private static LevelGenerationData[] _data;
        
        /// <summary>
        /// Cumulative odds for 2, 3 and 4 moves. Row 0 gives 10% / 90% / 0%, and row 1 gives 0% /
        /// 90% / 10%.
        /// </summary>
        private static readonly float [][] RandomMoveWeights = new [] 
        {
            new []{0.1f, 0.9f, 0.0f},
            new []{0.0f, 0.9f, 0.1f}
        };
        
        private static readonly Random Random = new Random();
        /// <summary>
        /// Scratch list shared across calls, so generation is not reentrant. It is cleared at the
        /// end of each Generate call.
        /// </summary>
        private static readonly List<int> Moves = new List<int>();

        public static void LoadData(string path)
        {
            var rawData = Resources.Load<TextAsset>(path).text.Split('\n');
            var data    = new LevelGenerationData[rawData.Length];

            for (var i = 0; i < rawData.Length; i++)
            {
                var line      = rawData[i];
                // Each line gives rows, cols and move count, separated by tabs. Line i becomes the
                // entry for difficulty i.
                var lineData  = line.Split('\t');

                data[i] = new LevelGenerationData
                {
                    Rows      = Convert.ToInt16(lineData[0]),
                    Cols      = Convert.ToInt16(lineData[1]),
                    MovesCount= Convert.ToInt16(lineData[2])
                };
            }

            _data = data;
        }

        public static LevelData GenerateLevel(int difficulty)
        {
            LevelGenerationData data;

            var levelData = new LevelData();

            // Table levels are used as written. Beyond the table, rows and cols are random in
            // 3..5, because Next's upper bound is exclusive.
            if (difficulty < _data.Length)
            {
                data = _data[difficulty];
            }
            else
            {
                data  = new LevelGenerationData
                {
                    Rows      = Random.Next(GenMinGridSize, GenMaxGridSize+1),
                    Cols      = Random.Next(GenMinGridSize, GenMaxGridSize+1),
                    MovesCount= GetRandomMoves(difficulty)
                };
            }

            levelData.Rows = data.Rows;
            levelData.Cols = data.Cols;

            Generate(
                data.Rows,
                data.Cols,
                data.MovesCount,
                out levelData.TargetGridData,
                out levelData.PlayerGridData,
                out levelData.Moves
            );

            return levelData;
        }

        private static int GetRandomMoves(int difficulty)
        {
            // Difficulties 4, 9, 14, and so on use the harder weight row. For example, with row 1
            // a draw of 0.95 passes the sums 0 and 0.9 and stops at 1.0, giving index 2 and 4
            // moves.
            var weights = RandomMoveWeights[difficulty % 5 == 4 ? 1 : 0];

            var random = Random.NextDouble();

            var weight = 0f;
            
            for (var i = 0; i < weights.Length; i++)
            {
                weight += weights[i];
                if (random < weight)
                    return i + GenMinMoves;
            }

            // Used only if the float sum never exceeds the draw, for example when the weights add
            // up to slightly under 1.
            return GenMaxMoves;
        }

        private static void Generate(int rows, int cols, int movesCount, out ulong targetData, out ulong playerData, out int[] moves)
        {
            var cells = rows * cols;

            // Next returns a non-negative int, so this sets at most the low 31 bits of the
            // pattern.
            targetData = (uint)Random.Next();
            if (cells > 32)
                targetData |= (uint)Random.Next();
            playerData = targetData;

            for (var i = 0; i < movesCount; i++)
            {
                int index;
                do
                {
                    // Pressed cells must be distinct, so movesCount must not exceed rows*cols or
                    // this loop never ends.
                    index = Random.Next(cells);
                } while (Moves.Contains(index));

                Moves.Add(index);
                var row   = index / cols;
                var col   = index % cols;

                var rowMin = Mathf.Max(row-1,0);
                var colMin = Mathf.Max(col-1,0);
                var rowMax = Mathf.Min(row+1,rows-1);
                var colMax = Mathf.Min(col+1,cols-1);

                ulong mask = 0uL;

                for (var r = rowMin; r <= rowMax; r++)
                {
                    for (var c = colMin; c <= colMax; c++)
                    {
                        // Bit index is row*cols+col. On a 3x3 grid, index 4 gives the full mask
                        // 0x1FF, while corner index 0 gives bits 0, 1, 3 and 4, which is 0x1B.
                        mask |= 1uL << (r * cols + c);
                    }
                }

                playerData = playerData ^ mask;
            }

            moves = Moves.ToArray();
            Moves.Clear();
        }
    }
}
