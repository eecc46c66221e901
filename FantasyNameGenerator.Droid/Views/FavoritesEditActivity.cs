/*
 * Activity for editing a favourite item; ShowAdEvent from its view model leads to an interstitial
 * ad attempt, or straight to the continue command when none can be shown.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using FantasyNameGenerator.Droid.Listeners;
using CheeseBind;
using System;
using MvvmCross.Commands;

using FantasyNameGenerator.Core.ViewModels;
using Microsoft.Extensions.Logging;

namespace FantasyNameGenerator.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class FavoritesEditActivity : BaseActivity<FavoritesEditViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.layout_activity_favorites_edit);

            Cheeseknife.Bind(this);

            SetToolbar("Edit item", true);

            ViewModel.ShowAdEvent += ShowAdEvent_Handler;
        }

        protected override void OnDestroy()
        {
            // Removed before base.OnDestroy so the view model keeps no reference to this activity
            // after it is gone.
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;

            base.OnDestroy();
        }

        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".ShowAdEvent_Handler");

            // Marshals both the ad and the fallback command onto the UI thread.
            RunOnUiThread(() =>
            {
                // A false result means no ad was shown, so ContinueCommand is executed directly
                // here instead of being left to the callback.
                if (!MainApplication.InterstitialAdManager.ShowAdIfAvailable(new FullScreenContentCallback(ViewModel.ContinueCommand)))
                {
                    ViewModel.ContinueCommand.Execute();
                }
            });
        }
    }
}
