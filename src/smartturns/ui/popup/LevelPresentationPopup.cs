/*
 * Popup that closes itself once its accumulated open time reaches Timeout seconds.
 */
using com.evnetec.infra.ui.popup;
using UnityEngine;

namespace com.evnetec.smartturns.ui.popup
{
    public class LevelPresentationPopup : Popup
    {
        public float Timeout = 1;

        private float _elapsed;
        private bool  _waiting;

        private void Update()
        {
            // Time accumulates only between DoOpen and DoClose.
            if(!_waiting) return;
            _elapsed += Time.deltaTime;
            if( _elapsed < Timeout ) return;
            Close();
        }
        protected override void DoOpen()
        {
            base.DoOpen();
            _waiting = true;
        }

        protected override void DoClose()
        {
            _waiting = false;
            base.DoClose();
        }
    }
}
