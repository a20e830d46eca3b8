/*
 * Menu-level tests that drive the game through a Play harness and check the results on screen, in
 * the wallet, in the saved config and in recorded analytics, billing and ad calls. Each test
 * starts from a fresh Play, either at the menu or built from scratch, and presses buttons by name.
 * Test doubles for billing, ads and the engine host record what the game asked for. Restart is
 * used to check that themes, coins and ad removal survive a reload, while per-run records such as
 * billing requests are checked again after it.
 */
using System.Linq;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using com.evnetec.infra.core;
using com.evnetec.smartturns.ads;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.level.board;
using com.evnetec.smartturns.mode;
using com.evnetec.smartturns.ui.component;
using com.evnetec.smartturns.ui.popup;

namespace Tests
{
    /// <summary>
    /// Themes, hearts, the store and ads, played from the menu.
    /// </summary>
    public class StoreTests
    {
        /// <summary>
        /// Single throws unless exactly one live component of type T has this name, so a duplicate
        /// or missing object fails the test at the lookup.
        /// </summary>
        public static T Find<T>( string name ) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().Single( c => c.name == name );
        }

        /// <summary>
        /// Reads the label of the child Text named "Price" under the theme's purchase button.
        /// </summary>
        private static string PriceOf( ThemePurchaseButton item )
        {
            return item.PurchaseButton.GetComponentsInChildren<Text>().Single( t => t.name == "Price" ).text;
        }

        /// <summary>
        /// The short wait lets the icon's fade settle before its CanvasGroup alpha is read. The
        /// icon is expected to be fully hidden (0) or fully shown (1).
        /// </summary>
        private static float IconAlpha( Play play )
        {
            play.Driver.Wait( 0.1f );
            return UnityEngine.Object.FindObjectOfType<ThemeAvailableIcon>().GetComponent<CanvasGroup>().alpha;
        }

        [Fact]
        public void ThemesAreBoughtSelectedAndKept()
        {
            var play = Play.ToMenu();
            var wallet = play.Game.Wallet;
            // With an empty wallet no theme is affordable, so the icon is hidden. After 50 coins
            // it shows.
            Assert.Equal( 0f, IconAlpha( play ) );
            wallet.Deposit( 50 );
            Assert.Equal( 1f, IconAlpha( play ) );

            play.Press( "Themes" );
            Assert.Equal( "§20", PriceOf( Find<ThemePurchaseButton>( "Theme2" ) ) );
            // Theme2 costs 20, so 50 drops to 30. Buying also selects it, and ThemeID holds the
            // zero-based index 1 for the second theme.
            play.Press( "Buy2" );
            Assert.Equal( 30, wallet.Value );
            Assert.Equal( 1, play.Game.Config.ThemeID );
            Assert.Equal( "§30", PriceOf( Find<ThemePurchaseButton>( "Theme3" ) ) );
            // The 30 left pays exactly for Theme3, leaving 0. Buy4 then costs 30 with nothing in
            // the wallet, so the wallet and the button label stay unchanged.
            play.Press( "Buy3" );
            Assert.Equal( 0, wallet.Value );
            play.Press( "Buy4" );
            Assert.Equal( 0, wallet.Value );
            Assert.Contains( "[Buy4: Buy §30]", play.Screen );
            Assert.Equal( 0f, IconAlpha( play ) );

            play.Press( "Select2" );
            // Load takes the zero-based ID, so 1 is the theme behind the Select2 button.
            var theme = ThemeLoader.Load( 1 );
            Assert.Equal( theme[ "Background" ], play.Game.Background.GetComponent<Image>().color );
            Assert.Equal( theme[ "Button" ], Find<Button>( "Classic" ).image.color );

            // Ten presses page the theme list forward far enough that a Theme6 button becomes
            // visible.
            for( var i = 0; i < 10; i++ ) play.Press( ">" );
            var swatch = Find<ThemePurchaseButton>( "Theme6" ).GetComponentsInChildren<Image>().First( c => c.name == "Color0" );
            Assert.Equal( ThemeLoader.Load( 59 )[ 0 ], swatch.color );
            play.Press( "X" );
            // The theme id reported to analytics is the config ID with a "Theme" prefix, so ID 1
            // gives "Theme1".
            Assert.Equal( "Theme1", Analytics.Events.Last( e => e.Name == "ThemeSelected" ).Data[ "theme_id" ] );

            play.Press( "Store" );
            Assert.Equal( theme[ "Background" ], play.Driver.Popups()[ 0 ].GetComponent<Image>().color );
            play.Press( "X" );

            // After a restart the saved ThemeID must be reloaded and the theme applied both to the
            // menu and to popups opened later.
            play.Restart();
            Assert.Equal( 1, play.Game.Config.ThemeID );
            Assert.Equal( theme[ "Background" ], play.Game.Background.GetComponent<Image>().color );
            play.Press( "Store" );
            Assert.Equal( theme[ "Button" ], Find<Button>( "Watch video" ).image.color );
            play.Press( "X" );
            play.Press( "Classic" );
            play.Press( "Level1" );
            var colors = UnityEngine.Object.FindObjectsOfType<Block>().Select( b => b.Image.color ).Distinct().ToList();
            // Distinct leaves one color per block kind. Sorting both sides by red makes the check
            // independent of find order.
            Assert.Equal( new[] { theme[ "Block" ], theme[ "BlockTwo" ] }.OrderBy( c => c.r ), colors.OrderBy( c => c.r ) );
            Assert.Empty( EngineHost.Exceptions );
        }

