/*
 * Lays out a Rows by Cols grid of blocks centred on this object. It plays one looping tween
 * sequence that turns each block to 180 degrees and the second theme color, then back again, with
 * each block starting Delay seconds after the one before. Finish only sets a flag; the sequence
 * stops and the callback runs at the end of the current loop.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
	public class LoadingAnimation : MonoBehaviour
	{
		public RectTransform Block;
		public int Rows = 1;
		public int Cols = 2;
		public int BlockSize = 50;
		public float Duration;
		public float Delay;
		public Ease Ease;

		public string Block1ColorTag;
		public string Block2ColorTag;

		RectTransform[] _blocks;
		Sequence _sequence;
		bool _shouldFinish;
		Action _onComplete;

		void Start()
		{
			var theme = core.Game.Instance.Config.Theme;
			var color1 = theme[Block1ColorTag];
			var color2 = theme[Block2ColorTag];

			_blocks = new RectTransform[(Rows * Cols)];

			// This is the centre of the top-left cell. With Rows 1, Cols 2 and BlockSize 50, start
			// is (-25, 0) and the second block lands at (25, 0).
			var start = new Vector2((-BlockSize * (Cols * 0.5f)) + (BlockSize * 0.5f), (BlockSize * (Rows * 0.5f)) - (BlockSize * 0.5f));
			var pos = start;
        
			var delay = 0f;
			_sequence = DOTween.Sequence().SetLoops(-1).OnStepComplete(CheckShouldFinish);
			// The first block is the serialized Block itself; the other blocks are copies of it.
			_blocks[0] = SetupBlock(Block, ref pos, color1, color2, delay);
			for (var i = 1; i < (Rows * Cols); ++i) {
				delay += Delay;
				// Column 0 of each row goes back to the left edge, one row down.
				if (i % Cols == 0) {
					pos.x = start.x;
					pos.y -= BlockSize;
				}
				_blocks[i] = SetupBlock(Instantiate(Block), ref pos, color1, color2, delay);
			}
			_sequence.Play();
		}

		RectTransform SetupBlock(RectTransform block, ref Vector2 pos, Color color1, Color color2, float delay)
		{
			var image = block.GetComponent<Image>();
			block.SetParent(transform, false);
        	block.anchoredPosition = pos;
        	image.color = color1;
			_sequence.Insert(delay, block.DOLocalRotate(new Vector3(0, 180), Duration).SetEase(Ease));
			_sequence.Insert(delay + Duration, block.DOLocalRotate(new Vector3(0, 0), Duration).SetEase(Ease));
			_sequence.Insert(delay, image.DOColor(color2, Duration).SetEase(Ease));
			_sequence.Insert(delay + Duration, image.DOColor(color1, Duration).SetEase(Ease));
			pos.x += BlockSize;
			return block;
		}

		void CheckShouldFinish()
		{
			if (!_shouldFinish) return;
			// Kill(false) stops the sequence without jumping its tweens to their end.
			_sequence.Kill(false);
			if (_onComplete != null) {
				_onComplete();
			}
			_onComplete = null;
		}

		public void Finish(Action onComplete)
		{
			_shouldFinish = true;
			_onComplete = onComplete;
		}
	}
}
