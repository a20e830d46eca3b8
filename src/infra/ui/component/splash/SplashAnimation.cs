/*
 * Builds a square grid of Cols by Cols copies of a block image, all at zero scale in the
 * background color. It then plays one DOTween sequence that reveals them and calls the caller's
 * callback at the end. Play must run CreateBlocks before ShowBlocks, because the sequence reads
 * the _blocks array that CreateBlocks fills. The reveal starts at each diagonal cell and sweeps
 * outward along its row and column at once. A few fixed cells grow and keep a color, while the
 * rest only get a punch.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.infra.ui.component.splash
{
    public class SplashAnimation : MonoBehaviour
    {
        public RectTransform Block;
        public int          BlockSize = 50;
        public int          Cols      = 8;
        public float        Duration  = 1f;
        public float        InitialDelay = 1f;
        public float        FinalDelay = 1;
        public float        TimeLineIncrement = 0.01f;
        public float        TimeBlockIncrement = 0.03f;
        public Ease         Ease = Ease.InOutSine;

        public float PunchDuration = 1f;
        public int   PunchVibrato  = 1;
        public float PunchElasticity = 1;

        public float ColorDuration = 2f;
        public Ease  ColorEase = Ease.InSine;

        public Color BgColor = Color.white;
        public Color Block1Color = Color.white;
        public Color Block2Color = Color.white;
        public Color Block3Color = Color.white;

        /// <summary>
        /// Row-major grid: the cell at row r, column c is at index r * Cols + c.
        /// </summary>
        private RectTransform[] _blocks;

        public void Play( TweenCallback onComplete )
        {
            CreateBlocks();
            ShowBlocks( onComplete );
        }

        private void CreateBlocks()
        {
            Vector3 scale = Vector3.zero;
            _blocks = new RectTransform[ Cols * Cols ];

            // v is the distance from the grid center to the center of an edge block. With
            // BlockSize 50 and Cols 8, v = 200 - 25 = 175, so the first block sits at (-175, 175)
            // and the last at (175, -175).
            float v = BlockSize * ( Cols * 0.5f ) - BlockSize * 0.5f;
            Vector2 block1Pos = new Vector2( -v, v );
            Vector2 pos = block1Pos;

            // The Block reference itself becomes cell 0, so the grid has exactly Cols * Cols
            // blocks and no template copy is left over.
            _blocks[ 0 ] = SetupBlock( Block, 0, ref pos, scale );

            for( int i = 1 ; i < _blocks.Length ; i++ )
            {
                _blocks[ i ] = SetupBlock( Instantiate( Block ), i, ref pos, scale );
                // After every Cols blocks, go back to the left edge and down one row.
                if( ( i + 1 ) % Cols == 0 )
                {
                    pos.x = block1Pos.x;
                    pos.y -= BlockSize;
                }
            }
        }

        private RectTransform SetupBlock( RectTransform block, int index, ref Vector2 pos, Vector3 scale )
        {
            block.GetComponent<Image>().color = BgColor;
            block.name = "Block " + index;
            block.SetParent( transform, false );
            block.anchoredPosition = pos;
            block.localScale = scale;
            // pos is passed by ref, so each call leaves the next block's position ready for the
            // caller.
            pos.x += BlockSize;
            return block;
        }

        private void ShowBlocks( TweenCallback onComplete )
        {
            Vector3 scale = Vector3.one;
            Sequence sequence = DOTween.Sequence().OnComplete( onComplete );

            for( int i = 0 ; i < Cols ; i++ )
            {
                // Cell (i, j) with j >= i starts at InitialDelay + i * TimeBlockIncrement + (j -
                // i) * TimeLineIncrement. With the defaults, cell (2, 5) starts at 1 + 0.06 + 0.03
                // = 1.09 seconds.
                float delay = InitialDelay + i * TimeBlockIncrement;

                RectTransform block = _blocks[ i * Cols + i ];

                // Only diagonal cells 3 and 4 scale to full size and fade to Block2Color and
                // Block3Color; this needs Cols of at least 5.
                if( i == 3 || i == 4 )
                {
                    sequence.Insert( delay, block.DOScale( scale, Duration ).SetEase( Ease ) );
                    sequence.Insert( delay, block.GetComponent<Image>().DOColor( i == 3 ? Block2Color : Block3Color, ColorDuration ).SetEase( ColorEase ) );
                }
                else
                {
                    // A punch tween ends at its start value, so punched blocks pulse and return to
                    // zero scale.
                    sequence.Insert( delay, block.DOPunchScale( scale, PunchDuration, PunchVibrato, PunchElasticity ) );
                }

                // Each step handles the mirrored pair (i, j) and (j, i) with the same delay, so
                // together with the diagonal every cell is tweened exactly once.
                for( int j = i + 1 ; j < Cols ; j++ )
                {
                    block = _blocks[ i * Cols + j ];
                    delay += TimeLineIncrement;

                    int blockIndex = j + i * Cols;
                    // blockIndex equals the array index just read. Cells 20 and 43 stay visible in
                    // Block1Color; with a different Cols these indices land on other cells or on
                    // none.
                    if( blockIndex == 20 || blockIndex == 43 )
                    {
                        sequence.Insert( delay, block.DOScale( scale, Duration ).SetEase( Ease ) );
                        sequence.Insert( delay, block.GetComponent<Image>().DOColor( Block1Color, ColorDuration ).SetEase( ColorEase ) );
                    }
                    else
                    {
                        sequence.Insert( delay, block.DOPunchScale( scale, PunchDuration, PunchVibrato, PunchElasticity ) );
                    }

                    block = _blocks[ j * Cols + i ];
                    blockIndex = i + j * Cols;
                    if( blockIndex == 20 || blockIndex == 43 )
                    {
                        sequence.Insert( delay, block.DOScale( scale, Duration ).SetEase( Ease ) );
                        sequence.Insert( delay, block.GetComponent<Image>().DOColor( Block1Color, ColorDuration ).SetEase( ColorEase ) );
                    }
                    else
                    {
                        sequence.Insert( delay, block.DOPunchScale( scale, PunchDuration, PunchVibrato, PunchElasticity ) );
                    }
                }
            }

            // Insert places tweens at absolute times, so the callback fires FinalDelay after the
            // longest tween ends.
            sequence.AppendInterval( FinalDelay );
            sequence.Play();
        }
    }
}
