/*
 * Lists generated places in a recycler view and asks the view model for another batch whenever the
 * scroll listener raises LoadMoreEvent. The view model's ad event is handled by showing an
 * interstitial ad or continuing directly. The screen follows the name screen's setup but has no
 * filter chips. The scroll listener is a local here because nothing later needs to reset it.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using CheeseBind;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Droid.Common;
using FantasyNameGenerator.Droid.Listeners;
using Microsoft.Extensions.Logging;
using MvvmCross.DroidX.RecyclerView;

namespace FantasyNameGenerator.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, HardwareAccelerated = true, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class PlaceGeneratorActivity : BaseActivity<PlaceGeneratorViewModel>
    {
        [BindView(Resource.Id.recyclerView)] MvxRecyclerView recyclerView;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_place_generator);
            Cheeseknife.Bind(this);
            // Unlike the name screen, ViewModel and Type are used without null checks, so both
            // must be set before OnCreate runs.
            SetToolbar(ViewModel.Type.Name, true);
            OptimizeRecyclerView(recyclerView);
            var listLayoutManager = new LinearLayoutManager(this);
            // The listener and the recycler view share one layout manager.
            var onScrollListener = new XamarinRecyclerViewOnScrollListener(listLayoutManager, ViewModel.logger);
            onScrollListener.LoadMoreEvent += (object sender, EventArgs e) =>
            {
                // GenerateResults is called directly in the scroll callback, without
                // RunOnUiThread.
                ViewModel.GenerateResults();
            };
            recyclerView.AddOnScrollListener(onScrollListener);
            recyclerView.SetLayoutManager(listLayoutManager);
            // This subscription is removed in OnDestroy so the view model stops holding this
            // activity.
            ViewModel.ShowAdEvent += ShowAdEvent_Handler;
        }
        protected override void OnDestroy()
        {
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;
            base.OnDestroy();
        }

        // Private Methods
        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".ShowAdEvent_Handler");
            RunOnUiThread(() =>
            {
                // When no ad is shown, ContinueCommand executes immediately instead of waiting on
                // the callback.
                if (!MainApplication.InterstitialAdManager.ShowAdIfAvailable(new FullScreenContentCallback(ViewModel.ContinueCommand)))
                    ViewModel.ContinueCommand.Execute();
            });
        }
    }
}