        [Fact]
        public void HeartIsBoughtWithCoinsOrTheStoreOpens()
        {
            var play = Play.ToMenu();
            play.Press( "Classic" );
            var hearts = UnityEngine.Object.FindObjectOfType<LevelSelectionPopup>().HeartPurchasingPopup;
            Flipflop.Popup.Show( hearts );
            play.Driver.Wait( 0.1f );
            Assert.Contains( "Message: Your lives are already full.", play.Screen );
            Assert.DoesNotContain( "[Buy]", play.Screen );
            play.Press( "OK" );

            var health = play.Game.Mode.PlayerHealth;
            // LoseLife is called until it returns false, which leaves the player at zero lives.
            while( health.LoseLife() ) { }
            play.Press( "Level1" );
            Assert.Contains( "Message: You have no more lives. Buy a heart to keep playing.", play.Screen );
            Assert.Equal( "§30", Find<Text>( "Price" ).text );
            // With the wallet still at 0 the heart can't be paid for, so Buy opens the store over
            // the level selection instead.
            play.Press( "Buy" );
            Assert.StartsWith( "state: level selection\npopup StorePopup:", play.Screen );
            play.Press( "X" );

            play.Game.Wallet.Deposit( 35 );
            // 35 coins less the §30 heart leaves 5, and the purchase closes the heart popup.
            play.Press( "Buy" );
            Assert.Equal( 1, health.Lives );
            Assert.Equal( 5, play.Game.Wallet.Value );
            Assert.DoesNotContain( "PurchaseHeartPopup", play.Screen );
            Assert.Equal( "PurchaseHeartPopup(Clone)", Analytics.Events.Single( e => e.Name == "LifePurchased" ).Data[ "screen_id" ] );
            play.Press( "Level1" );
            Assert.Equal( "level", play.State );
        }

