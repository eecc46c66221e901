using Android.App;
using Android.Gms.Ads;
using Android.Gms.Ads.Hack;
using FantasyNameGenerator.Droid.Listeners;
using FantasyNameGenerator.Core.ViewModels;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using System;

namespace FantasyNameGenerator.Droid.Common
{
    /// <summary>
    /// Loads and shows the app-open ad that UpdateActivity may show before the app starts.
    /// </summary>
    public class AppOpenAdManager : BaseAdManager
    {
        private const string AD_UNIT_ID = "ca-app-pub-0000000000000000/0000000001";
        private bool isLoading;

        /// <summary>
        /// Static and shared by all managers. Load starts nothing while this holds an ad, so it
        /// must be set back to null after showing for another ad to be fetched.
        /// </summary>
        public static Android.Gms.Ads.AppOpen.AppOpenAd AppOpenAd { get; set; }
        public static bool IsShowingAd { get; set; }

        public AppOpenAdManager(Application application) : base(application)
        {
        }

        public void FetchAd()
        {
            // No handlers: the ad loaded here is only kept for a later ShowAdIfAvailable.
            Load(null, null);
        }

        /// <summary>
        /// True when a load was started: one of the two handlers then fires. False when no ad is
        /// to be loaded now.
        /// </summary>
        public bool FetchAdUpdateView(EventHandler onAdLoaded, EventHandler onAdFailedToLoad)
        {
            return Load(onAdLoaded, onAdFailedToLoad);
        }

        /// <summary>
        /// False when no ad is ready or none may be shown; the caller then continues by itself.
        /// </summary>
        public bool ShowAdIfAvailable(EventHandler continueEvent)
        {
            var activity = Platform.CurrentActivity;
            if (IsShowingAd || AppOpenAd == null || !BaseViewModel.IsFullScreenAdAllowed || activity == null)
            {
                return false;
            }

            // A new callback for each show, so continueEvent belongs to this show only.
            AppOpenAd.FullScreenContentCallback = new FullScreenOpenAppContentCallback(this, continueEvent);
            AppOpenAd.Show(activity);
            return true;
        }

        private bool Load(EventHandler onAdLoaded, EventHandler onAdFailedToLoad)
        {
            // A request already under way, an ad already held, or full-screen ads not allowed
            // start nothing, and then neither handler ever fires.
            if (isLoading || AppOpenAd != null || !BaseViewModel.IsFullScreenAdAllowed)
            {
                return false;
            }

            isLoading = true;
            Android.Gms.Ads.AppOpen.AppOpenAd.Load(application, AD_UNIT_ID, GetAdRequest(), new LoadCallback(this, onAdLoaded, onAdFailedToLoad));
            return true;
        }

        private class LoadCallback : FixedAppOpenAdLoadCallback
        {
            private readonly AppOpenAdManager _manager;
            private readonly EventHandler _onAdLoaded;
            private readonly EventHandler _onAdFailedToLoad;

            public LoadCallback(AppOpenAdManager manager, EventHandler onAdLoaded, EventHandler onAdFailedToLoad)
            {
                _manager = manager;
                _onAdLoaded = onAdLoaded;
                _onAdFailedToLoad = onAdFailedToLoad;
            }

            public override void OnAdLoaded(Android.Gms.Ads.AppOpen.AppOpenAd appOpenAd)
            {
                // Cleared on both outcomes, so after a failure a later FetchAd can try again.
                _manager.isLoading = false;
                AppOpenAd = appOpenAd;
                _onAdLoaded?.Invoke(this, EventArgs.Empty);
            }

            public override void OnAdFailedToLoad(LoadAdError loadAdError)
            {
                base.OnAdFailedToLoad(loadAdError);
                _manager.isLoading = false;
                _manager.logger.LogWarning($"AppOpenAdManager.OnAdFailedToLoad: {loadAdError.Message}");
                _onAdFailedToLoad?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
