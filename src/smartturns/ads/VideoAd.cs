/*
 * Plays a rewarded ad even when ads are switched off, then on success opens the reward popup for
 * the given amount and position.
 */
using System;
using UnityEngine;
using com.evnetec.infra.core;
using com.evnetec.smartturns.ui.popup;

namespace com.evnetec.smartturns.ads
{
    public class VideoAd : MonoBehaviour
    {
        [SerializeField] protected AdvertisingRewardPopup Popup;
        
        public void Show(int amount, Transform position, Action<bool> onComplete)
        {
            Ads.ForceShowReward(success =>
            {
                if (!success)
                {
                    if (onComplete != null)
                        onComplete(false);
                    return;
                }

                // The caller hears true only once this popup closes; a failed or skipped ad
                // reports false at once and shows no popup.
                var p = Flipflop.Popup.Show<AdvertisingRewardPopup>(Popup);
                p.Setup(amount, position);
                p.OnClose.AddListener(() =>
                {
                    if (onComplete != null)
                        onComplete(true);
                });
            });
        }
    }
}
