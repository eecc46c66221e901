using Android.App;
using Android.Gms.Ads;
using Android.OS;
using FantasyNameGenerator.Services;
using Google.Ads.Mediation.Admob;
using Microsoft.Extensions.Logging;
using MvvmCross;

namespace FantasyNameGenerator.Droid.Common
{
    /// <summary>
    /// Shared by the full-screen ad managers: their logger and the ad request. Whether an ad may be
    /// shown is BaseViewModel.IsFullScreenAdAllowed, the same rule as TryShowAd.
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
    }
}
