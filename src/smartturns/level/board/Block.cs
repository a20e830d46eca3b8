/*
 * A board tile that shows one of two shared static colours depending on its side, with the flip
 * animated.
 */
using UnityEngine;
using UnityEngine.UI;
using com.evnetec.infra.audio;
using com.evnetec.infra.core;

namespace com.evnetec.smartturns.level.board
{
    public class Block : MonoBehaviour
    {
        /// <summary>
        /// Shared by every block and read each time a side is applied.
        /// </summary>
        public static Color BlockColor1;
        public static Color BlockColor2;

        [SerializeField] public Image Image;
        [SerializeField] protected Animator Animator;

        private bool _side;

        public bool Side
        {
            get { return _side; }
            set
            {
                _side = value;
                Image.color = _side ? BlockColor1 : BlockColor2;
            }
        }

        public void AnimationSetSide()
        {
            Side = _side;
        }

        public void ToggleSide()
        {
            // Flips the side without recolouring; the new colour shows only when AnimationSetSide
            // applies it again.
            _side = !_side;
            Animator.SetTrigger("turn");
        }
    }
}
