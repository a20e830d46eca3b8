/*
 * Animates a tutorial text bubble in and out. Setup places the box by anchors and position and
 * sets the text. One frame later it places the arrow on the marker for the chosen side and plays a
 * DOTween sequence that fades the box in and slides it toward that side. The chosen side is kept,
 * so Close can retrace that slide while fading out and then invoke the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

namespace com.evnetec.infra.ui.bubble {
  public class Bubble : MonoBehaviour {

    [SerializeField]
    protected CanvasGroup CanvasGroup;
    [SerializeField]
    protected RectTransform Arrow;
    [SerializeField]
    protected Text Label;
    [SerializeField]
    protected RectTransform[] ArrowPositions;

    [Tooltip("How much the bubble will be transposed when showing itself")]
    public float Transpose = 1f;

    public float OpenDuration = 0.5f;
    public Ease OpenTransposeEase = Ease.OutSine;
    public Ease OpenAlphaEase = Ease.InExpo;

    public float CloseDuration = 0.4f;
    public Ease CloseTransposeEase = Ease.InSine;
    public Ease CloseAlphaEase = Ease.OutSine;

    /// <summary>
    /// DoSetup stores the side here and Close reads it back, so the closing slide uses the same
    /// axis as the opening.
    /// </summary>
    private BubbleArrowPosition _arrowPosition;

    public void Setup(float delay, Vector2 boxPosition, Rect boxAnchor, BubbleArrowPosition arrowPosition, string text) {
      this.StartCoroutine(this.DoSetup(delay, boxPosition, boxAnchor, arrowPosition, text));
    }

    private IEnumerator DoSetup(float delay, Vector2 boxPosition, Rect boxAnchor, BubbleArrowPosition arrowPosition, string text) {
      // The side is stored before the frame wait, so a Close during that frame already uses the
      // new side.
      this._arrowPosition = arrowPosition;

      RectTransform t = this.transform as RectTransform;
      t.anchorMin = boxAnchor.min;
      t.anchorMax = boxAnchor.max;
      t.anchoredPosition = boxPosition;

      this.Label.text = text;
      
      // The arrow marker positions and the tween start values are read one frame after the anchors
      // and the text are set.
      yield return null;

      if (arrowPosition != BubbleArrowPosition.None) {
        // ArrowPositions[k - 1] serves the enum value k, so the array order must follow the enum.
        // None shows no arrow.
        this.Arrow.position = this.ArrowPositions[(int)arrowPosition - 1].position;
        this.Arrow.gameObject.SetActive(true);
      } else {
        this.Arrow.gameObject.SetActive(false);
      }

      Sequence seq = DOTween.Sequence();
      // The fade takes half the open duration, for example 0.25 s of the default 0.5 s. Both the
      // fade and the slide are inserted at delay, so they start together.
      seq.Insert(delay, this.CanvasGroup.DOFade(1f, this.OpenDuration * 0.5f).SetEase(this.OpenAlphaEase));

      // Each side starts the box Transpose units away on the opposite side, moves it toward the
      // arrow and puts the pivot on the arrow edge. None only fades and centres the pivot.
      switch (arrowPosition) {
        case BubbleArrowPosition.Top:
          // From() starts the box Transpose below its placed position and moves it up to that
          // position. With the defaults it rises one world unit over 0.5 s.
          seq.Insert(delay, this.transform.DOMoveY(this.transform.position.y - this.Transpose, this.OpenDuration).
              From().SetEase(this.OpenTransposeEase));
          t.pivot = new Vector2(.5f, 1f);
          break;
        case BubbleArrowPosition.Right:
          seq.Insert(delay, this.transform.DOMoveX(this.transform.position.x - this.Transpose, this.OpenDuration).
              From().SetEase(this.OpenTransposeEase));
          t.pivot = new Vector2(1f, 0.5f);
          break;
        case BubbleArrowPosition.Bottom:
          seq.Insert(delay, this.transform.DOMoveY(this.transform.position.y + this.Transpose, this.OpenDuration).
              From().SetEase(this.OpenTransposeEase));
          t.pivot = new Vector2(.5f, 0f);
          break;
        case BubbleArrowPosition.Left:
          seq.Insert(delay, this.transform.DOMoveX(this.transform.position.x + this.Transpose, this.OpenDuration).
              From().SetEase(this.OpenTransposeEase));
          t.pivot = new Vector2(0f, 0.5f);
          break;
        default:
          t.pivot = new Vector2(.5f, .5f);
          break;
      }

      seq.Play();
    }

    public void Close(TweenCallback onComplete) {
      // onComplete fires when the longest tween ends. With the defaults that is 0.4 s with an
      // arrow, but only the 0.2 s fade for None.
      Sequence seq = DOTween.Sequence().OnComplete(onComplete);
      seq.Insert(0f, this.CanvasGroup.DOFade(0f, this.CloseDuration * 0.5f).SetEase(this.CloseAlphaEase));

      // Each side retraces its opening slide; for example, Top moves Transpose back down. None
      // adds no slide.
      switch (this._arrowPosition) {
        case BubbleArrowPosition.Top:
          seq.Insert(0f, this.transform.DOMoveY(this.transform.position.y - this.Transpose, this.CloseDuration).
              SetEase(this.CloseTransposeEase));
          break;
        case BubbleArrowPosition.Right:
          seq.Insert(0f, this.transform.DOMoveX(this.transform.position.x - this.Transpose, this.CloseDuration).
              SetEase(this.CloseTransposeEase));
          break;
        case BubbleArrowPosition.Bottom:
          seq.Insert(0f, this.transform.DOMoveY(this.transform.position.y + this.Transpose, this.CloseDuration).
              SetEase(this.CloseTransposeEase));
          break;
        case BubbleArrowPosition.Left:
          seq.Insert(0f, this.transform.DOMoveX(this.transform.position.x + this.Transpose, this.CloseDuration).
              SetEase(this.CloseTransposeEase));
          break;
      }

      seq.Play();
    }
  }
}
