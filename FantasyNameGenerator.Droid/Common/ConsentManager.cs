using Android.App;
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;
using MvvmCross;
using Xamarin.Google.UserMesssagingPlatform;

namespace FantasyNameGenerator.Droid.Common
{
    /// <summary>
    /// Gathers the user's ad consent with Google's User Messaging Platform and stores the outcome
    /// in SettingsService (IsConsentGranted, and Npa for the ad requests).
    /// </summary>
    public class ConsentManager : Java.Lang.Object,
        IConsentInformationOnConsentInfoUpdateSuccessListener,
        IConsentInformationOnConsentInfoUpdateFailureListener,
        IConsentFormOnConsentFormDismissedListener
    {
        private readonly Activity _activity;
        private readonly IConsentInformation _consentInformation;
        private readonly ILogger _logger;

        public ConsentManager(Activity activity)
        {
            _activity = activity;
            _consentInformation = UserMessagingPlatform.GetConsentInformation(activity);
            _logger = Mvx.IoCProvider.Resolve<ILoggerFactory>().CreateLogger(GetType().Name);
        }

        public void RequestConsentInfoUpdate()
        {
            var parameters = new ConsentRequestParameters.Builder().Build();
            // This object is both the success and the failure listener, so exactly one of the two
            // methods below follows.
            _consentInformation.RequestConsentInfoUpdate(_activity, parameters, this, this);
        }

        public void OnConsentInfoUpdateSuccess()
        {
            // UMP calls the dismissed listener once the form closes, or at once when no form is
            // needed, so consent is stored on this path too.
            UserMessagingPlatform.LoadAndShowConsentFormIfRequired(_activity, this);
        }

        public void OnConsentInfoUpdateFailure(FormError formError)
        {
            _logger.LogWarning($"ConsentManager.OnConsentInfoUpdateFailure: {formError.Message}");
            // Consent is still stored after a failed update, from what the SDK already holds.
            StoreConsent();
        }

        public void OnConsentFormDismissed(FormError formError)
        {
            StoreConsent();
        }

        private void StoreConsent()
        {
            SettingsService.IsConsentGranted = _consentInformation.CanRequestAds();
            // Npa is "1" whenever ads may not be requested, "0" otherwise.
            SettingsService.Npa = SettingsService.IsConsentGranted ? "0" : "1";
        }
    }
}
