// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): not the real service; a banner is only a record of what was created, loaded and destroyed.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        /// <summary>The banners created and not yet destroyed.</summary>
        public static readonly List<BannerView> Live = new List<BannerView>();

        /// <summary>Whether an ad was asked for.</summary>
        public bool Loaded { get; private set; }

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            Live.Add(this);
        }

        public void LoadAd(AdRequest request) { Loaded = true; }

        public void Destroy() { Live.Remove(this); }

        public static void ResetStandIn() { Live.Clear(); }
    }
}
