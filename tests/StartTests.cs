/*
 * Runs launches to the menu under different sign-in outcomes and checks what the start sets up.
 * This covers the menu buttons, config defaults, sign-in, ads with a single banner, menu music and
 * the background. It also checks which flags survive a restart.
 */
using System;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using com.evnetec.infra.core;
using com.evnetec.smartturns.ads;

namespace Tests
{
    /// <summary>
    /// The start, from Game.Awake through the splash and the services to the menu.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FreshStartReachesTheMenuWithServicesUp()
        {
            var play = Play.ToMenu();

            Assert.Contains( "[Classic]", play.Screen );
            Assert.Contains( "[Challenge: Locked]", play.Screen );
            var game = play.Game;
            Assert.True( game.Initialized );
            Assert.Equal( 0, game.Config.ThemeID );
            Assert.Equal( 0, game.Config.Data.ConsecutiveDaysPlayed );
            Assert.NotEqual( default( DateTime ), game.Config.Data.LastTimePlayed );
            Assert.True( Social.localUser.authenticated );
            Assert.False( game.Config.NoSocial );
            Assert.True( Ads.Enabled );
            Assert.Single( BannerView.Live );
            // With ads enabled there is one banner, and the first layout element found is 50 high.
            Assert.Equal( 50, UnityEngine.Object.FindObjectsOfType<LayoutElement>()[ 0 ].preferredHeight );
            Assert.Contains( "play menu", AudioSource.Log );
            Assert.True( game.Background.activeSelf );
        }

        [Fact]
        public void SlowSignInShowsTheWaitingPopupThenGoesOn()
        {
            var play = Play.Build();
            // A sign-in that never finishes leads to no popup 2.5 seconds into the services state
            // and the waiting popup by 3.5 seconds. The start still reaches the menu within 5 more
            // seconds, signed out.
            PlayGamesPlatform.StandIn.SignInDelay = float.PositiveInfinity;
            Assert.True( play.Driver.WaitFor( "services", 20f ) );

            play.Driver.Wait( 2.5f );
            Assert.DoesNotContain( "ServicesLoadingPopup", play.Screen );
            play.Driver.Wait( 1f );
            Assert.Contains( "ServicesLoadingPopup", play.Screen );
            Assert.Equal( "services", play.State );

            Assert.True( play.Driver.WaitFor( "menu", 5f ) );
            Assert.False( Social.localUser.authenticated );
        }

        [Fact]
        public void FailedSignInIsSavedAndNotAskedAgain()
        {
            var play = Play.Build();
            PlayGamesPlatform.StandIn.SignInSucceeds = false;
            play.RunToMenu();
            // The failure is stored in NoSocial, and the next launch makes no sign-in request.
            Assert.True( play.Game.Config.NoSocial );

            play.Restart();
            Assert.True( play.Game.Config.NoSocial );
            Assert.Equal( 0, PlayGamesPlatform.StandIn.SignInRequests );
        }

        [Fact]
        public void MuteFlagsAreKeptWhenFocusIsLost()
        {
            var play = Play.ToMenu();
            Flipflop.Music.Muted = true;
            // Losing focus saves the mute flags, so after the restart music stays muted and sound
            // stays unmuted.
            EngineHost.SendApplicationFocus( false );

            play.Restart();
            Assert.True( Flipflop.Music.Muted );
            Assert.False( Flipflop.Sound.Muted );
        }
    }
}
