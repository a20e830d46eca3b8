/*
 * Sells colour themes for coins and saves ownership in a "market" file as a 64-bit mask, where bit
 * n set means theme n is owned. Load must run first; with no saved ownership it marks theme 0 as
 * owned and sets the starting price. Each purchase withdraws the price, sets the theme's bit,
 * recounts the owned themes, may raise the price, saves, and reports to achievements.
 */
using System;
using UnityEngine;
using com.evnetec.infra.persistence;
using com.evnetec.infra.util;
using com.evnetec.smartturns.achievements;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.core.player;

namespace com.evnetec.smartturns.market
{
    public class ThemeMarket : MonoBehaviour
    {
        [Serializable]
        public class ThemeMarketData
        {
            public ulong PurchasedThemes;
            public int   ThemePrice;
        }
        
        private readonly FilePersistence<ThemeMarketData> _persistence = new FilePersistence<ThemeMarketData>();
        private ThemeMarketData _data;

        public PlayerWallet Wallet;

        [SerializeField] protected int InitialThemePrice = 20;
        [SerializeField] protected int ThemePriceIncrement = 10;
        [SerializeField] protected int ThemePriceChange = 2;

        public int ThemePrice
        {
            get { return _data.ThemePrice; }
        }

        public void Load()
        {
            if (_persistence.Data == null)
                _persistence.Load("market");

            _data = _persistence.Data;

            // An empty mask means no saved ownership yet, so theme 0 counts as owned from the
            // start.
            if (_data.PurchasedThemes == 0)
            {
                _data.PurchasedThemes = 1;
                _data.ThemePrice = InitialThemePrice;
            }

            PurchasedThemesCount = BitUtil.CountBits(_data.PurchasedThemes);
        }

        public bool PurchaseTheme(ColorTheme theme)
        {
            var cost = ThemePrice;
            if (Wallet.Value < cost)
                return false;
            
            Wallet.Withdraw(cost);

            // Masking the ID to 0 to 63 keeps the shift inside the 64-bit mask.
            _data.PurchasedThemes |= 1UL << (theme.ID & 0x3f);
            PurchasedThemesCount = BitUtil.CountBits(_data.PurchasedThemes);

            CheckPriceIncrement();
            _persistence.Save();

            Achievements.ThemePurchased();
            
            return true;
        }

        public bool CanPurchaseTheme
        {
            // Purchases stop once every theme is owned.
            get { return ThemePrice <= Wallet.Value && PurchasedThemesCount < ThemeLoader.ThemeCount; }
        }

        private void CheckPriceIncrement()
        {
            int count = PurchasedThemesCount;
            // The price rises only every ThemePriceChange purchases. With the defaults 20, 10 and
            // 2, owning 4 themes sets the price to 20 + 10 * 2 = 40, and owning 5 leaves it
            // unchanged.
            if ((count % ThemePriceChange) != 0)
                return;
            
            _data.ThemePrice = InitialThemePrice + ThemePriceIncrement * (count / ThemePriceChange);
        }

        public bool IsThemePurchased(int themeID)
        {
            return (_data.PurchasedThemes & (1UL << themeID)) != 0;
        }

        public int PurchasedThemesCount { get; private set; }
    }
}
