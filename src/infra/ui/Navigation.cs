/*
 * Handles a back action. If the active popup allows closing by navigation, it is closed; otherwise
 * the app quits only if LastChance returns true.
 */
using UnityEngine;
using UnityEngine.UI;
using com.evnetec.infra.core;
using com.evnetec.infra.ui.popup;

namespace com.evnetec.infra.ui {


  public class Navigation : MonoBehaviour {

    public void Back() {
      Popup currentPopup = Flipflop.Popup.ActivePopup;
      if (currentPopup != null && currentPopup.ClosableByNavigation) {
        currentPopup.Close();
        return;
      }

      if (this.LastChance()) {
        Application.Quit();
      }
    }

    /// <summary>
    /// The base version returns false, so it never quits. A subclass must override this to allow
    /// quitting.
    /// </summary>
    protected virtual bool LastChance() {
      return false;
    }
  }
}
