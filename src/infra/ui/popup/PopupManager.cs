/*
 * Instantiates popup prefabs under the root Transform and records each in a list, in the order
 * Show was called. Remove drops one entry, and ActivePopup prunes destroyed entries, then returns
 * the last. ShowConfirmation goes through Show with the confirmation prefab and then calls Setup
 * on the new instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.evnetec.infra.ui.popup
{
    /// <summary>
    /// Opens popups under the scene's popup root and keeps the open ones, newest last.
    /// </summary>
    public class PopupManager
    {
        private readonly Transform         _root;
        private readonly ConfirmationPopup _confirmationPopup;
        private readonly List<Popup>       _popups = new List<Popup>();

        public PopupManager( Transform root, ConfirmationPopup confirmationPopup )
        {
            _root              = root;
            _confirmationPopup = confirmationPopup;
        }

        /// <summary>
        /// The newest open popup, or null; popups destroyed without closing are dropped.
        /// </summary>
        public Popup ActivePopup
        {
            get
            {
                // Unity's overloaded == makes destroyed objects compare equal to null, so this
                // drops popups destroyed without Remove.
                _popups.RemoveAll( popup => popup == null );
                return _popups.Count > 0 ? _popups[ _popups.Count - 1 ] : null;
            }
        }

        public T Show<T>( T prefab ) where T : Popup
        {
            // worldPositionStays false keeps the prefab's local layout under the root.
            var popup = UnityEngine.Object.Instantiate( prefab, _root, false );
            _popups.Add( popup );
            return popup;
        }

        public ConfirmationPopup ShowConfirmation( string message, string[] buttons, Action<int> onSelect )
        {
            var popup = Show( _confirmationPopup );
            popup.Setup( message, buttons, onSelect );
            return popup;
        }

        public ConfirmationPopup ShowConfirmation( string message, string button )
        {
            // A single-button notice with no callback; pressing the button just closes the popup.
            return ShowConfirmation( message, new[] { button }, null );
        }

        public void Remove( Popup popup )
        {
            // A popup not in the list is ignored, because List.Remove only returns false.
            _popups.Remove( popup );
        }
    }
}
