/*
 * Turns pointer presses on a RectTransform into grid cell coordinates and raises OnTouch. A touch
 * locks input, and it stays locked until something outside sets Locked to false, so each turn
 * waits for the previous one to finish.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.evnetec.smartturns.level.board
{
    public class GridInput : MonoBehaviour
    {
        // runtime only
        private int         _rows, _cols;
        private RectTransform _transform;
        private Vector2     _localCursor;
        public bool         Locked { get; set; }

        public event Action<int, int>  OnTouch;

        public void Setup(int rows, int cols)
        {
            _rows = rows;
            _cols = cols;

            if (_transform == null)
                _transform = (RectTransform) transform;

            // The rect is stretched to the grid's size, one scale unit per column and per row.
            _transform.localScale = new Vector3 (cols, rows);
            Locked = false;
        }

        public void Touch(BaseEventData data)
        {
            if (Locked) return;
            
            Locked = true;
            
            var pointer = (PointerEventData) data;
            // A point that cannot be mapped into the rect returns here without raising OnTouch.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _transform,
                pointer.position,
                pointer.pressEventCamera,
                out _localCursor))
                return;

            // Treats local space as -50..50 on each axis. For 4 columns, x = 10 gives (0.1 + 0.5)
            // * 4 = 2.4, which is column 2. Y is negated, so row 0 is the top edge.
            Touch (
                Mathf.FloorToInt ((-_localCursor.y * 0.01f + 0.5f) * _rows),
                Mathf.FloorToInt ((_localCursor.x  * 0.01f + 0.5f) * _cols)
            );
        }

        private void Touch(int row,int col)
        {
            if (OnTouch != null)
                OnTouch (row, col);
        }

        /// <summary>
        /// Obeys the same lock as a real touch but skips the pointer-to-cell conversion.
        /// </summary>
        public void SimulateTouch(int row, int col)
        {
            if (Locked) return;
            
            Locked = true;
            
            Touch (row, col);
        }
    }
}
