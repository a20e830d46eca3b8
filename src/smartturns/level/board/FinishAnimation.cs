/*
 * Plays the end-of-level effects on the player grid's blocks using DOTween sequences, then calls
 * the given callback when the sequence completes. Both sequences start their sound 0.4 seconds in.
 * The win sequence lifts and tints the grid column by column; the lose sequence fades each block
 * in turn.
 */
using com.evnetec.infra.core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.level.board
{
    public class FinishAnimation : MonoBehaviour
    {
#pragma warning disable 649
        [SerializeField] protected int      HighlightColorIndex;
        [SerializeField] protected Color    Color;
        [SerializeField] protected string   WinSound;
        [SerializeField] protected string   LoseSound;
#pragma warning restore 649

        public void WinAnimation(Block[] blocks, int rows, int cols, TweenCallback finished)
        {
            var sequence = DOTween.Sequence().OnComplete(finished);
            var offset = 0.4f;

            sequence.InsertCallback(offset, () => Flipflop.Sound.Play (WinSound));

            for (var c = 0; c < cols; c++)
            {
                for (var r = 0; r < rows; r++)
                {
                    // Columns form the outer loop, so the wave sweeps left to right. Each column
                    // starts 0.12 s after the previous one.
                    var block = blocks[r * cols + c];

                    // The colour is captured before tinting, so the second half restores it
                    // exactly instead of subtracting the relative tint.
                    var color = block.Image.color;

                    sequence.Insert(offset, block.transform.DOLocalMoveY( 7f,0.2f).SetRelative());
                    sequence.Insert(offset, block.Image.DOColor(Color,0.2f).SetRelative());

                    sequence.Insert(offset+0.2f, block.transform.DOLocalMoveY(-7f,0.2f).SetRelative());
                    sequence.Insert(offset+0.2f, block.Image.DOColor(color,0.2f));
                }
                offset += 0.12f;
            }

            // The pause is added after the last tween. With 5 columns the last column starts at
            // 0.88 s and ends at 1.28 s, so the callback fires at 1.78 s.
            sequence.AppendInterval(0.5f);
            sequence.Play();
        }

        public void LoseAnimation(Block[] blocks, int rows, int cols, TweenCallback finished)
        {
            var sequence = DOTween.Sequence().OnComplete(finished);
            var offset = 0.4f;

            sequence.InsertCallback(offset, () => Flipflop.Sound.Play (LoseSound));

            foreach (var block in blocks)
            {
                // A relative colour with alpha -0.5 keeps RGB and lowers alpha by 0.5 over 0.5 s.
                // Blocks start 0.05 s apart in array order.
                sequence.Insert(offset, block.Image.DOColor(new Color(0,0,0,-0.5f),0.5f).SetRelative());
                offset+=0.05f;
            }

            sequence.AppendInterval(0.2f);
            sequence.Play();
        }
    }
}
