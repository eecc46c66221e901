/*
 * Runs the theme store, where a ViewPager2 shows one page per theme with a tab layout as its
 * position indicator, and a single button below applies or buys the theme on screen. Setup waits
 * for the view model to check which themes are available, then builds the adapter, registers a
 * page callback, and opens on the theme saved in settings. Each page change updates SelectedTheme
 * along with the button's visibility and label. A tap either starts a purchase on a background
 * task and reports the result as a toast, or saves the theme and restarts the main activity.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using FantasyNameGenerator.Core.ViewModels.Main.Settings;
using FantasyNameGenerator.Droid.Adapters;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Services;
using Google.Android.Material.Tabs;
using AndroidX.ViewPager2.Widget;
using CheeseBind;
using Microsoft.Extensions.Logging;
using ViewPager2 = AndroidX.ViewPager2.Widget.ViewPager2;

namespace FantasyNameGenerator.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class ThemeActivity : BaseActivity<ThemeViewModel>, TabLayoutMediator.ITabConfigurationStrategy
    {
        private ThemeViewPagerAdapter adapter;

        [BindView(Resource.Id.viewPager_mainactivity)] ViewPager2 viewPager;
        [BindView(Resource.Id.tabLayout_themeactivity)] TabLayout tabLayout;
        [BindView(Resource.Id.select_button_text_view)] TextView buttonText;

        /// <summary>
        /// Holds the theme on the page currently shown; PageChanged sets it and the button handler
        /// reads it.
        /// </summary>
        public ThemeModel SelectedTheme { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.theme_layout);
            Cheeseknife.Bind(this);

            SetToolbar("Theme store", true);
            
            // The async lambda lets the availability check finish before the adapter is built, so
            // each page is created with its theme's checked IsAvailable state.
            RunOnUiThread(async () =>
            {
                await ViewModel.CheckThemeAvailability();

                adapter = new ThemeViewPagerAdapter(this, ViewModel.Themes);
                viewPager.Adapter = adapter;
                // Registered before SetCurrentItem, so the jump to the saved theme can report
                // through PageChanged.
                viewPager.RegisterOnPageChangeCallback(new PageChangeCallback(this));
                // Finds the index of the theme saved in settings and jumps there without
                // animation.
                viewPager.SetCurrentItem(ViewModel.Themes.IndexOf(ViewModel.Themes.FirstOrDefault(x => x.Theme == SettingsService.SelectedTheme)), false);
                // The mediator links tabs to pages, and because OnConfigureTab leaves every tab
                // blank, the tabs serve only as position markers.
                new TabLayoutMediator(tabLayout, viewPager, this).Attach();
            });
        }

        /// <summary>
        /// Called from PageChangeCallback with the pager index, which is also the index into
        /// ViewModel.Themes because the adapter was built from that list.
        /// </summary>
        public void PageChanged(int position)
        {
            ViewModel.logger.LogTrace(TAG + ".PageChanged", position);

            RunOnUiThread(() =>
            {
                SelectedTheme = ViewModel.Themes[position];
                // Hides the button on the page of the theme already in use, for example right
                // after opening, and shows it on every other page.
                ViewModel.IsButtonVisible = !(SettingsService.SelectedTheme == SelectedTheme.Theme);
                buttonText.Text = SelectedTheme.IsAvailable ? "SELECT THEME" : "PURCHASE THEME";
            });
        }

        public void OnConfigureTab(TabLayout.Tab tab, int position) { }

        [CheeseBind.OnClick(Resource.Id.select_button_layout)]
        private void SelectButton_Click(object sender, EventArgs e)
        {
            ViewModel.logger.LogTrace(TAG + ".SelectButton_Click");

            // Purchase theme
            if (!SelectedTheme.IsAvailable)
            {
                Task.Run(async () =>
                {
                    var purchaseResult = await ViewModel.billingService.PurchaseItem(SelectedTheme.ProductID);
                    ViewModel.logger.LogTrace(TAG + ".PurchaseItem", purchaseResult.ToString());

                    switch (purchaseResult)
                    {
                        // Each result maps to one toast, and a result not listed here shows
                        // nothing.
                        case Models.Enums.PurchaseResult.Purchased:
                            ViewModel.popupService.ShowToast("Payment confirmed. Thank You.", true);
                            // Marking the theme available and relabelling the button sends the
                            // next tap down the select path. The label change is posted to the UI
                            // thread because this code runs on the task's thread.
                            SelectedTheme.IsAvailable = true;
                            RunOnUiThread(() => buttonText.Text = "SELECT THEME");
                            break;

                        case Models.Enums.PurchaseResult.BillingUnavailable:
                            ViewModel.popupService.ShowToast("Payments appear to be unavailable, please try again later.", true);
                            break;

                        case Models.Enums.PurchaseResult.UserCancelled:
                            ViewModel.popupService.ShowToast("The purchase has been cancelled.", true);
                            break;

                        case Models.Enums.PurchaseResult.AppStoreUnavailable:
                            ViewModel.popupService.ShowToast("Currently, the app store appears to be unavailable. Please try again later.", true);
                            break;

                        case Models.Enums.PurchaseResult.PaymentNotAllowed:
                            ViewModel.popupService.ShowToast("Payment does not appear to be enabled, please try again.", true);
                            break;

                        case Models.Enums.PurchaseResult.PaymentInvalid:
                            ViewModel.popupService.ShowToast("Your payment appears to be invalid, please try again.", true);
                            break;

                        case Models.Enums.PurchaseResult.ServiceUnavailable:
                            ViewModel.popupService.ShowToast("Connection error, please try again.", true);
                            break;

                        case Models.Enums.PurchaseResult.GeneralError:
                            ViewModel.popupService.ShowToast("Unknown error, please try again.", true);
                            break;
                    }
                });
                return;
            }
            
            // Select theme
            if (SelectedTheme.IsAvailable)
            {
                // Reached only when the theme on screen is available, because the purchase path
                // has already returned.
                SetTheme();
            }
        }

        private void SetTheme()
        {
            ViewModel.logger.LogTrace(TAG + ".SetTheme");

            // Saves the choice, builds the intent, then closes this screen and the existing main
            // activity before starting a fresh one, so the main screen is rebuilt after the
            // setting changes.
            SettingsService.SelectedTheme = SelectedTheme.Theme;
            var intent = new Intent(ApplicationContext, typeof(MainActivity));

            Finish();
            MainActivity.Instance.Finish();
            StartActivity(intent);
        }

        /// <summary>
        /// Forwards ViewPager2 page selections to the owning activity. A nested subclass is used
        /// because ViewPager2 takes an abstract callback class rather than an interface.
        /// </summary>
        private class PageChangeCallback : ViewPager2.OnPageChangeCallback
        {
            private readonly ThemeActivity _activity;

            public PageChangeCallback(ThemeActivity activity)
            {
                _activity = activity;
            }

            public override void OnPageSelected(int position)
            {
                base.OnPageSelected(position);
                _activity.PageChanged(position);
            }
        }
    }
}
