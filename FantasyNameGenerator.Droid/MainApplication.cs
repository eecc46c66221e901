/*
 * Application entry point that starts MvvmCross through Setup and App. It then sets up the icon
 * fonts, the dialog library and Mobile Ads, and creates the two ad managers. The managers are held
 * in static properties so activities can reach them. The class also acts as the Mobile Ads
 * initialization listener, whose completion callback does nothing.
 */
using Android.App;
using Android.Gms.Ads;
using Android.Gms.Ads.Initialization;
using Android.Runtime;
using FantasyNameGenerator.Core;
using FantasyNameGenerator.Droid.Common;
using MvvmCross.Platforms.Android.Views;
using Console = System.Console;
using Debug = System.Diagnostics.Debug;

namespace FantasyNameGenerator.Droid
{
    [Application]
    public class MainApplication : MvxAndroidApplication<Setup, App>, IOnInitializationCompleteListener
    {
        public static AppOpenAdManager AppOpenAdManager { get; set; }
        public static InterstitialAdManager InterstitialAdManager { get; set; }

        public MainApplication()
        {
        }

        /// <summary>
        /// Xamarin uses this constructor when it creates the managed peer for an existing Java
        /// object.
        /// </summary>
        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override async void OnCreate()
        {
            base.OnCreate();

            JoanZapata.XamarinIconify.Iconify
                .With(new JoanZapata.XamarinIconify.Fonts.FontAwesomeModule());

            Acr.UserDialogs.UserDialogs.Init(this);

            // Passing this as the listener means OnInitializationComplete runs when setup ends;
            // the managers below are created without waiting for it.
            MobileAds.Initialize(this, this);

            // Android runs Application.OnCreate before any activity starts, so these exist before
            // BaseActivity.OnResume uses InterstitialAdManager.
            AppOpenAdManager = new AppOpenAdManager(this);
            InterstitialAdManager = new InterstitialAdManager(this);
        }

        public void OnInitializationComplete(IInitializationStatus p0)
        {
        }
    }
}
