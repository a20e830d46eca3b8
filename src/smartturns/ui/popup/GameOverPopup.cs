/*
 * Game-over popup that counts up the coins won in a mode with a final reward and offers to double
 * them. The label starts at 0 and, after FirstValueDelay, rises to the amount won. With ads
 * removed, doubling follows automatically after SecondValueDelay. Otherwise a video ad button is
 * shown, and doubling waits for a successful ad.
 */
using System.Collections;
using com.evnetec.infra.ui.popup;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.mode;
using com.evnetec.smartturns.tutorial;
using com.evnetec.smartturns.ui.component;
using UnityEngine;

namespace com.evnetec.smartturns.ui.popup
{
    public class GameOverPopup : Popup
    {
        public ValueLabel CoinWonAmount;
        public GameObject VideoAdButton;
        public Transform  WonValueLabel;

        public float FirstValueDelay  = 1;
        public float SecondValueDelay = 0.7f;

        private IGameModeWithFinalReward _mode;

        protected override void Start()
        {
            base.Start();
            var game = Game.Instance;
            _mode = game.Mode as IGameModeWithFinalReward;
            // Any other mode destroys the popup.
            if( _mode == null )
            {
                Debug.LogError( "Trying to create game over outside a game mode with final reward." );
                Destroy( gameObject );
                return;
            }

            var coinsWon = _mode.LastCoinWonAmount;
            var adsRemoved = game.Config.AdsRemoved;
            CoinWonAmount.StartValue = 0;

            if( coinsWon > 0 )
            {
                StartCoroutine( SetCoins( coinsWon, adsRemoved ) );
            }

            // The ad button appears only when there are coins to double and ads are not removed.
            var showVideoButton = !adsRemoved && coinsWon > 0;
            VideoAdButton.SetActive( showVideoButton );
            if( showVideoButton )
            {
                Tutorial.Show( "ad_double_coins" );
            }
        }

        private IEnumerator SetCoins( int won, bool adsRemoved )
        {
            yield return new WaitForSeconds( FirstValueDelay );
            // Waiting on the nested coroutine means SecondValueDelay starts only after the first
            // animation trigger.
            yield return StartCoroutine( SetCoinAmount( won ) );

            if( !adsRemoved )
            {
                yield break;
            }

            yield return new WaitForSeconds( SecondValueDelay );
            DoubleCoins();
        }

        public void ShowAd()
        {
            Game.Instance.VideoAd.Show( _mode.LastCoinWonAmount, WonValueLabel, OnVideoAdComplete );
            // Hidden at once so the ad cannot be requested twice.
            VideoAdButton.SetActive( false );
        }

        private void OnVideoAdComplete( bool success )
        {
            if( !success ) return;
            DoubleCoins();
        }

        private void DoubleCoins()
        {
            // The displayed value becomes whatever DoubleCoinWonAmount returns.
            StartCoroutine( SetCoinAmount( _mode.DoubleCoinWonAmount() ) );
        }

        private IEnumerator SetCoinAmount( int value )
        {
            CoinWonAmount.Value = value;
            var animator = CoinWonAmount.GetComponent<Animator>();
            if( animator == null ) yield break;
            // The "play" trigger fires at a tenth of the label's animation time, for example 0.1 s
            // for 1 s. A label without an Animator only changes its value.
            yield return new WaitForSeconds( CoinWonAmount.AnimationTime * 0.1f );
            animator.SetTrigger( "play" );
        }
    }
}
