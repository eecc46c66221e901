/*
 * Shows the privacy screen for PrivacyViewModel in a portrait, single-task activity. It inflates
 * its layout, binds annotated views with Cheeseknife and then sets the base-class
 * DoubleClickToBack flag.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using CheeseBind;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Droid.Views;

namespace FantasyNameGenerator.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class PrivacyActivity : BaseActivity<PrivacyViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_privacy);

            Cheeseknife.Bind(this);

            DoubleClickToBack = true;
        }
    }
}