        [Fact]
        public void StoreSellsThroughBilling()
        {
            var play = Play.ToMenu();
            play.Press( "Store" );
            // Each label appears on screen as ": label" followed by a newline, which avoids
            // matching a label inside a longer one.
            foreach( var label in new[] { "$0.99", "-0%", "x100", "$3.99", "-19%", "x500", "$7.99", "-33%", "x1,200", "$2.99" } )
                Assert.Contains( ": " + label + "\n", play.Screen );

            // Without a paid purchase queued, billing only records the request. Coins and ad
            // removal stay unchanged.
            play.Press( "Coin Pack 2" );
            play.Press( "Remove Ads" );
            Assert.Equal( new[] { "Coin Pack 2", "Remove Ads" }, Billing.Requested );
            Assert.Equal( 0, play.Game.Wallet.Value );
            Assert.False( play.Game.Config.AdsRemoved );
            Assert.Contains( "[Coin Pack 2]\n", play.Screen );

            // PayNextPurchaseForTest lets the next request succeed. Coin Pack 3 is the x1,200
            // pack, so 0 becomes 1200.
            Billing.PayNextPurchaseForTest();
            play.Press( "Coin Pack 3" );
            Assert.Equal( 1200, play.Game.Wallet.Value );
            Billing.PayNextPurchaseForTest();
            play.Press( "Remove Ads" );
            Assert.True( play.Game.Config.AdsRemoved );
            Assert.Empty( BannerView.Live );
            Assert.Empty( UnityEngine.Object.FindObjectsOfType<Banner>() );
            Assert.True( Find<Transform>( "LinkIcon" ).gameObject.activeSelf );
            // Once ads are removed, the button opens a link instead of billing. The count of 4
            // covers the two unpaid requests, Coin Pack 3 and the paid Remove Ads.
            play.Press( "Remove Ads" );
            Assert.Equal( new[] { "https://example.com/thanks" }, EngineHost.OpenedUrls );
            Assert.Equal( 4, Billing.Requested.Count );

            play.Restart();
            // The saved ad removal keeps ads disabled and no banner is created on the next start.
            Assert.False( Ads.Enabled );
            Assert.Empty( BannerView.Live );
            Assert.Empty( UnityEngine.Object.FindObjectsOfType<Banner>() );
            Assert.Equal( 1200, play.Game.Wallet.Value );
            play.Press( "Store" );
            play.Press( "Remove Ads" );
            Assert.Single( EngineHost.OpenedUrls );
            Assert.Empty( Billing.Requested );
            new BannerController().Destroy();

            // Forcing Available back on makes the button request billing again rather than open
            // the link, so the link count stays at one.
            UnityEngine.Object.FindObjectOfType<RemoveAdsButton>().Available = true;
            play.Press( "Remove Ads" );
            Assert.Single( EngineHost.OpenedUrls );
            Assert.Single( Billing.Requested );
            Assert.Empty( EngineHost.Exceptions );
        }

        [Fact]
        public void VideoPaysCoinsAndInterstitialsFollowDifficulty()
        {
            var play = Play.Build();
            // The one-second sign-in delay keeps the services step long enough to observe the ad
            // slot at height 0 before the menu gives it 50.
            PlayGamesPlatform.StandIn.SignInDelay = 1f;
            Assert.True( play.Driver.WaitFor( "services", 20f ) );
            var slot = UnityEngine.Object.FindObjectOfType<LayoutElement>();
            Assert.Equal( 0, slot.preferredHeight );
            play.RunToMenu();
            Assert.Equal( 50, slot.preferredHeight );

            Advertisement.Ready = false;
            play.Press( "Store" );
            Assert.Contains( "[Watch video] (disabled)", play.Screen );
            // The wait lets the Watch video button react to Ready before it is pressed.
            Advertisement.Ready = true;
            play.Driver.Wait( 0.1f );
            play.Press( "Watch video" );
            Assert.Contains( "Reward: §10", play.Screen );
            // After 1.5 seconds the reward popup has closed itself and the §10 reward is in the
            // wallet.
            play.Driver.Wait( 1.5f );
            Assert.DoesNotContain( "AdvertisingRewardPopup", play.Screen );
            Assert.Equal( 10, play.Game.Wallet.Value );
            play.Press( "X" );

            play.Press( "Classic" );
            play.Press( "Level1" );
            for( var i = 0; i < 5; i++ ) play.Press( "Next" );
            var mode = (ClassicMode)play.Game.Mode;
            // The array is indexed by level. Index 0 is unused, levels 1 and 2 show no ad, 3 and 4
            // a short video, and 5 a full video.
            var shown = new[] { "", "", "", "shortVideo", "shortVideo", "video" };
            for( var level = 1; level <= 5; level++ )
            {
                Assert.True( play.Driver.WaitFor( "victory", 5f ) );
                Advertisement.Shown.Clear();
                play.Press( "Next" );
                Assert.Equal( "level", play.State );
                Assert.Equal( shown[ level ], string.Join( ",", Advertisement.Shown ) );
                play.Driver.Wait( 2f );
                var data = mode.LevelDataForDifficulty( level );
                // Each move is a flat cell index split into row and column. With 4 columns, move 6
                // taps row 1, column 2.
                foreach( var move in data.Moves ) play.Driver.Tap( move / data.Cols, move % data.Cols );
            }
            Assert.Empty( EngineHost.Exceptions );
        }
    }
}
