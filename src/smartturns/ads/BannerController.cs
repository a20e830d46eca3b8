/*
 * Creates and loads a standard-size banner at the bottom of the screen unless the player removed
 * ads, and destroys it on request. With ads removed, _banner stays null.
 */
using GoogleMobileAds.Api;
using com.evnetec.smartturns.core;

namespace com.evnetec.smartturns.ads
{
    public class BannerController
    {
        public const string BannerID = "YOUR_ADMOB_BANNER_UNIT_ID";

        private readonly BannerView _banner;


        public BannerController()
        {
            if (Game.Instance.Config.AdsRemoved)
                return;

            _banner = new BannerView(BannerID, AdSize.Banner, AdPosition.Bottom);
            // The ad request is built with no extra options.
            _banner.LoadAd(new AdRequest.Builder().Build());
        }

        /// <summary>
        /// With ads removed there is no view to destroy.
        /// </summary>
        public void Destroy()
        {
            if (_banner != null)
                _banner.Destroy();
        }
    }
}
