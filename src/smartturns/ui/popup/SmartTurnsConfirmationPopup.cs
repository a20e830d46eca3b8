/*
 * Confirmation popup whose SetCancelButton gives the chosen button the CancelSound sound ID.
 */
using com.evnetec.infra.audio.ui;
using com.evnetec.infra.ui.popup;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.popup
{
    public class SmartTurnsConfirmationPopup : ConfirmationPopup
    {
        [SerializeField]
        protected string CancelSound;
        public override ConfirmationPopup SetCancelButton( int buttonIndex )
        {
            var button = GetButton( buttonIndex );
            // A missing button or ButtonSound is ignored, and this is returned in every case so
            // calls can be chained.
            if( button == null ) return this;
            var sound = button.GetComponent<ButtonSound>();
            if( sound != null ) sound.SoundID = CancelSound;
            return this;
        }
    }
}
