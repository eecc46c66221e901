/*
 * Handles full-screen callbacks for an interstitial ad. When the ad shows, it sets
 * InterstitialAdManager's static busy flag and records the time in SettingsService. When the ad is
 * dismissed, it clears the manager's stored ad and the flag and then runs the command passed in,
 * so the caller's flow can continue. If the ad fails to show, the command runs as well.
 */
using Android.Gms.Ads;
using FantasyNameGenerator.Droid.Common;
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using System;

namespace FantasyNameGenerator.Droid.Listeners
{
    public class FullScreenContentCallback : Android.Gms.Ads.FullScreenContentCallback
    {
        private const string TAG = "FullScreenContentCallback";
        private readonly ILogger _logger;
        private readonly IMvxCommand _command;

        public FullScreenContentCallback(IMvxCommand command)
        {
            var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = loggerFactory.CreateLogger(GetType().Name);
            _command = command;
        }

        public override void OnAdDismissedFullScreenContent()
        {
            base.OnAdDismissedFullScreenContent();
            _logger.LogInformation($"{TAG}.{nameof(OnAdDismissedFullScreenContent)}");
            // The stored ad and the busy flag are reset before the command runs, so code run by
            // the command sees the manager idle.
            InterstitialAdManager.InterstitialAd = null;
            InterstitialAdManager.IsShowingAd = false;
            _command.Execute();
        }

        public override void OnAdFailedToShowFullScreenContent(AdError adError)
        {
            base.OnAdFailedToShowFullScreenContent(adError);
            var exception = new Exception($"{TAG}.{nameof(OnAdFailedToShowFullScreenContent)}: {adError.Message}");
            // After a failed show the stored ad and the busy flag are left as they were; only the
            // command runs.
            _logger.LogError(exception, "");
            _command.Execute();
        }

        public override void OnAdShowedFullScreenContent()
        {
            base.OnAdShowedFullScreenContent();
            _logger.LogInformation($"{TAG}.{nameof(OnAdShowedFullScreenContent)}");
            InterstitialAdManager.IsShowingAd = true;
            SettingsService.LastInterstitialDisplayDate = DateTime.UtcNow;
        }
    }
}
