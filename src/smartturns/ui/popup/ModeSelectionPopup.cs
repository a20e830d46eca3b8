/*
 * Mode picker in which each button's click goes to SelectMode. SelectMode blocks an unavailable
 * unlockable mode with an explanation bubble, and otherwise selects the mode, plays the button and
 * closes.
 */
using com.evnetec.infra.core;
using com.evnetec.infra.localization;
using com.evnetec.infra.ui.bubble;
using com.evnetec.infra.ui.popup;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.ui.component;

namespace com.evnetec.smartturns.ui.popup
{
    public class ModeSelectionPopup : Popup
    {
        private const string ModeLockFormat = "{0}_unavailable";

        public BubblePopup               BubblePopup;
        public ModeSelectionButton[] Buttons;

        protected override void Start()
        {
            base.Start();
            foreach( var button in Buttons )
            {
                // Each listener captures its own copy of the loop variable.
                var btn = button;
                button.Button.onClick.AddListener( () => SelectMode( btn ) );
            }
        }

        public void SelectMode( ModeSelectionButton button )
        {
            var game  = Game.Instance;
            var lockedButton = button as UnlockableModeSelectionButton;
            // Only unlockable buttons that have PopupData are checked; any other button selects
            // its mode even if the mode is unavailable.
            if( lockedButton != null && lockedButton.PopupData != null )
            {
                var mode = game.GetMode( button.Mode );
                if( !mode.IsAvailable )
                {
                    // The key is the mode name in lower case followed by "_unavailable", and its
                    // localized text is formatted with the mode's UnlockParameter.
                    Flipflop.Popup.Show( BubblePopup ).Setup( lockedButton.PopupData, 0, string.Format( Localization.Get( string.Format( ModeLockFormat, button.Mode.ToString().ToLower() ) ), mode.UnlockParameter ), true );
                    return;
                }
            }
            game.SelectMode( button.Mode );
            button.Play();
            Close();
        }
    }
}
