/*
 * Collects the blocks touched by one turn and animates them as a group. AddBlock reparents each
 * block under the animator, and Animate plays the sound, fires the "turn" trigger and flips the
 * blocks' sides. AnimationFinished returns the blocks to the animator's parent, resets the batch
 * and raises OnAnimationFinished, which lets listeners move on to the next turn.
 */
using System;
using com.evnetec.infra.core;
using UnityEngine;

namespace com.evnetec.smartturns.level.board
{
    public class TurnAnimator : MonoBehaviour
    {
        private Block[]         _blocks;
        private int             _currentIndex;

#pragma warning disable 649
        [SerializeField] protected Animator Animator;
        [SerializeField] protected string   TurnSound;
        [SerializeField] protected string   TurnBackSound;
#pragma warning restore 649

        public event Action     OnAnimationFinished;

        public void Setup(int length)
        {
            // The buffer is reallocated only when the length changes. Setup must run before the
            // first AddBlock.
            if (_blocks != null && length == _blocks.Length)
                return;

            _blocks  = new Block[length];
        }

        public void AddBlock(Block block)
        {
            // Blocks past capacity are ignored, so a batch never grows beyond the size given to
            // Setup.
            if (_currentIndex >= _blocks.Length)
                return;
            
            _blocks[_currentIndex] = block;
            // Reparenting keeps the block's world position, so the block stays in place while the
            // animator's transform drives it.
            block.transform.SetParent(transform, true);
            ++_currentIndex;
        }

        public void Animate(bool backmove)
        {
            Flipflop.Sound.Play (!backmove ? TurnSound : TurnBackSound);

            Animator.SetTrigger("turn");

            for (var i = 0; i < _currentIndex; i++)
                _blocks[i].ToggleSide();

            // Moves the batch to the top of the draw order among its siblings.
            transform.SetAsLastSibling ();
        }

        public void AnimationFinished()
        {
            for (var i = 0; i < _currentIndex; i++)
                _blocks[i].transform.SetParent (transform.parent, true);

            _currentIndex = 0;

            if (OnAnimationFinished != null)
                OnAnimationFinished ();
        }
    }
}
