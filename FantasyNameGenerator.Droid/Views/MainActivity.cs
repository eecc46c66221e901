/*
 * Hosts the main screen, which is a three-page view pager driven by a bottom navigation bar, along
 * with a banner ad and a store-review prompt. OnCreate binds the views, asks the view model to
 * show the starting pages, and registers the activity as listener for both the nav bar and the
 * pager. For non-pro users it also starts ad consent and loads the banner. A nav selection moves
 * the pager, and the pager's page-selected callback then sets the toolbar title and checks the
 * matching nav item, which keeps both controls in step.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Gms.Ads;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Droid.Common;
using FantasyNameGenerator.Droid.Listeners;
using FantasyNameGenerator.Services;
using AndroidX.CoordinatorLayout.Widget;
using CheeseBind;
using Microsoft.Extensions.Logging;

namespace FantasyNameGenerator.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : BaseActivity<MainViewModel>, NavigationBarView.IOnItemSelectedListener, ViewPager.IOnPageChangeListener
    {
        /// <summary>
        /// Assigned at the end of OnCreate; ProActivity and ThemeActivity use it to recreate or
        /// finish the main screen.
        /// </summary>
        public static MainActivity Instance { get; set; }
        private AdView adView;

        /// <summary>
        /// Swiping is switched off in OnCreate, so pages change only through the bottom navigation.
        /// </summary>
        [BindView(Resource.Id.viewPager_mainactivity)] CustomViewPager viewPager;
        [BindView(Resource.Id.bottom_navigation)] public BottomNavigationView bottomNavigation;
        [BindView(Resource.Id.coordinator_layout)] public CoordinatorLayout coordinatorLayout;
        [BindView(Resource.Id.bannercontainer_mainactivity)] FrameLayout bannerContainer;
        public ConsentManager ConsentManager { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.main_layout);
            Cheeseknife.Bind(this);

            DoubleClickToBack = true;
            // Asks the view model to show the starting pages; the tab fragments name this
            // activity's pager as their host.
            ViewModel.ShowInitialViewModelsCommand.Execute();

            // A limit of three offscreen pages keeps every tab alive, so switching tabs does not
            // rebuild them.
            viewPager.OffscreenPageLimit = 3;
            viewPager.SetPagingEnabled(false);
            viewPager.AddOnPageChangeListener(this);
            bottomNavigation.SetOnItemSelectedListener(this);

            // Pro users get neither a consent request nor a banner, so ConsentManager and adView
            // stay null for them.
            if (!SettingsService.IsProActive)
            {
                ConsentManager = new ConsentManager(this);
                ConsentManager.RequestConsentInfoUpdate();

                SetBannerAd(bannerContainer, ref adView);
            }

            // Set last, so other screens only reach the instance after its views are bound and its
            // listeners wired.
            Instance = this;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Checked on every resume; the date and run-count guard inside RequestReview limits
            // how often the prompt appears.
            RequestReview();
        }

        public bool OnNavigationItemSelected(IMenuItem menuItem)
        {
            // Menu ids map to pages 0, 1 and 2. An unknown id leaves the page unchanged but still
            // returns true, which tells the nav bar to show the item as selected.
            switch (menuItem.ItemId)
            {
                case Resource.Id.action_study:
                    viewPager.SetCurrentItem(0, false);
                    break;
                case Resource.Id.action_words:
                    viewPager.SetCurrentItem(1, false);
                    break;
                case Resource.Id.action_settings:
                    viewPager.SetCurrentItem(2, false);
                    break;
            }

            return true;
        }

        public void OnPageScrollStateChanged(int state) { }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

        /// <summary>
        /// Page order here must match the menu order, because GetItem(position) checks the nav item
        /// at the same index; for example, page 1 checks the second item.
        /// </summary>
        public void OnPageSelected(int position)
        {
            switch (position)
            {
                case 0:
                    SetToolbar(GetString(Resource.String.name_home_label), false);
                    break;

                case 1:
                    SetToolbar(GetString(Resource.String.name_types_label), false);
                    break;

                case 2:
                    SetToolbar(GetString(Resource.String.settings_settings), false);
                    break;
            }

            // Null-conditional calls skip the check when the nav view or its menu is not yet
            // available.
            bottomNavigation?.Menu?.GetItem(position)?.SetChecked(true);
        }

        /// <summary>
        /// Adds the banner to its container before sizing it, attaches a listener, and starts the
        /// load. The new view is written back through the ref parameter, so the caller's field ends
        /// up holding it.
        /// </summary>
        protected void SetBannerAd(FrameLayout bannerContainer, ref AdView adView)
        {
            ViewModel.logger.LogTrace(TAG + ".SetBannerAd");

            adView = new AdView(this);
            adView.AdUnitId = "ca-app-pub-0000000000000000/0000000000";
            bannerContainer.AddView(adView);

            adView.AdSize = AndroidHelper.GetAdSize(this);
            adView.AdListener = new BannerAdListener(adView, this);
            adView.LoadAd(BaseAdManager.GetAdRequest());
        }

        private void RequestReview()
        {
            // At most one prompt a (local) day, and only after more than ten runs.
            if (SettingsService.LastRequestReviewDate.ToLocalTime() < DateTime.Today && SettingsService.AppRunCount > 10)
            {
                // Stored in UTC and compared after ToLocalTime, so the day boundary is local
                // midnight; for example, a prompt at 23:00 allows another at 00:01.
                SettingsService.LastRequestReviewDate = DateTime.UtcNow;
                Plugin.StoreReview.CrossStoreReview.Current.RequestReview(false);
            }
        }
    }
}
