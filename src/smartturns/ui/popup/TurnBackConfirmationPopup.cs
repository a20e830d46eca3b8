/*
 * Confirms stepping the level back through its history, paid for with coins or a rewarded ad.
 * Start reads the price from the mode's HistoryPrice controller, labels it as a coin amount or as
 * free, and shows the ad option only when allowed. Both payment paths end in Level.HistoryBack
 * followed by Close.
 */
using com.evnetec.infra.audio.ui;
using com.evnetec.infra.core;
using com.evnetec.infra.localization;
using com.evnetec.infra.ui.popup;
using com.evnetec.smartturns.ads;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.core.player;
using com.evnetec.smartturns.mode;
using com.evnetec.smartturns.util;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.popup
{
    public class TurnBackConfirmationPopup : Popup
    {
        [SerializeField]
        protected Text ValueLabel;

        [SerializeField]
        protected ButtonSound ValueButtonSound;

        [SerializeField]
        protected string CoinSpendSound;
        
        [SerializeField]
        protected Button VideoAdButton;

        [SerializeField]
        protected Popup StorePopup;

        private HistoryPriceController _priceController;

        protected override void Start()
        {
            base.Start();

            var mode = Game.Instance.Mode as IGameModeWithHistory;
            // Any other mode closes the popup immediately.
            if( mode == null )
            {
                Debug.LogError( "Cannot call TurnBackConfirmationPopup on a GameMode that has no history enabled." );
                Close();
                return;
            }

            _priceController = mode.HistoryPrice;
            var price = _priceController.Price;
            if( price > 0 )
            {
                ValueLabel.text       = price.ToString( "§#,##0" );
                // Only paid undos get the coin-spend sound.
                ValueButtonSound.SoundID = CoinSpendSound;
            }
            else
            {
                ValueLabel.text = Localization.Get( "free" );
            }
            VideoAdButton.gameObject.SetActive( _priceController.AllowAd );
        }

        public void UseCoins()
        {
            // The price is read again at use time rather than reused from Start.
            var price  = _priceController.Price;
            var wallet = Game.Instance.Wallet;
            // A failed withdrawal leaves this popup open and shows the store popup.
            if( wallet.Withdraw( price ) )
            {
                ResetLevelAndClose();
            }
            else
            {
                Flipflop.Popup.Show<Popup>( StorePopup );
            }
        }

        public void ShowAd()
        {
            // An unsuccessful ad changes nothing.
            Ads.ForceShowReward( success =>
            {
                if( success )
                {
                    ResetLevelAndClose();
                }
            } );
        }

        private void ResetLevelAndClose()
        {
            Game.Instance.Level.HistoryBack();
            Close();
        }
    }
}
