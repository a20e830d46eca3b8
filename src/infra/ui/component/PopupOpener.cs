/*
 * Hands the serialized popup prefab to Flipflop.Popup.Show whenever OpenPopup is called.
 */
using UnityEngine;
using com.evnetec.infra.core;
using com.evnetec.infra.ui.popup;

namespace com.evnetec.infra.ui.component
{
    public class PopupOpener : MonoBehaviour
    {
        [SerializeField] protected Popup Popup;

        public void OpenPopup()
        {
            Flipflop.Popup.Show( Popup );
        }
    }
}
