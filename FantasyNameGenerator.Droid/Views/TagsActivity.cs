/*
 * Displays tags from TagsViewModel as Material chips and passes user actions back to the view
 * model. The chip group is rebuilt from ViewModel.Tags whenever the view model raises
 * RefreshTagsEvent. Each chip carries its tag serialized as JSON in its Tag property, which the
 * click, check and close handlers deserialize to learn which tag was touched. In manage mode a
 * chip click opens the tag for editing; otherwise checking a chip toggles its selection. The close
 * icon deletes custom tags, and the toolbar offers search and filter.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CheeseBind;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Droid.Views;
using FantasyNameGenerator.Models;
using Google.Android.Material.Chip;
using Google.Android.Material.FloatingActionButton;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;

using Chip = Google.Android.Material.Chip.Chip;

namespace FantasyNameGenerator.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class TagsActivity : BaseActivity<TagsViewModel>, View.IOnClickListener
    {
        #region Bindings

        [BindView(Resource.Id.chipGroup)]
        ChipGroup chipGroup;

        [BindView(Resource.Id.floatingActionButton)]
        FloatingActionButton floatingActionButton;

        #endregion

        /// <summary>
        /// Assigned only when the options menu is created, so it can still be null when OnDestroy
        /// runs.
        /// </summary>
        public AndroidX.AppCompat.Widget.SearchView searchView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_tags);

            Cheeseknife.Bind(this);

            SetToolbar("Tags", true);

            // Both subscriptions are removed again in OnDestroy, so the view model and button stop
            // calling into a destroyed activity.
            ViewModel.RefreshTagsEvent += RefreshTagsEvent_Handler;
            floatingActionButton.Click += FloatingActionButton_Click;
        }
        protected override void OnDestroy()
        {
            if (searchView != null && !searchView.Iconified)
            {
                searchView.Iconified = true;
            }

            ViewModel.RefreshTagsEvent -= RefreshTagsEvent_Handler;
            floatingActionButton.Click -= FloatingActionButton_Click;

            base.OnDestroy();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            ViewModel.logger.LogTrace(TAG + ".OnCreateOptionsMenu");

            try
            {
                MenuInflater.Inflate(Resource.Menu.tags_menu, menu);

                UpdateMenuItemColor(menu.FindItem(Resource.Id.action_filter), Color.White);
                var searchItem = menu.FindItem(Resource.Id.action_search);
                // ActionView is typed as a plain View, so JavaCast converts the underlying Java
                // object to the AppCompat SearchView binding.
                searchView = searchItem.ActionView.JavaCast<AndroidX.AppCompat.Widget.SearchView>();
                // Every text change re-runs the view model search with the full current query
                // text.
                searchView.QueryTextChange += SearchView_QueryTextChange;
            }
            catch (Exception ex)
            {
                ViewModel.logger.LogError(ex, "");
            }

            // Menu setup failures are only logged; the base result still decides whether the menu
            // is shown.
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            ViewModel.logger.LogTrace(TAG + ".OnOptionsItemSelected", item.ItemId.ToString());

            if (item.ItemId == Resource.Id.action_filter)
            {
                ViewModel.ShowFilterOptions();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private async void SearchView_QueryTextChange(object sender, AndroidX.AppCompat.Widget.SearchView.QueryTextChangeEventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".SearchView_QueryTextChange");
            await ViewModel.SearchItems(e.NewText);
        }

        private void RefreshTagsEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".RefreshTagsEvent_Handler");

            // Views may only be changed on the UI thread. Clearing the group first means each
            // refresh replaces the whole chip list rather than appending to it.
            RunOnUiThread(() =>
            {
                try
                {
                    chipGroup.RemoveAllViews();

                    foreach (var tag in ViewModel.Tags)
                    {
                        Chip chip = GetChip(tag);
                        chipGroup.AddView(chip);
                    }
                }
                catch (Exception ex)
                {
                    ViewModel.logger.LogError(ex, "");
                }
            });
        }

        private Chip GetChip(TagEntity tag)
        {
            ViewModel.logger.LogTrace(TAG + ".GetChip");

            // The chip is inflated without a parent so the caller can add it to the chip group
            // itself.
            var chip = (Chip)LayoutInflater.Inflate(Resource.Layout.item_tag, null, false);

            chip.Text = tag.Name;

            // The whole tag is stored as JSON so the handlers can recover its Id and other fields
            // from the chip alone.
            chip.Tag = JsonConvert.SerializeObject(tag);
            // Only custom tags show the close icon, so only they can reach OnClick and be deleted,
            // even though every chip gets the listener.
            chip.CloseIconEnabled = tag.IsCustomTag;
            chip.SetOnCloseIconClickListener(this);

            // In manage mode chips act as plain buttons that open the tag for editing. Otherwise
            // each chip reflects, and toggles, membership in SelectedTags matched by Id.
            if (ViewModel.IsManageTags)
            {
                chip.Checkable = false;
                chip.Click += Chip_Click;
            }
            else
            {
                // Checked is set before CheckedChange is subscribed, so restoring the initial
                // state does not call ChangeTagSelection.
                chip.Checked = ViewModel.SelectedTags.Any(x => x.Id == tag.Id);
                chip.CheckedChange += Chip_CheckedChange;
            }

            return chip;
        }

        private void Chip_Click(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".Chip_Click");

            try
            {
                var chip = (Chip)sender;
                var tag = JsonConvert.DeserializeObject<TagEntity>(chip.Tag.ToString());
                ViewModel.EditTag(tag);
            }
            catch (Exception ex)
            {
                ViewModel.logger.LogError(ex, "");
            }
        }

        private async void Chip_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".Chip_CheckedChange");

            try
            {
                var chip = (Chip)sender;
                var tag = JsonConvert.DeserializeObject<TagEntity>(chip.Tag.ToString());
                // Only the Id and the new checked state are passed on; the view model keeps the
                // selection list.
                await ViewModel.ChangeTagSelection(tag.Id, e.IsChecked);
            }
            catch (Exception ex)
            {
                ViewModel.logger.LogError(ex, "");
            }
        }

        private void FloatingActionButton_Click(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".FloatingActionButton_Click");
            ViewModel.AddNewTag();
        }

        /// <summary>
        /// Receives close-icon taps from every chip, because the activity registers itself as each
        /// chip's close listener.
        /// </summary>
        public void OnClick(View v)
        {
            ViewModel.logger.LogTrace(TAG + ".OnClick");

            try
            {
                var chip = (Chip)v;
                var tag = JsonConvert.DeserializeObject<TagEntity>(chip.Tag.ToString());
                ViewModel.DeleteTag(tag);
            }
            catch (Exception ex)
            {
                ViewModel.logger.LogError(ex, "");
            }
        }
    }
}
