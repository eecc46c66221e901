/*
 * One page of a favorites pager: a recycler list of favorites with drag-to-reorder, a search box,
 * and a group of tag chips that filter the list. Checking or unchecking a chip edits
 * ViewModel.SelectedTags, awaits Filter and refreshes the adapter, while each search edit calls
 * SearchFilter. On RefreshAdapterEvent the list is refreshed, and UpdateFilterChips drops
 * selections for tags that no longer exist and rebuilds the chip group in ViewModel.Tags order,
 * reusing existing chips. Subscriptions made in OnCreateView are removed in OnDestroyView, and
 * visibility changes either refresh the category or dismiss the snackbar.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CheeseBind;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Droid.Adapters;
using FantasyNameGenerator.Droid.Common;
using FantasyNameGenerator.Models;
using Google.Android.Material.Chip;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace FantasyNameGenerator.Droid.Views
{
    [Register("FantasyNameGenerator.Droid.Views.FragmentViewPagerItem")]
    public class ViewPagerItemFragment : BaseFragment<FavoritesAndroidViewModel>, IOnStartDragListener
    {
        /// <summary>
        /// Created in OnCreateView and used by OnStartDrag, so drags can only start once the view
        /// exists.
        /// </summary>
        ItemTouchHelper itemTouchHelper;
        FavoriteRecyclerViewAdapter adapter;
        [BindView(Resource.Id.recyclerView)] RecyclerView recyclerView;
        [BindView(Resource.Id.chipGroup)] ChipGroup chipGroup;
        [BindView(Resource.Id.searchEditText)] EditText searchEditText;
        protected override int FragmentId => Resource.Layout.fragment_viewpager_item;

        // Public Methods
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The bound fields are used right after this call, so they must already be bound when
            // the base returns.
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // This fragment is passed for both constructor arguments; as the IOnStartDragListener,
            // its OnStartDrag starts item drags.
            adapter = new FavoriteRecyclerViewAdapter(this, this);
            // HasStableIds is set before SetAdapter, because RecyclerView refuses this change once
            // the adapter has observers.
            adapter.HasStableIds = true;
            recyclerView.SetAdapter(adapter);
            recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            // The touch helper routes its gestures through a callback built on the adapter.
            SimpleItemTouchHelperCallback callback = new SimpleItemTouchHelperCallback(adapter);
            itemTouchHelper = new ItemTouchHelper(callback);
            itemTouchHelper.AttachToRecyclerView(recyclerView);
            // Chips are built here only when favorites exist; otherwise the group stays empty
            // until UpdateFilterChips fills it on a refresh.
            if (ViewModel.Favorites.Any())
                AddFilterChips();
            ViewModel.RefreshAdapterEvent += RefreshAdapterEvent_Handler;
            ViewModel.FocusSearchEvent += FocusSearchEvent_Handler;
            ViewModel.UpdateFiltersVisibilityEvent += UpdateFiltersVisibilityEvent_Handler;
            ViewModel.ClearSearchTextEvent += ClearSearchTextEvent_Handler;
            searchEditText.AfterTextChanged += SearchEditText_AfterTextChanged;
            return view;
        }
        private void SearchEditText_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".SearchEditText_AfterTextChanged");
            // Each text change reruns the search filter with the full current text.
            ViewModel.SearchFilter(searchEditText.Text);
        }
        public override void OnDestroyView()
        {
            ViewModel.RefreshAdapterEvent -= RefreshAdapterEvent_Handler;
            ViewModel.FocusSearchEvent -= FocusSearchEvent_Handler;
            ViewModel.UpdateFiltersVisibilityEvent -= UpdateFiltersVisibilityEvent_Handler;
            ViewModel.ClearSearchTextEvent -= ClearSearchTextEvent_Handler;
            searchEditText.AfterTextChanged -= SearchEditText_AfterTextChanged;
            base.OnDestroyView();
        }
        public void OnStartDrag(RecyclerView.ViewHolder viewHolder)
        {
            ViewModel.logger.LogTrace(TAG + ".OnStartDrag");
            itemTouchHelper.StartDrag(viewHolder);
        }
        public async Task UpdateFilterChips()
        {
            ViewModel.logger.LogTrace(TAG + ".UpdateFilterChips");
            try
            {
                // The current chips are copied to a list first, because the group is emptied and
                // refilled below and these chips may be reused.
                var chips = new System.Collections.Generic.List<Chip>();
                for (int i = 0; i < chipGroup.ChildCount; i++)
                {
                    chips.Add((Chip)chipGroup.GetChildAt(i));
                }
                // A chip whose tag is missing from AllTags has its tag removed from SelectedTags.
                // For example, chips A and B with AllTags {A} drop B, and the list is filtered
                // once after the loop even if several tags go.
                bool needsFiltering = false;
                foreach (var chip in chips)
                {
                    string tag = chip.Tag.ToString();
                    if (!ViewModel.AllTags.Any(y => y == tag))
                    {
                        ViewModel.SelectedTags.Remove(tag);
                        needsFiltering = true;
                    }
                }
                if (needsFiltering)
                {
                    await ViewModel.Filter();
                    adapter.NotifyDataSetChanged();
                }
                // The group is rebuilt in Tags order. An existing chip with matching text is
                // reused, keeping its checked state and handler, and any other tag gets a new
                // chip.
                chipGroup.RemoveAllViews();
                ViewModel.Tags.ForEach(x =>
                {
                    var chip = chips.FirstOrDefault(y => y.Text == x);
                    chipGroup.AddView(chip ?? GetChip(x));
                });
            }
            catch (Exception e)
            {
                ViewModel.logger.LogError(e, "");
            }
        }
        public override bool UserVisibleHint
        {
            get => base.UserVisibleHint;
            set
            {
                base.UserVisibleHint = value;
                // When the page becomes visible the category is updated, and when it is hidden the
                // snackbar is dismissed. Each branch logs its own exception so nothing escapes the
                // property setter.
                if (value)
                {
                    try
                    {
                        ViewModel.UpdateCategory();
                    }
                    catch (Exception e)
                    {
                        ViewModel.logger.LogError(e, "");
                    }
                }
                else
                {
                    try
                    {
                        ViewModel.popupService.DismissSnackBar(); // Dismiss the Snackbar when the view is not visible
                    }
                    catch (Exception e)
                    {
                        ViewModel.logger.LogError(e, "");
                    }
                }
            }
        }

        // Private Methods
        private void AddFilterChips()
        {
            ViewModel.logger.LogTrace(TAG + ".AddFilterChips");
            // Tags is read only after SetAllTags has run, and one chip is created per entry, in
            // that order.
            ViewModel.SetAllTags();
            ViewModel.Tags.ForEach(x =>
            {
                chipGroup.AddView(GetChip(x));
            });
        }
        private void RefreshAdapterEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".RefreshAdapterEvent_Handler");
            // The list is refreshed before the chips are reconciled. UpdateFilterChips has its own
            // catch, so this try mostly covers NotifyDataSetChanged.
            Activity.RunOnUiThread(async () =>
            {
                try
                {
                    adapter.NotifyDataSetChanged(); // Refreshes the list with the new values
                    await UpdateFilterChips();
                }
                catch (Exception e)
                {
                    ViewModel.logger.LogError(e, "");
                }
            });
        }
        private void UpdateFiltersVisibilityEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".UpdateFiltersVisibilityEvent_Handler");
            Activity.RunOnUiThread(() =>
            {
                try
                {
                    // Chips are never removed here, only hidden with Gone when their text is not
                    // in Tags. They keep their checked state and reappear once their tag is back
                    // in Tags.
                    var chips = new System.Collections.Generic.List<Chip>();
                    for (int i = 0; i < chipGroup.ChildCount; i++)
                    {
                        chips.Add((Chip)chipGroup.GetChildAt(i));
                    }
                    chips.ForEach(chip =>
                    {
                        chip.Visibility = ViewModel.Tags.Contains(chip.Text) ? ViewStates.Visible : ViewStates.Gone;
                    });
                }
                catch (Exception ex)
                {
                    ViewModel.logger.LogError(ex, "");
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
        /// <summary>
        /// This is an async void event handler that nobody awaits, so this try/catch is the only
        /// place its exceptions are handled.
        /// </summary>
        private async void Chip_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".Chip_CheckedChange");
            try
            {
                Chip chip = (Chip)sender;
                string text = chip.Tag.ToString();
                // SelectedTags follows the chip: checking adds its tag and unchecking removes it,
                // then the list is filtered and redrawn.
                if (e.IsChecked)
                    ViewModel.SelectedTags.Add(text);
                else
                    ViewModel.SelectedTags.Remove(text);
                await ViewModel.Filter();
                adapter.NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                ViewModel.logger.LogError(ex, "");
            }
        }
        private void FocusSearchEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".FocusSearchEvent_Handler");
            Activity.RunOnUiThread(() =>
            {
                // Focus comes first, then the cursor moves to the end, and only then is the
                // keyboard shown with the Forced flag.
                var keyboard = (InputMethodManager)Activity.GetSystemService(global::Android.Content.Context.InputMethodService);
                searchEditText.RequestFocus();
                searchEditText.SetSelection(searchEditText.Text.Length); // Sets the cursor at the end of the text
                keyboard.ShowSoftInput(searchEditText, ShowFlags.Forced); // Shows the keyboard
            });
        }
        private void ClearSearchTextEvent_Handler(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".ClearSearchTextEvent_Handler");
            Activity.RunOnUiThread(() =>
            {
                // Setting the text to empty raises AfterTextChanged, which reruns SearchFilter
                // with the empty text.
                searchEditText.Text = string.Empty;
            });
        }
    }
}
