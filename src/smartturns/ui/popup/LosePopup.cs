/*
 * Lose popup that animates the lost life and offers a retry.
 */
using com.evnetec.infra.ui.popup;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.ui.component;
using UnityEngine;

namespace com.evnetec.smartturns.ui.popup
{
    public class LosePopup : Popup
    {
        [SerializeField]
        protected AnimatedIconsPanel Lives;

        [SerializeField]
        protected com.evnetec.infra.ui.component.PopupOpener PopupOpener;

        protected override void Start()
        {
            base.Start();
            var health = Game.Instance.Mode.PlayerHealth;

            // The panel starts with one more life than remains and is then set to the current
            // count, for example 4 and then 3.
            Lives.Setup( health.MaxLives, health.Lives + 1 );
            Lives.SetValue( health.Lives, true );
        }

        public void Retry()
        {
            var game      = Game.Instance;
            // Retry starts play when the player is alive or no opener is assigned. Otherwise it
            // opens the opener's popup and this popup stays open.
            if( game.Mode.PlayerHealth.IsAlive || PopupOpener == null)
            {
                game.StateMachine.SetTrigger( "play" );
                Close();
            } else PopupOpener.OpenPopup();
        }
    }
}
