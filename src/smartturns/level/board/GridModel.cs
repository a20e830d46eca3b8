/*
 * Holds a grid of two-state cells as bits in one ulong, where cell (r, c) is bit r*Cols + c. The
 * size is limited to 3..8 on both axes, so the largest grid uses all 64 bits.
 */
using System;

namespace com.evnetec.smartturns.level.board
{
    public class GridModel
    {
        public const int MinRows = 3;
        public const int MaxRows = 8;

        public const int MinCols = 3;
        public const int MaxCols = 8;

        public readonly int Rows, Cols;

        /// <summary>
        /// Public and mutable. InversionMask flips bits in it, and GridController reads it after
        /// each turn.
        /// </summary>
        public ulong Data;

        public GridModel(int rows, int cols, ulong data)
        {
            if (!Check (rows, cols))
            {
                throw new Exception(string.Format(
                    "Invalid Grid Model data: ({0}, {1}) - expected between ({2}, {3}) and ({4}, {5})",
                    rows,
                    cols,
                    MinRows,
                    MinCols,
                    MaxRows,
                    MaxCols)
                );
            }

            Rows = rows;
            Cols = cols;
            Data = data;
        }

        public static bool Check(int rows, int cols)
        {
            // Both bounds are inclusive. For example, 3x8 passes, while 2x5 and 9x3 fail.
            return !(rows < MinRows || rows > MaxRows || cols < MinCols || cols > MaxCols);
        }

        public static int GetBit(ulong data, int index)
        {
            return (int) (data >> index & 1UL);
        }

        public int this [int index] { get { return GetBit (Data, index); } }

        /// <summary>
        /// Write-only. Assigning a mask XORs it into Data instead of replacing Data.
        /// </summary>
        public ulong InversionMask { set { Data ^= value; } }
    }
}
