using UnityEngine;
using UnityEngine.Events;
using com.evnetec.infra.core;

namespace com.evnetec.infra.ui.popup
{
    /// <summary>
    /// Base of every popup: opened by Flipflop.Popup.Show, it runs DoOpen on Start; Close runs
    /// DoClose once, which leaves the popup manager, invokes OnClose and destroys the popup.
    /// </summary>
    public class Popup : MonoBehaviour
    {
        public bool       ClosableByNavigation = true;
        public UnityEvent OnClose = new UnityEvent();

        [SerializeField] protected CanvasGroup CanvasGroup;

        private bool _closed;

        protected virtual void Start()
        {
            DoOpen();
        }

        protected virtual void DoOpen()
        {
        }

        public void Close()
        {
            if( _closed ) return;
            _closed = true;
            DoClose();
        }

        protected virtual void DoClose()
        {
            Flipflop.Popup.Remove( this );
            OnClose.Invoke();
            Destroy( gameObject );
        }
    }
}
