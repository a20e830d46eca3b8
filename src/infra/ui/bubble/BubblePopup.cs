/*
 * Tutorial popup that shows one bubble page at a time. A page can dim the background, copy a named
 * scene object above the dim layer and limit touches to that copy's area. Setup starts a page and
 * setting Finished to true starts its close. DoFinish runs when the bubble's close animation ends:
 * it sets the flag that callers poll and closes the popup after the last page. An optional
 * Resolver gets the enter, finish and exit calls for each page, in that order. The _current fields
 * hold page state from Setup until DoFinish.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

using com.evnetec.infra.ui.popup;
using com.evnetec.infra.util;

using DG.Tweening;

namespace com.evnetec.infra.ui.bubble {


  public class BubblePopup : Popup {

    [SerializeField]
    protected float BackgroundVisibleAlpha = 0.25f;
    [SerializeField]
    protected float BackgroundFadeDuration = 0.3f;

    [SerializeField]
    protected Image Background;
    [SerializeField]
    protected Button InputLocker;
    [SerializeField]
    protected RectTransform Clickable;
    [SerializeField]
    protected Bubble Bubble;

    private Transform _targetCopy;
    private Transform _target;

    private int _currentPageIndex;
    private BubblePopupData _currentPage;
    private bool _closeOnFinish;
    private bool _finished;

    private bool _interactable;
    private Coroutine _show;

    public IBubbleResolver Resolver { get; set; }

    /// <summary>
    /// A fade starts only when the requested state differs from the current alpha, judged against
    /// the visible level. For example, a true request at alpha 0.25 is ignored, while at 0.1 in
    /// mid-fade it starts a new fade to 0.25.
    /// </summary>
    private bool BackgroundVisible {
      set {
        float currentAlpha = this.Background.color.a;
        if ((currentAlpha >= this.BackgroundVisibleAlpha - float.Epsilon) == value) {
          return;
        }

        this.Background.DOFade(value ? this.BackgroundVisibleAlpha : 0f, this.BackgroundFadeDuration);
      }
    }

    /// <summary>
    /// Applies the interactable state last chosen by the page flow, so opening the popup during a
    /// page delay leaves it non-interactable.
    /// </summary>
    protected override void DoOpen() {
      this.CanvasGroup.interactable = this._interactable;
    }

    /// <summary>
    /// Clears Finished for the new page. Background, target and input wait for data.Delay, the same
    /// delay the bubble waits; a page still waiting is dropped.
    /// </summary>
    public void Setup(BubblePopupData data, int pageIndex, string text, bool closeOnFinish) {
      if (this._show != null) {
        this.StopCoroutine(this._show);
      }
      this._currentPage = data;
      this._currentPageIndex = pageIndex;
      this._closeOnFinish = closeOnFinish;
      this._finished = false;

      this.Bubble.Setup(data.Delay, data.BoxPosition, data.BoxAnchor, data.ArrowPosition, text);

      // Raycast blocking is switched back on for every page, and nothing in this class switches it
      // off.
      this.CanvasGroup.blocksRaycasts = true;

      if (data.Delay > 0f) {
        this._show = this.StartCoroutine(this.Show(data.Delay));
      } else {
        this.DoShow();
      }

      // OnPageEnter fires right away, even when the background, target and input wait for Delay.
      if (this.Resolver != null) {
        this.Resolver.OnPageEnter(pageIndex, data);
      }
    }

    private void SetupTargetObject(string targetName) {
      // An empty name leaves _target and _targetCopy as they are. A name that is not found clears
      // the target and makes no copy.
      if (string.IsNullOrEmpty(targetName)) {
        return;
      }

      GameObject obj = GameObject.Find(targetName);
      if (!obj) {
        this._target = null;
        return;
      }

      this._target = obj.transform;
      // The target is cloned under the Background with its world position kept, so the copy is
      // drawn after the dim image and appears where the original is.
      this._targetCopy = Instantiate(this._target, this.Background.transform, true);
    }

    private void SetupInput(bool touchTargetToClose) {
      if (!touchTargetToClose) {
        this.Clickable.gameObject.SetActive(false);
        this.InputLocker.interactable = true;
        return;
      }

      this.Clickable.gameObject.SetActive(true);
      this.InputLocker.interactable = false;
      // Without a copy that has a RectTransform, Clickable keeps its previous layout while the
      // InputLocker stays disabled.
      RectTransform targetRect = this._targetCopy as RectTransform;
      if (targetRect == null) {
        return;
      }

      // Clickable takes the copy's local layout, so the touch area matches where the copied target
      // is shown.
      this.Clickable.anchorMin = targetRect.anchorMin;
      this.Clickable.anchorMax = targetRect.anchorMax;
      this.Clickable.pivot = targetRect.pivot;
      this.Clickable.anchoredPosition = targetRect.anchoredPosition;
      this.Clickable.sizeDelta = targetRect.sizeDelta;
      this.Clickable.localRotation = targetRect.localRotation;
      this.Clickable.localScale = targetRect.localScale;
    }

    private IEnumerator Show(float delay) {
      // Input stays locked for the delay, and DoShow unlocks it.
      this._interactable = this.CanvasGroup.interactable = false;
      yield return new WaitForSeconds(delay);
      this.DoShow();
    }

    private void DoShow() {
      this.BackgroundVisible = this._currentPage.ShowBackground;
      this._interactable = this.CanvasGroup.interactable = true;
      this.SetupTargetObject(this._currentPage.TargetName);
      this.SetupInput(this._currentPage.TouchTargetToClose);
    }

    public void CloseAnimation() {
      // Requires an Animator on this GameObject and sets its finish trigger.
      this.GetComponent<Animator>().SetTrigger("finish");
    }

    /// <summary>
    /// Setting true only starts the close, and drops the page if it is still waiting to show. The
    /// getter turns true in DoFinish, after the bubble animation, and AbstractTutorial waits for
    /// that. Setting false just clears the flag.
    /// </summary>
    public bool Finished {
      get { return this._finished; }
      set {
        if (!value) {
          this._finished = false;
          return;
        }

        if (this._show != null) {
          this.StopCoroutine(this._show);
        }
        this.CanvasGroup.interactable = false;

        if (this.Resolver != null) {
          this.Resolver.OnPageFinish(this._currentPageIndex, this._currentPage);
        }

        // The copy is destroyed at once while the bubble animates out; DoFinish clears the field
        // later.
        if (this._targetCopy) {
          Destroy(this._targetCopy.gameObject);
        }

        this.Bubble.Close(this.DoFinish);
      }
    }

    private void DoFinish() {
      this._finished = true;

      if (this.Resolver != null) {
        this.Resolver.OnPageExit(this._currentPageIndex, this._currentPage);
      }

      this._currentPage = null;
      this._target = null;
      this._targetCopy = null;

      // Only a page set up with closeOnFinish reaches the base Popup Close here.
      if (this._closeOnFinish) {
        this.Close();
      }
    }
  }


  /// <summary>
  /// Per-page settings read by Setup and DoShow. They hold the delay in seconds before the page
  /// shows, the bubble's anchor box, position and arrow side, whether to dim the background, and
  /// the optional target found by name with its touch-to-close mode.
  /// </summary>
  [Serializable]
  public class BubblePopupData {
    public float Delay;
    public Vector2 BoxPosition;
    public Rect BoxAnchor;
    public BubbleArrowPosition ArrowPosition;
    public bool ShowBackground;
    public string TargetName;
    public bool TouchTargetToClose;

  }
}
