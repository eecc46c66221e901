using Android.App;
using Android.Gms.Ads;
using Android.Gms.Ads.Hack;
using Android.Gms.Ads.Interstitial;
using FantasyNameGenerator.Services;
using FantasyNameGenerator.Core.ViewModels;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;

namespace FantasyNameGenerator.Droid.Common
{
    /// <summary>
    /// Loads the full-screen ad that the views show when a view model raises ShowAdEvent.
    /// </summary>
    public class InterstitialAdManager : BaseAdManager
    {
        private const string AD_UNIT_ID = "ca-app-pub-0000000000000000/0000000002";
        private bool isLoading;

        public static InterstitialAd InterstitialAd { get; set; }
        public static bool IsShowingAd { get; set; }

        public InterstitialAdManager(Application application) : base(application)
        {
        }

        /// <summary>
        /// Loads an ad unless one is ready or loading, or PRO is on.
        /// </summary>
        public void FetchAd()
        {
            if (isLoading || InterstitialAd != null || SettingsService.IsProActive)
            {
                return;
            }

            isLoading = true;
            Android.Gms.Ads.Interstitial.InterstitialAd.Load(application, AD_UNIT_ID, GetAdRequest(), new LoadCallback(this));
        }

        /// <summary>
        /// Shows the ready ad on the current activity; false when none is ready or none may be
        /// shown, and the caller then continues by itself.
        /// </summary>
        public bool ShowAdIfAvailable(Android.Gms.Ads.FullScreenContentCallback fullScreenContentCallback)
        {
            var activity = Platform.CurrentActivity;
            if (IsShowingAd || InterstitialAd == null || !BaseViewModel.IsFullScreenAdAllowed || activity == null)
            {
                return false;
            }

            InterstitialAd.FullScreenContentCallback = fullScreenContentCallback;
            InterstitialAd.Show(activity);
            return true;
        }

        private class LoadCallback : FixedInterstitialAdLoadCallback
        {
            private readonly InterstitialAdManager _manager;

            public LoadCallback(InterstitialAdManager manager)
            {
                _manager = manager;
            }

            public override void OnAdLoaded(InterstitialAd interstitialAd)
            {
                _manager.isLoading = false;
                InterstitialAd = interstitialAd;
            }

            public override void OnAdFailedToLoad(LoadAdError loadAdError)
            {
                base.OnAdFailedToLoad(loadAdError);
                _manager.isLoading = false;
                _manager.logger.LogWarning($"InterstitialAdManager.OnAdFailedToLoad: {loadAdError.Message}");
            }
        }
    }
}
