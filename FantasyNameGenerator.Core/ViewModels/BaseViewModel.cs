using Acr.UserDialogs;
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace FantasyNameGenerator.Core.ViewModels
{
    /// <summary>
    /// Base of every view model: the app's services, toasts, copying, the ad gate and the refunded
    /// orders download.
    /// </summary>
    public abstract class BaseViewModel : MvxNavigationViewModel
    {
        private static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private string _title;

        public readonly ILogger logger;
        public readonly IPopupService popupService;
        public readonly IHelperService helperService;
        public readonly IMvxMessenger messenger;
        public readonly IUserDialogs loaderService;
        public readonly IBillingService billingService;

        public string TAG => GetType().Name;

        public string Title { get => _title; set => SetProperty(ref _title, value); }

        /// <summary>
        /// Raised by TryShowAd; the view shows a full-screen ad and runs ContinueCommand once it is
        /// over or when none is available.
        /// </summary>
        public EventHandler? ShowAdEvent { get; set; }
        public EventHandler? RestartAppEvent { get; set; }
        public EventHandler? HideKeyboardEvent { get; set; }

        protected BaseViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService)
            : base(logProvider, navigationService)
        {
            logger = logProvider.CreateLogger(TAG);
            popupService = Mvx.IoCProvider.Resolve<IPopupService>();
            helperService = Mvx.IoCProvider.Resolve<IHelperService>();
            messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            billingService = Mvx.IoCProvider.Resolve<IBillingService>();
            loaderService = UserDialogs.Instance;
        }

        public void ShowToast(string message, bool isLong = false)
        {
            popupService.ShowToast(message, isLong);
        }

        public void ShowConnectionErrorPopup()
        {
            popupService.ShowPopup("No connection", "Check your internet connection and try again.", "OK", () => { });
        }

        public void CopyName(string name)
        {
            logger.LogTrace(TAG + ".CopyName");
            if (helperService.CopyText(name))
            {
                ShowToast("Copied to clipboard");
            }
        }

        /// <summary>
        /// A full-screen ad may be shown: never for PRO, and not within INTERSTITIAL_INTERVAL of the
        /// last one. The Android ad managers ask the same.
        /// </summary>
        public static bool IsFullScreenAdAllowed =>
            !SettingsService.IsProActive
            && DateTime.UtcNow - SettingsService.LastInterstitialDisplayDate >= Constants.INTERSTITIAL_INTERVAL;

        /// <summary>
        /// True when a view was asked to show a full-screen ad: only when one is allowed and a view
        /// listens.
        /// </summary>
        public bool TryShowAd()
        {
            if (!IsFullScreenAdAllowed || ShowAdEvent == null)
            {
                return false;
            }

            ShowAdEvent.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// The refunded order ids published on the app's site; empty when they cannot be had.
        /// </summary>
        protected async Task<List<string>> GetRefundedOrders()
        {
            try
            {
                var json = await httpClient.GetStringAsync(Constants.RefundedOrdersUrl);
                return JsonConvert.DeserializeObject<List<string>>(json) ?? new List<string>();
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, TAG + ".GetRefundedOrders");
                return new List<string>();
            }
        }
    }

    public abstract class BaseViewModel<T> : BaseViewModel, IMvxViewModel<T>
    {
        protected BaseViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService)
            : base(logProvider, navigationService)
        {
        }

        public void Prepare(T parameter)
        {
            SpecificPrepare(parameter);
        }

        public abstract void SpecificPrepare(T parameter);
    }
}
