/*
 * Handles full-screen callbacks for an app-open ad. When the ad shows, it sets AppOpenAdManager's
 * static busy flag and writes the time to SettingsService.LastInterstitialDisplayDate, the same
 * setting the interstitial callback writes. When the ad is dismissed, it clears the static ad and
 * the flag, calls FetchAd on the manager instance, then raises ContinueEvent. If the ad fails to
 * show, it only logs the error and raises ContinueEvent.
 */
using Android.Gms.Ads;
using FantasyNameGenerator.Droid.Common;
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;
using MvvmCross;
using System;

namespace FantasyNameGenerator.Droid.Listeners
{
    public class FullScreenOpenAppContentCallback : Android.Gms.Ads.FullScreenContentCallback
    {
        private readonly ILogger _logger;
        private readonly AppOpenAdManager _appOpenManager;
        /// <summary>
        /// Optional hook that lets the caller continue after a dismissal or a failed show; when it
        /// is null, raising it is skipped.
        /// </summary>
        public EventHandler ContinueEvent { get; set; }

        private readonly string TAG = "FullScreenOpenAppContentCallback";

        public FullScreenOpenAppContentCallback(AppOpenAdManager appOpenManager)
        {
            var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = loggerFactory.CreateLogger(GetType().Name);
            _appOpenManager = appOpenManager;
        }

        /// <summary>
        /// Overload that also connects the continuation handler, so a single call wires up the
        /// whole flow.
        /// </summary>
        public FullScreenOpenAppContentCallback(AppOpenAdManager appOpenManager, EventHandler continueEvent) : this(appOpenManager)
        {
            ContinueEvent = continueEvent;
        }

        public override void OnAdDismissedFullScreenContent()
        {
            base.OnAdDismissedFullScreenContent();
            _logger.LogInformation($"{TAG}.{nameof(OnAdDismissedFullScreenContent)}");
            AppOpenAdManager.AppOpenAd = null;
            AppOpenAdManager.IsShowingAd = false;
            // FetchAd is called before ContinueEvent is raised, so the next ad request has started
            // before the caller moves on.
            _appOpenManager.FetchAd();
            ContinueEvent?.Invoke(this, EventArgs.Empty);
        }

        public override void OnAdFailedToShowFullScreenContent(AdError adError)
        {
            base.OnAdFailedToShowFullScreenContent(adError);
            var exception = new Exception($"{TAG}.{nameof(OnAdFailedToShowFullScreenContent)}: {adError.Message}");
            _logger.LogError(exception, "");
            ContinueEvent?.Invoke(this, EventArgs.Empty);
        }

        public override void OnAdShowedFullScreenContent()
        {
            base.OnAdShowedFullScreenContent();
            _logger.LogInformation($"{TAG}.{nameof(OnAdShowedFullScreenContent)}");
            SettingsService.LastInterstitialDisplayDate = DateTime.UtcNow;
            AppOpenAdManager.IsShowingAd = true;
        }
    }
}
