/*
 * Runs tutorials from a TutorialDataList as pages of one bubble popup. Open finds an entry by ID,
 * checks it with the subclass's HasTutorial and with its Enabled flag, then starts a coroutine.
 * The coroutine waits for each page's Finished flag before it sets up the next page. When every
 * page is done, non-fixed entries are reported to SetTutorialDone. Close ends the sequence early
 * and does not mark the tutorial done.
 */
using UnityEngine;

using System;
using System.Collections;

using com.evnetec.infra.core;
using com.evnetec.infra.localization;
using com.evnetec.infra.ui.popup;
using com.evnetec.infra.ui.bubble;
using com.evnetec.infra.tutorial.data;


namespace com.evnetec.infra.tutorial {


  public abstract class AbstractTutorial : MonoBehaviour {
    private const string LocalizationKeyFormat = "{0}_{1}";

    [SerializeField]
    protected TutorialDataList Tutorials;
    [SerializeField]
    protected BubblePopup Popup;

    protected BubblePopup PopupInstance;
    private IBubbleResolver _resolver;
    

    public bool Open(string id) {
      return this.Open(id, null);
    }

    public bool Open(string id, BubblePopupData[] pagesData) {
      int index = Tutorials.IndexOf(id);

      if (index < 0 || !this.HasTutorial(index)) {
        return false;
      }

      TutorialData data = Tutorials.Data[index];
      if (!data.Enabled) {
        return false;
      }

      if (pagesData != null) {
        data.Pages = pagesData;
      }

      this.StartCoroutine(this.ShowTutorialPopup(data, index));
      return true;
    }

    public bool Open<T>(string id) where T : IBubbleResolver, new() {
      return Open<T>(id, null);
    }

    public bool Open<T>(string id, BubblePopupData[] pagesData) where T : IBubbleResolver, new() {
      bool opened = this.Open(id, pagesData);
      if (opened) {
        // The resolver is assigned after Open has started the coroutine. ShowTutorialPopup yields
        // one frame before it reads _resolver, so it still attaches this new resolver.
        this._resolver = new T();
      } else {
        this._resolver = null;
      }
      return opened;
    }

    public abstract bool HasTutorial(int index);

    private IEnumerator ShowTutorialPopup(TutorialData data, int index) {
      yield return null;

      this.PopupInstance = Flipflop.Popup.Show(this.Popup);
      this.PopupInstance.Resolver = this._resolver;

      int len = data.Pages.Length;
      for (int i = 0; i < len; ++i) {
        BubblePopupData page = data.Pages[i];
        // The text key joins the tutorial ID and the page index; for example, page 2 of ID intro
        // reads key intro_2 from the tutorial table. Only the last page gets closeOnFinish, so the
        // popup closes itself after that page.
        this.PopupInstance.Setup(page, i, Localization.Get("tutorial", string.Format(LocalizationKeyFormat, data.ID, i)), i == len - 1);
        while (!this.PopupInstance.Finished) {
          yield return null;
        }
      }

      // Fixed entries skip SetTutorialDone, so whether they show again depends only on the
      // subclass's HasTutorial.
      if (!data.Fixed) {
        this.SetTutorialDone(index);
      }

      this.PopupInstance = null;
      this._resolver = null;
    }

    public void Close() {
      if (this.PopupInstance == null) {
        return;
      }

      // The page loop is stopped first so that it cannot resume after Finished is forced below.
      // The Resolver is cleared before Finished is set, so no OnPageFinish or OnPageExit reaches
      // it.
      this.StopAllCoroutines();

      this.PopupInstance.Resolver = null;
      this.PopupInstance.Finished = true;
      this.PopupInstance.Close();
      this.PopupInstance = null;
      this._resolver = null;
    }

    protected abstract void SetTutorialDone(int index);
  }
}
