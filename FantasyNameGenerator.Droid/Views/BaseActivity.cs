/*
 * Shared base for the app's MvvmCross activities. It applies the saved theme and transition
 * animations, initializes the MAUI platform helpers and prefetches an interstitial ad on each
 * resume. It also provides toolbar setup, keyboard hiding, recycler tuning, menu icon tinting and
 * an optional press-back-twice-to-exit mode. The helpers log through BaseViewModel, so they expect
 * ViewModel to be a BaseViewModel; otherwise the property is null.
 */
using Android.App;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using FantasyNameGenerator.Core.ViewModels;
using FantasyNameGenerator.Droid.Common;
using Google.Android.Material.AppBar;
using Microsoft.Extensions.Logging;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using R = FantasyNameGenerator.Droid.Resource;
using FantasyNameGenerator.Services;
using Microsoft.Maui.ApplicationModel;
using Platform = Microsoft.Maui.ApplicationModel.Platform;

namespace FantasyNameGenerator.Droid.Views;

/// <summary>
/// <see cref="MvxActivity"/> base implementation
/// </summary>
public abstract class BaseActivity<T> : MvxActivity<T> where T : class, IMvxViewModel
{
    /// <summary>
    /// The as cast yields null when ViewModel is of another type.
    /// </summary>
    public BaseViewModel BaseViewModel => ViewModel as BaseViewModel;
    /// <summary>
    /// When true, a back press goes through DoubleClickToClose instead of the default back
    /// handling.
    /// </summary>
    public bool DoubleClickToBack { get; set; }
    public string TAG => GetType().Name;
    
    /// <summary>
    /// Set by the first back press and reset two seconds later by a background task.
    /// </summary>
    private bool _doubleBackToExitPressedOnce;

    protected override void OnCreate(Bundle? bundle)
    {
        // The theme is applied before base.OnCreate so the style is in place before any layout is
        // inflated.
        AndroidHelper.SetTheme(this);
        
        OverridePendingTransition(Resource.Animation.animation_enter, Resource.Animation.animation_leave);
        
        base.OnCreate(bundle);

        // Platform.Init gives MAUI helpers such as Platform.CurrentActivity, which Extensions.ToPx
        // reads, access to this activity.
        Platform.Init(this, bundle);
    }

    protected override void OnResume()
    {
        base.OnResume();
        // Runs on every resume, so returning to any activity asks the interstitial manager to
        // fetch an ad.
        MainApplication.InterstitialAdManager.FetchAd();
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        BaseViewModel.logger.LogTrace(TAG + ".OnOptionsItemSelected", item.ItemId.ToString());
        
        // The toolbar's up arrow arrives as Android.Resource.Id.Home and is handled like the back
        // button, so it also honours DoubleClickToBack.
        if (item.ItemId == Android.Resource.Id.Home)
        {
            OnBackPressed();

            return true;
        }

        return base.OnOptionsItemSelected(item);
    }
    
    public override void OnBackPressed()
    {
        if (DoubleClickToBack)
        {
            DoubleClickToClose();
        }
        else
        {
            base.OnBackPressed();
        }
    }

    public override void Finish()
    {
        base.Finish();

        // The transition is set again after Finish so closing uses the same animation pair.
        OverridePendingTransition(Resource.Animation.animation_enter, Resource.Animation.animation_leave);
    }

    public void HideSoftKeyboard()
    {
        BaseViewModel.logger.LogTrace(TAG + ".HideSoftKeyboard");
        
        // Without a focused view there is no window token to pass to the input manager.
        if (CurrentFocus == null)
        {
            return;
        }

        var inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
        inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
        CurrentFocus.ClearFocus();
    }

    public void SetToolbar(string title, bool isArrowVisible = false)
    {
        BaseViewModel.logger.LogTrace(TAG + ".SetToolbar");
        
        try
        {
            // The layout must contain a MaterialToolbar with this id; if it is absent, the method
            // does nothing.
            var toolbar = FindViewById<MaterialToolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                this.SetSupportActionBar(toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(isArrowVisible);

                var color = new Color(ContextCompat.GetColor(this, Resource.Color.colorTextDark));
                
                // API 29 (Q) and later take a BlendModeColorFilter; older versions use the
                // PorterDuff overload.
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                {
                    toolbar.NavigationIcon?.SetColorFilter(new BlendModeColorFilter(color, BlendMode.SrcAtop));
                    toolbar.OverflowIcon?.SetColorFilter(new BlendModeColorFilter(color, BlendMode.SrcAtop));
                }
                else
                {
                    //noinspection deprecation
                    toolbar.NavigationIcon?.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
                    //noinspection deprecation
                    toolbar.OverflowIcon?.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
                }

                // The action bar's own title is hidden, and the text goes to the view model's
                // Title instead.
                SupportActionBar.SetDisplayShowTitleEnabled(false);
                BaseViewModel.Title = title;
            }
        }
        catch (Exception e)
        {
            // A failure part way through leaves the toolbar partly configured and logs only the
            // message.
            BaseViewModel.logger.LogError(e.Message);
        }
    }
    
    protected void OptimizeRecyclerView(RecyclerView recyclerView)
    {
        BaseViewModel.logger.LogTrace(TAG + ".OptimizeRecyclerView");
        
        try
        {
            // A fixed size lets the list skip relayout when item contents change, and 20
            // off-screen rows are cached before recycling.
            recyclerView.HasFixedSize = true;
            recyclerView.SetItemViewCacheSize(20);
            recyclerView.SetLayoutManager(new SpeedyLinearLayoutManager(
                this, 
                LinearLayoutManager.Vertical,
                false));
        }
        catch (Exception e)
        {
            BaseViewModel.logger.LogError(e, e.Message);
        }
    }
    
    protected void UpdateMenuItemColor(IMenuItem menuItem, Color color)
    {
        BaseViewModel.logger.LogTrace(TAG + ".UpdateMenuItemColor");
        
        try
        {
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                // A null menuItem skips the call, while an item without an icon throws, which the
                // catch below logs.
                menuItem?.Icon.SetColorFilter(new BlendModeColorFilter(color, BlendMode.SrcAtop));
            }
            else
            {
                menuItem?.Icon.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
            }
        }
        catch (Exception e)
        {
            BaseViewModel.logger.LogError(e, e.Message);
        }
    }

    void DoubleClickToClose()
    {
        BaseViewModel.logger.LogTrace(TAG + ".DoubleClickToClose");
        
        // A second press inside the window finishes the activity directly instead of calling the
        // base back handling.
        if (_doubleBackToExitPressedOnce)
        {
            Finish();
            return;
        }

        _doubleBackToExitPressedOnce = true;
        Android.Widget.Toast.MakeText(this, "Press back again to exit", Android.Widget.ToastLength.Short).Show();
        // The reset runs off the UI thread after 2000 ms. Presses at 0 s and 1.5 s close the
        // activity, while presses at 0 s and 2.5 s show the toast again.
        Task.Run(async () =>
        {
            await Task.Delay(2000);
            _doubleBackToExitPressedOnce = false;
        });
    }

    /// <summary>
    /// Opens the Mobile Ads ad inspector on the UI thread with no listener.
    /// </summary>
    private void Toolbar_LongClick(object sender, View.LongClickEventArgs e)
    {
        RunOnUiThread(() =>
        {
            MobileAds.OpenAdInspector(ApplicationContext, null);
        });
    }
}
