/*
 * Handles the last-chance step of the shared navigation base class. Outside of play it asks the
 * player to confirm leaving and quits the application on "yes"; during play it pauses the level
 * instead. Every path returns false, so the base navigation never carries on by itself.
 */
using com.evnetec.infra.core;
using com.evnetec.infra.localization;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.level;
using UnityEngine;

namespace com.evnetec.smartturns.ui
{
    public class Navigation : com.evnetec.infra.ui.Navigation
    {
        private Level _level;
        private bool  _exit;

        private void Start()
        {
            _level = Game.Instance.Level;
        }

        protected override bool LastChance()
        {
            if( !Game.Instance.Initialized ) return false;
            if( !_level.IsPlaying )
            {
                // Answer index 1 is "yes". The choice is stored in _exit and acted on only when
                // the popup closes, so closing by any other route leaves the game running. Button
                // 0 ("no") is marked as the cancel button.
                Flipflop.Popup.ShowConfirmation( Localization.Get( "leave_confirmation" ), new[] { Localization.Get( "no" ), Localization.Get( "yes" ) },
                    index => { _exit = index == 1; } ).SetCancelButton( 0 ).OnClose.AddListener( ExitGame );
                return false;
            }

            _level.Pause();
            return false;
        }

        private void ExitGame()
        {
            if( !_exit ) return;
            Application.Quit();
        }
    }
}
