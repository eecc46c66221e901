/*
 * Handles load events for a banner ad. It logs clicks and loads, and it makes the banner visible
 * once an ad has loaded. After a failed load it starts a background task that waits one minute and
 * then asks the banner to load again on the activity's UI thread, but only if the device reports
 * internet access at the time of the failure.
 */
using Android.App;
using Android.Gms.Ads;
using FantasyNameGenerator.Droid.Common;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Networking;
using MvvmCross;
using System;
using System.Threading.Tasks;

namespace FantasyNameGenerator.Droid.Listeners
{
    public class BannerAdListener : AdListener
    {
        private readonly ILogger _logger;
        private readonly AdView _banner;
        private readonly Activity _context;

        private readonly string TAG = "BannerAdListener";

        public BannerAdListener(AdView banner, Activity context)
        {
            var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = loggerFactory.CreateLogger(GetType().Name);
            _banner = banner;
            _context = context;
        }

        public override void OnAdClicked()
        {
            base.OnAdClicked();
            _logger.LogInformation($"{TAG}.{nameof(OnAdClicked)}");
        }

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            _logger.LogInformation($"{TAG}.{nameof(OnAdLoaded)}");
            // Only a successful load makes the banner visible; nothing in this listener hides it
            // again.
            if (_banner.Visibility != Android.Views.ViewStates.Visible)
            {
                _banner.Visibility = Android.Views.ViewStates.Visible;
            }
        }

        public override void OnAdFailedToLoad(LoadAdError loadAdError)
        {
            base.OnAdFailedToLoad(loadAdError);
            var exception = new Exception($"{TAG}.{nameof(OnAdFailedToLoad)}: {loadAdError.Message}");
            _logger.LogError(exception, "");
            Task.Run(async () =>
            {
                try
                {
                    // Connectivity is checked once, before the delay, so a failure while offline
                    // gets no retry from this listener.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        await Task.Delay(TimeSpan.FromMinutes(1));
                        // LoadAd works on the view, so the call is sent from the thread-pool task
                        // back to the activity's UI thread.
                        _context.RunOnUiThread(() =>
                        {
                            _banner.LoadAd(BaseAdManager.GetAdRequest());
                        });
                    }
                }
                catch
                {
                }
            });
        }
    }
}
