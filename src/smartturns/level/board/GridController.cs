/*
 * Applies player moves to a GridModel and mirrors them on the view. A touch from GridInput, or a
 * back move from MoveBack, inverts the touched cell and its in-bounds neighbours. The same blocks
 * go to TurnAnimator, and the new bits are reported through OnTurn. Setup must run before any
 * touch, because it wires the model, input size, view and animator buffer together.
 */
using System;
using UnityEngine;

namespace com.evnetec.smartturns.level.board
{
    public class GridController : MonoBehaviour
    {
        protected GridModel Model;

#pragma warning disable 649
        [SerializeField] public GridView        View;
        [SerializeField] protected GridInput    GridInput;
        [SerializeField] protected TurnAnimator TurnAnimator;
#pragma warning restore 649

        /// <summary>
        /// Receives the linear cell index, the grid bits after the inversion, and whether it was a
        /// back move.
        /// </summary>
        public Action<int,ulong,bool> OnTurn;

        private void Start()
        {
            // Live touches are always forward moves.
            GridInput.OnTouch += (row, col) => InvertNeighborhood (row, col, false);
        }

        public void Setup(GridModel model, int maxTurnLength)
        {
            Model = model;

            GridInput.Setup(Model.Rows, Model.Cols);
            View.Build(Model);
            TurnAnimator.Setup(maxTurnLength);
        }

        public void InvertNeighborhood(int row, int col, bool backmove)
        {
            var rowMin = Mathf.Max (row - 1, 0);
            var rowMax = Mathf.Min (row + 1, Model.Rows - 1);
            var colMin = Mathf.Max (col - 1, 0);
            var colMax = Mathf.Min (col + 1, Model.Cols - 1);

            // The animator is moved onto the touched block, so the turn animation plays there.
            TurnAnimator.transform.position = View[row,col].transform.position;

            ulong inversionMask = 0;

            for (var r = rowMin; r <= rowMax; r++)
            {
                for (var c = colMin; c <= colMax; c++)
                {
                    // On a 4x4 grid, touching (0,3) clips to rows 0-1 and cols 2-3, which sets
                    // bits 2, 3, 6 and 7.
                    inversionMask |= 1uL << (r * Model.Cols + c);
                    TurnAnimator.AddBlock(View[r, c]);
                }
            }

            // XOR flips the selected bits in place, so applying the same mask again restores the
            // previous grid.
            Model.InversionMask = inversionMask;

            TurnAnimator.Animate(backmove);

            if (OnTurn != null)
                OnTurn(row * Model.Cols + col, Model.Data, backmove);
        }

        public void MoveBack(int moveIndex)
        {
            // Converts the linear index from history back into row and column. For example, index
            // 7 on 4 columns is row 1, col 3.
            InvertNeighborhood(moveIndex / Model.Cols, moveIndex % Model.Cols, true);
        }

    }
}
