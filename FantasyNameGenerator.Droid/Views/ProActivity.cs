/*
 * Shows the pro-unlock screen and listens for the view model's restart event; when it fires, this
 * screen closes and the main activity is recreated. The handler is attached in OnCreate and
 * removed in OnDestroy, so the view model keeps no reference to a destroyed activity.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using FantasyNameGenerator.Core.ViewModels;
using CheeseBind;
using Microsoft.Extensions.Logging;

namespace FantasyNameGenerator.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class ProActivity : BaseActivity<ProViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.pro_layout);
            Cheeseknife.Bind(this);

            SetToolbar("UNLOCK PRO", true);

            ViewModel.RestartAppEvent += RestartAppEvent_Handler;
        }

        protected override void OnDestroy()
        {
            ViewModel.RestartAppEvent -= RestartAppEvent_Handler;
            base.OnDestroy();
        }

        private void RestartAppEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".RestartAppEvent_Handler");

            // Finish comes first, so this screen is closing before the main screen rebuilds.
            Finish();
            MainActivity.Instance.Recreate();
        }
    }
}
