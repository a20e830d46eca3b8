/*
 * Serializable level records, each holding two grids packed into 64-bit values, their row and
 * column counts and the move list; LevelDataList wraps an array of them.
 */
using System;

namespace com.evnetec.smartturns.core.data
{
    [Serializable]
    public class LevelData
    {
        public ulong TargetGridData;
        public ulong PlayerGridData;
        public int   Rows;
        public int   Cols;
        public int[] Moves;

        public int MovesCount
        {
            get { return Moves.Length; }
        }
    }

    [Serializable]
    public class LevelDataList
    {
        public LevelData[] Levels;
    }
}
