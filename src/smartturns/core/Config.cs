/*
 * Holds the saved player settings and progress flags, read from the "config" file into ConfigData
 * and exposed through properties that save when set. Load must run before the other members are
 * used. It fills Data, applies the saved colour theme to the UI theme manager and updates the
 * consecutive-days counter. BaseCoinPrice works out a per-coin price from the store's base coin
 * pack and caches it.
 */
using System;
using UnityEngine;
using com.evnetec.infra.persistence;
using com.evnetec.infra.singleton;
using com.evnetec.smartturns.market;
using com.evnetec.infra.store;
using com.valmeto;


namespace com.evnetec.smartturns.core
{
    [Serializable]
    public class ConfigData
    {
        public int      ThemeID;
        public bool     ReturningPlayer;
        public uint     InlineTutorials;
        public bool     NoSocial;
        public bool     ChallengeAvailable;
        public bool     AdsRemoved;
        public DateTime LastTimePlayed;
        public int      ConsecutiveDaysPlayed;

        public bool MusicMuted;
        public bool SoundMuted;

    }

    public class Config
    {
        public const ushort MaxLivesIncrementMax = 2;

        public const string CoinsBasePriceItemID = "Coin Pack 1";
        private const int    CoinBasePriceAmount = 100;

        private readonly FilePersistence<ConfigData> _persistence = new FilePersistence<ConfigData>();
        
        private ColorTheme _theme;
        private float _baseCoinPrice;

        public float BaseCoinPrice
        {
            get
            {
                // A cached value of zero means not yet computed, so the store lookup runs again
                // until a positive price is found.
                if (_baseCoinPrice > 0)
                    return _baseCoinPrice;

                var product = Game.Instance.Store.FindProduct(CoinsBasePriceItemID);
                if (product == null)
                {
                    Debug.LogError("Could not find base coin pack item: " + CoinsBasePriceItemID);
                    // When the pack is missing, a small fallback is returned and nothing is
                    // cached, so the next read tries the lookup again.
                    return 0.01f;
                }

                _baseCoinPrice = (float)(product.Price / CoinBasePriceAmount);

                return _baseCoinPrice;
            }
        }
        
        public ConfigData Data { get; private set; }

        public ColorTheme Theme
        {
            get { return _theme; }
            set {
                _theme       = value;
                // Only the ID is stored in Data, without saving; it is written on the next Save.
                Data.ThemeID = value.ID;

                Singleton<UIColorThemeManager>.Instance.Theme = value.Theme;
            }
        }

        public int ThemeID
        {
            get { return Data.ThemeID; }
        }

        public bool ReturningPlayer
        {
            get { return Data.ReturningPlayer; }
            set
            {
                Data.ReturningPlayer = value;
                Save();
            }
        }

        public bool AdsRemoved
        {
            // Returns false instead of failing while Data is still null, before Load has run.
            get { return Data != null && Data.AdsRemoved; }
        }

        public bool NoSocial
        {
            get { return Data.NoSocial; }
            set
            {
                Data.NoSocial = value;
                _persistence.Save();
            }
        }

        public uint InlineTutorials
        {
            get { return Data.InlineTutorials; }
        }

        public void SetTutorialDone(int id)
        {
            // The mask keeps the shift within 0 to 31, so id 3 sets bit 8 and id 35 maps to that
            // same bit.
            Data.InlineTutorials |= 1U << (id & 0x1f);
            Save();
        }

        public void RemoveAds()
        {
            if (AdsRemoved)
                return;
            
            Data.AdsRemoved = true;
            _persistence.Save();
        }

        public void Load()
        {
            // The file is read only once; later calls reuse the loaded data.
            if (_persistence.Data == null)
                _persistence.Load("config");

            Data  = _persistence.Data;
            Theme = ThemeLoader.Load(Data.ThemeID);

            SetupDaysPlayed();
        }

        public void Save()
        {
            _persistence.Save();
        }

        private void SetupDaysPlayed()
        {
            var lastTime = Data.LastTimePlayed;
            // A default DateTime means no play was ever recorded, so the count starts at zero.
            if (lastTime.CompareTo(new DateTime()) == 0)
            {
                AddConsecutiveDay(true);
                return;
            }

            // Less than one day since the last counted day changes nothing, 1 to 2 days adds one,
            // and 2 days or more resets the count to zero. LastTimePlayed moves only when the
            // count changes, so a return 30 hours later counts as the next day.
            double days = (DateTime.UtcNow - lastTime).TotalDays;
            if (days < 1.0)
                return;

            if (days >= 2.0)
            {
                AddConsecutiveDay(true);
                return;
            }

            AddConsecutiveDay(false);
        }

        private void AddConsecutiveDay(bool reset)
        {
            _persistence.Data.LastTimePlayed = DateTime.UtcNow;
            _persistence.Data.ConsecutiveDaysPlayed = reset ? 0 : _persistence.Data.ConsecutiveDaysPlayed + 1;

            Save();
        }

        public void UnlockChallenge()
        {
            Data.ChallengeAvailable = true;
            Save();
        }
    }
}
