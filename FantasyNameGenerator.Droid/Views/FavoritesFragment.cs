/*
 * Favourites tab of the main screen, holding a nested pager of six category pages and a button
 * that asks the view model to add a name. The inner pager is built lazily when the host marks this
 * fragment visible through UserVisibleHint. Each page is a ViewPagerItemFragment bound to a
 * FavoritesAndroidViewModel whose request bundle names its category, and bundles and pages are
 * matched by index.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.ViewPager.Widget;
using CheeseBind;
using FantasyNameGenerator.Core.ViewModels;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Tabs;
using Microsoft.Extensions.Logging;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;

namespace FantasyNameGenerator.Droid.Views
{
    /// <summary>
    /// The presentation attributes place this fragment as a tab in the host's tab layout and pager,
    /// one keyed by host view model type and one by host activity type.
    /// </summary>
    [Register("FavoritesFragment")]
    [MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tabLayout_themeactivity, ViewPagerResourceId = Resource.Id.viewPager_mainactivity, ActivityHostViewModelType = typeof(MainViewModel))]
    [MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tabLayout_themeactivity, ViewPagerResourceId = Resource.Id.viewPager_mainactivity, FragmentHostViewType = typeof(MainActivity))]
    public class FavoritesFragment : BaseFragment<FavoritesViewModel>
    {
        /// <summary>
        /// One bundle per category, each holding the enum name under the "Category" key; indexes 0
        /// to 5 follow the tab order Ancient, Fantasy, Items, Place, Real, Other.
        /// </summary>
        private readonly List<MvxBundle> _bundles = new() {
                    new MvxBundle(new Dictionary<string, string>
                    {
                        {"Category", Models.Enums.Category.Ancient.ToString()}
                    }),
                    new MvxBundle(new Dictionary<string, string>
                    {
                        {"Category", Models.Enums.Category.Fantasy.ToString()}
                    }),
                    new MvxBundle(new Dictionary<string, string>
                    {
                        {"Category", Models.Enums.Category.Items.ToString()}
                    }),
                    new MvxBundle(new Dictionary<string, string>
                    {
                        {"Category", Models.Enums.Category.Place.ToString()}
                    }),
                    new MvxBundle(new Dictionary<string, string>
                    {
                        {"Category", Models.Enums.Category.Real.ToString()}
                    }),
                    new MvxBundle(new Dictionary<string, string>
                    {
                        {"Category", Models.Enums.Category.Other.ToString()}
                    })
                };

        [BindView(Resource.Id.viewPager)]
        private ViewPager viewPager;

        [BindView(Resource.Id.tabLayout)]
        private TabLayout tabLayout;

        [BindView(Resource.Id.floatingActionButton)]
        private FloatingActionButton floatingActionButton;

        protected override int FragmentId => Resource.Layout.layout_fragment_favorites;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            floatingActionButton.Click += FloatingActionButton_Click;
        }

        public override void OnDestroyView()
        {
            // Must come before base.OnDestroyView, whose Cheeseknife reset clears the bound button
            // field.
            floatingActionButton.Click -= FloatingActionButton_Click;

            base.OnDestroyView();
        }

        public override bool UserVisibleHint
        {
            get { return base.UserVisibleHint; }
            set
            {
                base.UserVisibleHint = value;

                // Only becoming visible builds the pager; hiding the tab leaves it in place.
                if (value)
                {
                    InitViewPager();
                }
            }
        }

        private async void FloatingActionButton_Click(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace($"{TAG}.FloatingActionButton_Click");

            // Adding a name is left to the view model.
            await ViewModel.AddName();
        }

        private void InitViewPager()
        {
            ViewModel.logger.LogTrace($"{TAG}.InitViewPager");

            Activity.RunOnUiThread(() =>
            {
                try
                {
                    // Repeated visibility changes reuse the existing adapter and its pages rather
                    // than building new ones.
                    if (viewPager.Adapter != null)
                        return;

                    // Pages use ChildFragmentManager because they are nested in this fragment;
                    // each entry gives a tab title, a fragment tag, the page type and a request
                    // built from the matching bundle.
                    viewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(Activity, ChildFragmentManager, new List<MvxViewPagerFragmentInfo>
                    {
                        new MvxViewPagerFragmentInfo("Ancient Names", "AncientNamesTag", typeof(ViewPagerItemFragment), new MvxViewModelRequest<FavoritesAndroidViewModel>(_bundles[0], null)),
                        new MvxViewPagerFragmentInfo("Fantasy Names", "FantasyNamesTag", typeof(ViewPagerItemFragment), new MvxViewModelRequest<FavoritesAndroidViewModel>(_bundles[1], null)),
                        new MvxViewPagerFragmentInfo("Items & Weapon", "ItemsNamesTag", typeof(ViewPagerItemFragment), new MvxViewModelRequest<FavoritesAndroidViewModel>(_bundles[2], null)),
                        new MvxViewPagerFragmentInfo("Place Names", "PlaceNamesTag", typeof(ViewPagerItemFragment), new MvxViewModelRequest<FavoritesAndroidViewModel>(_bundles[3], null)),
                        new MvxViewPagerFragmentInfo("Real Names", "RealNamesTag", typeof(ViewPagerItemFragment), new MvxViewModelRequest<FavoritesAndroidViewModel>(_bundles[4], null)),
                        new MvxViewPagerFragmentInfo("Other Names", "OtherNamesTag", typeof(ViewPagerItemFragment), new MvxViewModelRequest<FavoritesAndroidViewModel>(_bundles[5], null))
                    });
                    // With six pages the farthest page is five away, so a limit of 6 keeps every
                    // created page alive instead of rebuilding it on swipes.
                    viewPager.OffscreenPageLimit = 6;

                    // The second argument lets the tabs refresh when the adapter's content
                    // changes.
                    tabLayout.SetupWithViewPager(viewPager, true);
                }
                catch (Exception ex)
                {
                    // Any failure during setup is only logged, with an empty message.
                    ViewModel.logger.LogError(ex, "");
                }
            });
        }
    }
}
