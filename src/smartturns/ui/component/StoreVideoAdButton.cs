/*
 * Offers a rewarded video for a fixed coin amount. The button stays non-interactable until the ad
 * service reports a reward is ready. A successful view deposits Amount into the wallet, and then
 * the readiness check starts again.
 */
using System.Collections;
using com.evnetec.smartturns.ads;
using com.evnetec.smartturns.core;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
    public class StoreVideoAdButton : MonoBehaviour
    {
        [SerializeField]
        protected int Amount;

        [SerializeField]
        protected Button Button;

        [SerializeField]
        protected Transform WalletView;

        private void Start()
        {
            Button.onClick.AddListener(ShowAd);
            StartCoroutine(CheckAdsReady());
        }

        public void ShowAd()
        {
            // Amount and WalletView are passed to the video ad service together with the
            // completion callback.
            Game.Instance.VideoAd.Show( Amount, WalletView, OnAdComplete );
        }

        private void OnAdComplete( bool success )
        {
            if( !success ) return;
            Game.Instance.Wallet.Deposit( Amount );
            // Polling again disables the button at once until the next reward is ready.
            StartCoroutine( CheckAdsReady() );
        }

        private IEnumerator CheckAdsReady()
        {
            Button.interactable = false;
            // Checks once per frame until a reward is ready.
            while( !Ads.IsRewardReady )
                yield return null;
            Button.interactable = true;
        }
    }
}
