/*
 * Setup writes the message and clones one button per label. Each clone's click runs Select, which
 * sets _answered before calling Close. The DoClose override therefore reports the cancel index
 * only when the popup closes without a press. Every Setup call appends its clones to _buttons,
 * which GetButton indexes by label position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.infra.ui.popup
{
    /// <summary>
    /// A message with one button per label, copied from ButtonTemplate; pressing button i calls the
    /// callback with i and closes. Closed any other way, it reports the cancel button, if one is set.
    /// </summary>
    public class ConfirmationPopup : Popup
    {
        [SerializeField] protected Text   MessageLabel;
        [SerializeField] protected Button ButtonTemplate;

        private readonly List<Button> _buttons = new List<Button>();
        private Action<int> _onSelect;
        /// <summary>
        /// -1 means no cancel button, so closing without a press reports nothing.
        /// </summary>
        private int  _cancelButton = -1;
        /// <summary>
        /// Set by Select before Close, so DoClose can tell a button press from any other way of
        /// closing.
        /// </summary>
        private bool _answered;

        public void Setup( string message, string[] labels, Action<int> onSelect )
        {
            MessageLabel.text = message;
            _onSelect = onSelect;

            for( var i = 0; i < labels.Length; i++ )
            {
                // Copies the loop variable so each listener reports its own index, not the value i
                // has after the loop.
                var index  = i;
                // Clones go under the template's parent with their local layout kept; only the
                // clone is activated, not the template.
                var button = Instantiate( ButtonTemplate, ButtonTemplate.transform.parent, false );
                button.name = labels[ i ];
                button.GetComponentInChildren<Text>( true ).text = labels[ i ];
                button.gameObject.SetActive( true );
                button.onClick.AddListener( () => Select( index ) );
                _buttons.Add( button );
            }
        }

        public virtual ConfirmationPopup SetCancelButton( int buttonIndex )
        {
            _cancelButton = buttonIndex;
            return this;
        }

        protected Button GetButton( int index )
        {
            // An out-of-range index gives null instead of throwing, e.g. index 3 with three
            // buttons.
            return index >= 0 && index < _buttons.Count ? _buttons[ index ] : null;
        }

        private void Select( int index )
        {
            _answered = true;
            if( _onSelect != null ) _onSelect( index );
            Close();
        }

        protected override void DoClose()
        {
            // Example: after SetCancelButton(1), closing by navigation calls onSelect(1); after a
            // press, _answered skips this.
            if( !_answered && _cancelButton >= 0 && _onSelect != null ) _onSelect( _cancelButton );
            base.DoClose();
        }
    }
}
