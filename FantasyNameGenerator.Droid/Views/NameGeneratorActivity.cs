/*
 * Shows generated names in a recycler list and asks the view model for another batch when the
 * scroll listener raises LoadMoreEvent. It also builds Male and Female filter chips when the view
 * model raises its filter event, and shows an interstitial ad before continuing. OnCreate binds
 * the views, wires the scroll listener and subscribes to the two view-model events, and OnDestroy
 * removes those subscriptions. Changing a chip's checked state resets the listener's counter,
 * clears the results, calls RestoreNames and generates again, so the list restarts from the top.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CheeseBind;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Droid.Listeners;
using FantasyNameGenerator.Models;
using Google.Android.Material.Chip;
using Microsoft.Extensions.Logging;
using MvvmCross.DroidX.RecyclerView;

namespace FantasyNameGenerator.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, HardwareAccelerated = true, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class NameGeneratorActivity : BaseActivity<NameGeneratorViewModel>
    {
        /// <summary>
        /// Kept as a field so Chip_CheckedChange can reset its previousTotal when the list is
        /// rebuilt.
        /// </summary>
        XamarinRecyclerViewOnScrollListener onScrollListener;
        [BindView(Resource.Id.recyclerView)] MvxRecyclerView recyclerView;
        [BindView(Resource.Id.chipGroup)] ChipGroup chipGroup;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_name_generator);
            // Binding comes after SetContentView so the BindView fields can be found in the
            // inflated layout.
            Cheeseknife.Bind(this);
            SetToolbar(ViewModel?.Type?.Name, true);
            OptimizeRecyclerView(recyclerView);
            var listLayoutManager = new LinearLayoutManager(this);
            // The listener is given the same layout manager that the recycler view gets below, so
            // it works from the manager that lays out this list.
            onScrollListener = new XamarinRecyclerViewOnScrollListener(listLayoutManager, ViewModel.logger);
            onScrollListener.LoadMoreEvent += (object sender, EventArgs e) =>
            {
                // The load-more callback moves to the UI thread before asking for more results.
                RunOnUiThread(() =>
                {
                    ViewModel?.GenerateResults();
                });
            };
            recyclerView.AddOnScrollListener(onScrollListener);
            recyclerView.SetLayoutManager(listLayoutManager);
            // These subscriptions are paired with the removals in OnDestroy; without those
            // removals the view model would keep referencing a destroyed activity.
            ViewModel.ShowAdEvent += ShowAdEvent_Handler;
            ViewModel.SetFiltersEvent += SetFiltersEvent_Handler;
        }
        protected override void OnDestroy()
        {
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;
            ViewModel.SetFiltersEvent -= SetFiltersEvent_Handler;
            base.OnDestroy();
        }

        // Private Methods
        private void SetFiltersEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".SetFiltersEvent_Handler");
            RunOnUiThread(() =>
            {
                try
                {
                    // Both chips are created and added each time this handler runs. A chip is
                    // disabled when the view model has no names of that gender, so it cannot be
                    // selected.
                    Chip male = GetChip("Male"), female = GetChip("Female");
                    chipGroup.AddView(male);
                    chipGroup.AddView(female);
                    if (!ViewModel.allMaleNames.Any())
                        male.Enabled = false;
                    if (!ViewModel.allFemaleNames.Any())
                        female.Enabled = false;
                }
                catch (Exception e)
                {
                    ViewModel.logger.LogError(e, "");
                }
            });
        }
        private Chip GetChip(string text)
        {
            ViewModel.logger.LogTrace(TAG + ".GetChip");
            var chip = (Chip)LayoutInflater.Inflate(Resource.Layout.filter_chip, null, false);
            chip.Text = text;
            chip.Tag = text;
            chip.CheckedChange += Chip_CheckedChange;
            return chip;
        }
        private void Chip_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".Chip_CheckedChange");
            RunOnUiThread(() =>
            {
                try
                {
                    Chip chip = (Chip)sender;
                    string text = chip.Tag.ToString();
                    if (e.IsChecked)
                    {
                        // Checking one chip sets its flag true and the other false. For example,
                        // checking Female gives IsMaleSelected false and IsFemaleSelected true.
                        ViewModel.IsMaleSelected = text == "Male";
                        ViewModel.IsFemaleSelected = text == "Female";
                    }
                    else
                    {
                        // Unchecking clears only the flag of that chip, so with both chips
                        // unchecked both flags end up false.
                        if (text == "Male")
                            ViewModel.IsMaleSelected = false;
                        else if (text == "Female")
                            ViewModel.IsFemaleSelected = false;
                    }
                    // The reset runs in a fixed order: scroll to the top and zero previousTotal so
                    // the listener's load-more count starts over, then clear results, call
                    // RestoreNames and generate a new first batch.
                    recyclerView.ScrollToPosition(0);
                    onScrollListener.previousTotal = 0;
                    ViewModel.Results.Clear();
                    ViewModel.RestoreNames();
                    ViewModel.GenerateResults();
                }
                catch (Exception ex)
                {
                    ViewModel.logger.LogError(ex, "");
                }
            });
        }
        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".ShowAdEvent_Handler");
            RunOnUiThread(() =>
            {
                // When ShowAdIfAvailable returns false, ContinueCommand runs at once; otherwise
                // the command is handed to the FullScreenContentCallback.
                if (!MainApplication.InterstitialAdManager.ShowAdIfAvailable(new FullScreenContentCallback(ViewModel.ContinueCommand)))
                    ViewModel.ContinueCommand.Execute();
            });
        }
    }
}
