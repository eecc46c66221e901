/*
 * Runs at launch as the entry activity and asks Google Play for update info. When an immediate
 * update is available and allowed, it starts that flow and waits for its result; in every other
 * outcome it calls Continue directly. Continue involves MainApplication.AppOpenAdManager with an
 * app-open ad, and ViewModel.StartUpdate is called when no ad is shown or loading fails. Play Core
 * reports back through OnSuccess and OnFailure. Ad outcomes arrive through the two EventHandler
 * properties, which OnCreate wires to private handlers.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using CheeseBind;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Droid.Views;
using Xamarin.Google.Android.Play.Core.AppUpdate;
using Xamarin.Google.Android.Play.Core.Install.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

using IOnFailureListener = Xamarin.Google.Android.Play.Core.Tasks.IOnFailureListener;
using IOnSuccessListener = Xamarin.Google.Android.Play.Core.Tasks.IOnSuccessListener;

namespace FantasyNameGenerator.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true, LaunchMode = LaunchMode.SingleTask)]
    public class UpdateActivity : BaseActivity<UpdateViewModel>, IOnSuccessListener, IOnFailureListener
    {
        private IAppUpdateManager appUpdateManager;

        /// <summary>
        /// These are passed to the ad manager as callbacks. OnCreate attaches their handlers before
        /// any path can reach Continue.
        /// </summary>
        public EventHandler OnAdLoadedEvent { get; set; }
        public EventHandler OnAdFailedToLoadEvent { get; set; }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Matches the request code given to StartUpdateFlowForResult, so the app moves on
            // whatever the update flow's result was, including a cancel.
            if (requestCode == 1155)
            {
                Continue();
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_update);

            Cheeseknife.Bind(this);

            OnAdLoadedEvent += OnAdLoadedEvent_Handler;
            OnAdFailedToLoadEvent += OnAdFailedToLoadEvent_Handler;

            try
            {
                // If the update check cannot even start, the error is logged and the app continues
                // as it does when the check fails.
                appUpdateManager = AppUpdateManagerFactory.Create(this);
                var task = appUpdateManager.AppUpdateInfo;
                task.AddOnSuccessListener(this);
                task.AddOnFailureListener(this);
            }
            catch (Exception ex)
            {
                ViewModel.logger.LogError(ex, "");
                Continue();
            }
        }

        /// <summary>
        /// Back presses are only logged and the base method is never called, so the user cannot
        /// leave this screen this way.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.logger.LogTrace(TAG + ".OnBackPressed");
        }

        public void OnSuccess(Java.Lang.Object appUpdateInfo)
        {
            ViewModel.logger.LogTrace(TAG + ".OnSuccess");

            if (appUpdateInfo is AppUpdateInfo update)
            {
                // Both conditions must hold; an update that allows only another update type is
                // passed over and the app continues.
                if (update.UpdateAvailability() == UpdateAvailability.UpdateAvailable && update.IsUpdateTypeAllowed(AppUpdateType.Immediate))
                {
                    // Returning here leaves the next step to OnActivityResult.
                    appUpdateManager.StartUpdateFlowForResult(update, AppUpdateType.Immediate, this, 1155);
                    return;
                }

                Continue();
            }
        }

        public void OnFailure(Java.Lang.Exception ex)
        {
            ViewModel.logger.LogTrace(TAG + ".OnFailure");
            ViewModel.logger.LogError(ex, "");

            Continue();
        }

        private void Continue()
        {
            ViewModel.logger.LogTrace(TAG + ".Continue");

            if (!MainApplication.AppOpenAdManager.FetchAdUpdateView(OnAdLoadedEvent, OnAdFailedToLoadEvent))
            {
                // When FetchAdUpdateView returns false, the app waits 2000 ms off the UI thread,
                // then returns to it to try showing an ad. StartUpdate runs only if none is shown.
                Task.Run(async () =>
                {
                    await Task.Delay(2000);
                    RunOnUiThread(() =>
                    {
                        if (!MainApplication.AppOpenAdManager.ShowAdIfAvailable(OnAdFailedToLoadEvent))
                        {
                            ViewModel.StartUpdate();
                        }
                    });
                });
            }
        }

        #region Events

        private void OnAdLoadedEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".OnAdLoadedEvent_Handler");

            // If no ad can be shown once loading succeeds, StartUpdate runs right away.
            if (!MainApplication.AppOpenAdManager.ShowAdIfAvailable(OnAdFailedToLoadEvent))
            {
                ViewModel.StartUpdate();
            }
        }

        private void OnAdFailedToLoadEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".OnAdFailedToLoadEvent_Handler");

            // A failed ad load does not hold up startup; StartUpdate runs at once.
            ViewModel.StartUpdate();
        }

        #endregion
    }
}
