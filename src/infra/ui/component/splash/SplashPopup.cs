/*
 * Opens by playing the splash animation and closes itself once its sequence, final delay included,
 * completes.
 */
using com.evnetec.infra.ui.popup;
using DG.Tweening;
using UnityEngine;

namespace com.evnetec.infra.ui.component.splash
{
    public class SplashPopup : Popup
    {
        public SplashAnimation Splash;

        protected override void DoOpen()
        {
            Splash.Play( Close );
        }
    }
}
