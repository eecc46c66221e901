/*
 * Implements the settings tab in the main screen's pager, which answers two view model events.
 * ShowAdEvent tries to show an interstitial ad and then lets the view model continue, and
 * RestartAppEvent recreates the host activity. Both handlers are subscribed in OnCreate and
 * removed in OnDestroy, which matches the fragment's lifetime.
 */
using System;
using Android.Runtime;
using Android.OS;
using Android.Views;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Droid.Listeners;
using Microsoft.Extensions.Logging;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace FantasyNameGenerator.Droid.Views
{
    [MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tabLayout_themeactivity, ViewPagerResourceId = Resource.Id.viewPager_mainactivity, ActivityHostViewModelType = typeof(MainViewModel))]
    [MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tabLayout_themeactivity, ViewPagerResourceId = Resource.Id.viewPager_mainactivity, FragmentHostViewType = typeof(MainActivity))]
    [Register("SettingsFragment")]
    public class SettingsFragment : BaseFragment<SettingsViewModel>
    {
        protected override int FragmentId => Resource.Layout.settings_fragment;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.ShowAdEvent += ShowAdEvent_Handler;
            ViewModel.RestartAppEvent += RestartAppEvent_Handler;
        }

        public override void OnDestroy()
        {
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;
            ViewModel.RestartAppEvent -= RestartAppEvent_Handler;
            base.OnDestroy();
        }

        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".ShowAdEvent_Handler");

            // Posted to the UI thread, so showing the ad works no matter which thread raised the
            // event.
            Activity.RunOnUiThread(() =>
            {
                // The callback carries ContinueCommand for the case where an ad is shown. When no
                // ad is available, ShowAdIfAvailable returns false and the command runs at once,
                // so the flow never waits on a missing ad.
                if (!MainApplication.InterstitialAdManager.ShowAdIfAvailable(new FullScreenContentCallback(ViewModel.ContinueCommand)))
                {
                    ViewModel.ContinueCommand.Execute();
                }
            });
        }

        private void RestartAppEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".RestartAppEvent_Handler");

            // Recreating the host activity rebuilds this fragment along with its sibling tabs.
            Activity.Recreate();
        }
    }
}
