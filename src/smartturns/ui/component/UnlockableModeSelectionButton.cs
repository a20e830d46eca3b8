/*
 * Mode button that shows a lock icon at Start when its mode is unavailable. PopupData supplies the
 * locked-mode bubble in the mode selection popup.
 */
using com.evnetec.infra.ui.bubble;
using com.evnetec.smartturns.core;
using UnityEngine;

namespace com.evnetec.smartturns.ui.component
{
    public class UnlockableModeSelectionButton : ModeSelectionButton
    {
        public GameObject    LockedIcon;
        public BubblePopupData PopupData;

        private void Start()
        {
            LockedIcon.SetActive( !Game.Instance.GetMode( Mode ).IsAvailable );
        }
    }
}
