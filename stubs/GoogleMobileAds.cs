// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api), an ad service that cannot be reached
// here: an ad loads at once when the SDK is initialised and fails to load otherwise, and showing one
// raises its opening and closing events.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        internal static bool initialized;

        public static void Initialize(string appId) => initialized = true;
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public enum AdSize { SmartBanner }

    public enum AdPosition { Bottom }

    /// <summary>
    /// What an interstitial and a banner share.
    /// </summary>
    public class Ad
    {
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public void LoadAd(AdRequest request)
        {
            loaded = MobileAds.initialized;
            if (loaded)
            {
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "MobileAds is not initialized" });
            }
        }

        public bool IsLoaded() => loaded;

        // A loaded ad shows once.
        public void Show()
        {
            if (loaded)
            {
                loaded = false;
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Destroy() => loaded = false;
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId)
        {
        }
    }

    public class BannerView : Ad
    {
        // Every banner made: a loaded one stays on screen, across scene loads, until it is destroyed.
        internal static readonly List<BannerView> all = new List<BannerView>();

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            all.Add(this);
        }
    }
}
