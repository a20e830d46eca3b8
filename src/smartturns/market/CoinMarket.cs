/*
 * Spends coins from the wallet on one extra life for the current game mode and logs the purchase.
 * It returns false when the wallet cannot cover HeartPrice.
 */
using UnityEngine;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.analytics;
using com.evnetec.smartturns.core.player;

namespace com.evnetec.smartturns.market
{
    public class CoinMarket : MonoBehaviour
    {
        public PlayerWallet Wallet;
        public int HeartPrice;

        public bool PurchaseHeart()
        {
            if (!Wallet.Withdraw(HeartPrice))
                return false;

            Game.Instance.Mode.PlayerHealth.AddLife();
            GameAnalytics.LifePurchased();

            return true;
        }
    }
}
