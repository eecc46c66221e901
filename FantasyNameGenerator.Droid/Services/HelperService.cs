/*
 * Supplies Android-specific helpers to shared code: app version lookup, a network check, opening
 * the store listing, composing an e-mail and copying text to the clipboard. Each helper reads the
 * current foreground activity through Context at call time rather than holding one. The logger is
 * resolved from the MvvmCross container in the constructor, so an ILoggerFactory must already be
 * registered there before this service is created. Failures in these helpers come back as a
 * fallback version, false, a toast or a logged error instead of an exception.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Widget;

using FantasyNameGenerator.Services;

using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;

using MvvmCross;

using System;

namespace FantasyNameGenerator.Droid.Services
{
    public class HelperService : IHelperService
    {
        private readonly ILogger _logger;
        public HelperService()
        {
            var factory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = factory.CreateLogger(GetType().Name);
        }

        /// <summary>
        /// Resolved on every access, so it reflects whichever activity is in the foreground now. It
        /// is null when there is none or when that activity is not an Android Activity.
        /// </summary>
        public Activity Context
        {
            get
            {
                return Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as Activity;
            }
        }

        public string TAG
        {
            get
            {
                return GetType().Name;
            }
        }
        public string VersionName
        {
            get
            {
                try
                {
                    // Any failure here, including a null Context, falls through to the fixed
                    // version string below.
                    return Context.PackageManager.GetPackageInfo(Context.PackageName, 0).VersionName;
                }
                catch
                {
                    return "1.0.0";
                }
            }
        }
        public bool IsConnected
        {
            get
            {
                try
                {
                    // Only full internet access counts; other NetworkAccess values such as
                    // constrained or local access return false.
                    return Connectivity.NetworkAccess == NetworkAccess.Internet;
                }
                catch
                {
                    return false;
                }
            }
        }

        public void ShowMarket()
        {
            try
            {
                _logger.LogTrace(TAG + ".ShowMarket");

                // Tries the Play Store app first. If no activity handles the market: scheme, the
                // catch opens the same listing in a browser instead.
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + Context.PackageName));
                // NewTask is required because the intent is started from the application context
                // rather than from an activity.
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                ShowWebsite("http://play.google.com/store/apps/details?id=" + Context.PackageName);
            }
        }

        public void SendMail(string email, string subject)
        {
            _logger.LogTrace(TAG + ".SendMail");

            try
            {
                var intent = new Intent(Intent.ActionSendto);
                // ACTION_SENDTO with a bare mailto: URI limits the handlers to e-mail apps; the
                // recipient and subject travel as extras.
                intent.SetData(Android.Net.Uri.Parse("mailto:"));
                intent.PutExtra(Intent.ExtraEmail, new[] { email });
                intent.PutExtra(Intent.ExtraSubject, subject);
                Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.StartActivity(intent);
                return;
            }
            catch (ActivityNotFoundException ex)
            {
                _logger.LogError(ex, "");
                Android.Widget.Toast.MakeText(Context, "No e - mail clients installed.", ToastLength.Short).Show();

                return;
            }
        }

        public bool CopyText(string text)
        {
            _logger.LogTrace(TAG + ".CopyText");

            try
            {
                // Any failure, for example a null Context, is logged and reported to the caller as
                // false instead of throwing.
                var clipboardManager = (Android.Content.ClipboardManager)Context.GetSystemService(Android.Content.Context.ClipboardService);
                var clipData = Android.Content.ClipData.NewPlainText("Cat Name Generator", text);
                clipboardManager.PrimaryClip = clipData;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
                return false;
            }

            return true;
        }

        private void ShowWebsite(string url)
        {
            _logger.LogTrace(TAG + ".ShowWebsite");

            try
            {
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                intent.AddFlags(ActivityFlags.NewTask);

                Context.StartActivityForResult(intent, 0);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
            }
        }
    }
}
