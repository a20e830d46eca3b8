/*
 * Checks the money rules against a running game. It covers theme prices as themes are bought,
 * purchases refused for a short wallet with nothing saved, the base coin price, and which ad calls
 * answer true.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using Xunit;
using com.evnetec.smartturns.ads;
using com.evnetec.smartturns.core;

namespace Tests
{
    /// <summary>
    /// The rules under themes, hearts, the store and ads.
    /// </summary>
    public class StoreRulesTests
    {
        [Fact]
        public void ThemePriceRisesEverySecondThemeOwnedUpToSixty()
        {
            var play = Play.ToMenu();
            var market = play.Game.ThemeMarket;
            play.Game.Wallet.Deposit( 100000 );
            var prices = new List<int> { market.ThemePrice };
            for( var id = 1; id < ThemeLoader.ThemeCount; id++ )
            {
                Assert.True( market.CanPurchaseTheme );
                Assert.True( market.PurchaseTheme( ThemeLoader.Load( id ) ) );
                prices.Add( market.ThemePrice );
            }
            // The price is 20 plus 10 for every two themes owned, counting the one owned at the
            // start. One owned gives 20, two give 30 and six give 50. All 60 give 20 + 10 × 30 =
            // 320.
            Assert.Equal( new[] { 20, 30, 30, 40, 40, 50 }, prices.Take( 6 ) );
            Assert.Equal( 320, prices[ 59 ] );
            // Each purchase costs the price shown before it, so the total spend is the sum of the
            // first 59 prices.
            Assert.Equal( 100000 - prices.Take( 59 ).Sum(), play.Game.Wallet.Value );
            Assert.False( market.CanPurchaseTheme );

            play.Restart();
            // The owned themes, and with them the price, are read back after the restart.
            Assert.Equal( 60, play.Game.ThemeMarket.PurchasedThemesCount );
            Assert.Equal( 320, play.Game.ThemeMarket.ThemePrice );
        }

        [Fact]
        public void ShortWalletChangesNothing()
        {
            var play = Play.ToMenu();
            var game = play.Game;
            game.Wallet.Deposit( 19 );
            // A balance of 19 refuses a 20-coin withdrawal, the 20-coin theme and a heart, and
            // logs no LifePurchased event.
            Assert.False( game.Wallet.Withdraw( 20 ) );
            Assert.False( game.ThemeMarket.PurchaseTheme( ThemeLoader.Load( 1 ) ) );
            Assert.False( game.ThemeMarket.IsThemePurchased( 1 ) );
            Assert.False( game.CoinMarket.PurchaseHeart() );
            Assert.DoesNotContain( Analytics.Events, e => e.Name == "LifePurchased" );

            play.Restart();
            Assert.Equal( 19, play.Game.Wallet.Value );
            Assert.Equal( 1, play.Game.ThemeMarket.PurchasedThemesCount );
            // After the restart the balance and theme count are unchanged, and withdrawing exactly
            // the balance succeeds.
            Assert.True( play.Game.Wallet.Withdraw( 19 ) );
            Assert.Equal( 0, play.Game.Wallet.Value );
        }

        [Fact]
        public void BaseCoinPriceComesFromTheBasePackOrFallsBack()
        {
            var store = Play.ToMenu().Game.Store;
            var products = store.Products;
            // BaseCoinPrice reads the store's products each time it is asked. The same Config
            // gives 0.01 without the base pack and 0.0099 with it.
            store.Products = products.Where( p => p.ID != Config.CoinsBasePriceItemID ).ToArray();
            var config = new Config();
            Assert.Equal( 0.01f, config.BaseCoinPrice );
            store.Products = products;
            Assert.Equal( 0.0099f, config.BaseCoinPrice );
        }

        [Fact]
        public void AdsAnswerFalseWhenDisabledOrNotReadyAndForcedRewardIgnoresEnabled()
        {
            // Clears the recorded ad state so that earlier tests do not affect this one. It is
            // cleared again at the end.
            Advertisement.ResetStandIn();
            var answers = new List<bool>();
            Ads.Enabled = false;
            Ads.ShowReward( answers.Add );
            Ads.ShowShortInterstitial( answers.Add );
            Ads.ShowLongInterstitial( answers.Add );
            Assert.Empty( Advertisement.Shown );
            // ForceShowReward shows an ad and answers true even while ads are disabled, but
            // answers false when no ad is ready.
            Ads.ForceShowReward( answers.Add );

            Ads.Enabled = true;
            Advertisement.Ready = false;
            Ads.ShowLongInterstitial( answers.Add );
            Ads.ForceShowReward( answers.Add );
            Advertisement.Ready = true;
            Advertisement.NextResult = ShowResult.Skipped;
            // A skipped reward answers false. Only the two rewarded videos that actually played
            // appear in Shown.
            Ads.ShowReward( answers.Add );

            Assert.Equal( new[] { false, false, false, true, false, false, false }, answers );
            Assert.Equal( new[] { "rewardedVideo", "rewardedVideo" }, Advertisement.Shown );
            Advertisement.ResetStandIn();
        }
    }
}
