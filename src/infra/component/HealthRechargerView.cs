/*
 * Shows a recharger's remaining seconds as a minutes:seconds label and rewrites the text only on
 * frames where that value has changed.
 */
using UnityEngine;
using UnityEngine.UI;

using com.evnetec.infra.health;

namespace com.evnetec.infra.component {
  public class HealthRechargerView : MonoBehaviour {

    public Text Label;

    private HealthRecharger _recharger;
    private int _timeRemaining;

    public HealthRecharger HealthRecharger {
      protected get { return this._recharger; }
      set {
        this._recharger = value;
        // The assigned recharger must be non-null, because SecondsRemaining is read at once to
        // fill the label.
        this.TimeRemaining = this._recharger.SecondsRemaining;
      }
    }

    protected int TimeRemaining {
      get { return this._timeRemaining; }
      set {
        this._timeRemaining = value;
        // Minutes and seconds are zero-padded to two digits, for example 125 s gives 02:05.
        // Minutes are not capped, so 6000 s gives 100:00.
        this.Label.text = string.Format("{0:00}:{1:00}", this._timeRemaining / 60, this._timeRemaining % 60);
      }
    }

    protected virtual void Update() {
      if (this._recharger == null || this._timeRemaining == this._recharger.SecondsRemaining) {
        return;
      }

      this.TimeRemaining = this._recharger.SecondsRemaining;
    }
  }
}
