using Android.App;
using Android.Gms.Ads;
using Android.OS;
using FantasyNameGenerator.Core;
using FantasyNameGenerator.Services;
using Google.Ads.Mediation.Admob;
using Microsoft.Extensions.Logging;
using MvvmCross;
using System;

namespace FantasyNameGenerator.Droid.Common
{
    /// <summary>
    /// Shared by the full-screen ad managers: the ad request, and whether a full-screen ad may be
    /// shown now.
    /// </summary>
    public abstract class BaseAdManager
    {
        protected readonly Application application;
        protected readonly ILogger logger;

        protected BaseAdManager(Application application)
        {
            this.application = application;
            logger = Mvx.IoCProvider.Resolve<ILoggerFactory>().CreateLogger(GetType().Name);
        }

        /// <summary>
        /// Asks for non-personalised ads while SettingsService.Npa is "1".
        /// </summary>
        public static AdRequest GetAdRequest()
        {
            var builder = new AdRequest.Builder();
            if (SettingsService.Npa == "1")
            {
                var extras = new Bundle();
                extras.PutString("npa", "1");
                builder.AddNetworkExtrasBundle(Java.Lang.Class.FromType(typeof(AdMobAdapter)), extras);
            }
            return builder.Build();
        }

        /// <summary>
        /// Never for PRO, and not within the interval of the last full-screen ad, as
        /// BaseViewModel.TryShowAd.
        /// </summary>
        protected static bool IsAdAllowed =>
            !SettingsService.IsProActive
            && DateTime.UtcNow - SettingsService.LastInterstitialDisplayDate >= Constants.INTERSTITIAL_INTERVAL;
    }
}
