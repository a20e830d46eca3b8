/*
 * Level picker that starts a level at the chosen difficulty when the player has health left, and
 * opens the heart purchase popup otherwise. Closing without a selection sends the "exit" trigger
 * to the game state machine.
 */
using com.evnetec.infra.core;
using com.evnetec.infra.ui.popup;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.mode;
using com.evnetec.smartturns.ui.component;

namespace com.evnetec.smartturns.ui.popup
{
    public class LevelSelectionPopup : Popup
    {
        public LevelListPanel Levels;
        public Popup HeartPurchasingPopup;
        private IGameMode _mode;
        private bool      _itemSelected;

        protected override void Start()
        {
            base.Start();
            Levels.ItemSelected += OnItemSelected;
            _mode               =  Game.Instance.Mode;
        }

        private void OnItemSelected( int index, bool isAlive )
        {
            if( _mode.PlayerHealth.IsAlive )
            {
                var game = Game.Instance;
                game.Level.Difficulty = index;
                game.StateMachine.SetTrigger( "play" );
                // Set before Close so that DoClose does not also send "exit".
                _itemSelected         = true;
                Close();
            }
            else
            {
                Flipflop.Popup.Show( HeartPurchasingPopup );
            }
        }

        protected override void DoClose()
        {
            base.DoClose();
            if(!_itemSelected) Game.Instance.StateMachine.SetTrigger( "exit" );
        }
    }
}
