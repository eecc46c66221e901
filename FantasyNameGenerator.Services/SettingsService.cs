using FantasyNameGenerator.Models.Enums;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace FantasyNameGenerator.Services
{
    /// <summary>
    /// Static wrapper over CrossSettings.Current. Nothing is cached, so every get and set goes
    /// straight to the platform settings store.
    /// </summary>
    public static class SettingsService
    {
        #region Properties

        /// <summary>
        /// These key strings are what is stored on the device. Changing one orphans the saved
        /// value, and the property falls back to its default.
        /// </summary>
        static readonly string IS_PRIVACY_CONFIRMED = "edd5e3e3ff76";
        static readonly string CURRENT_VERSION = "d888c12d6b20";
        static readonly string LAST_INTERSTITIAL_DISPLAY_DATE = "9aadc721ca65";
        static readonly string IS_SYSTEM_TAGS_SELECTED = "43ca16cbd0d4";
        static readonly string IS_CUSTOM_TAGS_SELECTED = "16eaa4c77f4f";
        static readonly string IS_PRO_ACTIVE = "c32917c81908";
        static readonly string NPA = "ba4e20ba8994";
        static readonly string APP_RUN_COUNT = "5789bdca399f";
        static readonly string LAST_REQUEST_REVIEW_DATE = "e77b4309cb50";
        static readonly string IS_CONSENT_GRANTED = "1f64c6427511";
        static readonly string SELECTED_THEME = "b01a900408f4";
        static readonly string UPDATE_INFO = "00001";
        static readonly string IS_PURCHASE_VALIDATED = "8a3c4ebc4c32";
        static readonly string REFUNDED_ORDERS = "85bebee87fc7";
        
        /// <summary>
        /// Gets the App settings
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        /// <summary>
        /// Until it is first set, this reads false.
        /// </summary>
        public static bool IsPurchaseValidated
        {
            get => AppSettings.GetValueOrDefault(IS_PURCHASE_VALIDATED, false);
            set => AppSettings.AddOrUpdateValue(IS_PURCHASE_VALIDATED, value);
        }

        /// <summary>
        /// Gets or sets the is privacy confirmed value
        /// The app only asks this once and saved it into settings
        /// </summary>
        public static bool IsPrivacyConfirmed
        {
            get => AppSettings.GetValueOrDefault(IS_PRIVACY_CONFIRMED, false);
            set => AppSettings.AddOrUpdateValue(IS_PRIVACY_CONFIRMED, value);
        }

        /// <summary>
        /// Gets or sets the last interstitial display date
        /// </summary>
        public static DateTime LastInterstitialDisplayDate
        {
            // DateTime.MinValue is returned until a date is stored, so any elapsed-time check sees
            // it as very long ago.
            get => AppSettings.GetValueOrDefault(LAST_INTERSTITIAL_DISPLAY_DATE, DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(LAST_INTERSTITIAL_DISPLAY_DATE, value);
        }

        /// <summary>
        /// Gets or sets the last request review date
        /// </summary>
        public static DateTime LastRequestReviewDate
        {
            get => AppSettings.GetValueOrDefault(LAST_REQUEST_REVIEW_DATE, DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(LAST_REQUEST_REVIEW_DATE, value);
        }

        /// <summary>
        /// Gets or sets the last init version
        /// This is using for running where to run the code after an update
        /// </summary>
        public static int CurrentVersion
        {
            // Reads 0 until a version is first saved, so a fresh install looks older than any real
            // version.
            get => AppSettings.GetValueOrDefault(CURRENT_VERSION, 0);
            set => AppSettings.AddOrUpdateValue(CURRENT_VERSION, value);
        }

        /// <summary>
        /// Gets or sets the App run count
        /// </summary>
        public static long AppRunCount
        {
            // The 0L literal picks the long overload, matching the long the setter writes.
            get => AppSettings.GetValueOrDefault(APP_RUN_COUNT, 0L);
            set => AppSettings.AddOrUpdateValue(APP_RUN_COUNT, value);
        }

        /// <summary>
        /// 0 = Show personalized ads, 1 = Show non-personalized ads
        /// </summary>
        public static string Npa
        {
            // Until a value is stored, this reads "1", so non-personalized ads are the default.
            get => AppSettings.GetValueOrDefault(NPA, "1");
            set => AppSettings.AddOrUpdateValue(NPA, value);
        }

        /// <summary>
        /// Is system tags selected
        /// When a user pin the tags he went to be there in the first page, independently of his choice
        /// </summary>
        public static bool IsSystemTagsSelected
        {
            // Defaults to true, so system tags start out selected.
            get => AppSettings.GetValueOrDefault(IS_SYSTEM_TAGS_SELECTED, true);
            set => AppSettings.AddOrUpdateValue(IS_SYSTEM_TAGS_SELECTED, value);
        }

        /// <summary>
        /// Is custom tags selected
        /// When a user pin the tags he went to be there in the first page, independently of his choice
        /// </summary>
        public static bool IsCustomTagsSelected
        {
            // Defaults to true, so custom tags start out selected.
            get => AppSettings.GetValueOrDefault(IS_CUSTOM_TAGS_SELECTED, true);
            set => AppSettings.AddOrUpdateValue(IS_CUSTOM_TAGS_SELECTED, value);
        }

        /// <summary>
        /// Is pro mode activated
        /// </summary>
        public static bool IsProActive
        {
            get => AppSettings.GetValueOrDefault(IS_PRO_ACTIVE, false);
            set => AppSettings.AddOrUpdateValue(IS_PRO_ACTIVE, value);
        }

        /// <summary>
        /// Is consent granted
        /// </summary>
        public static bool IsConsentGranted
        {
            get => AppSettings.GetValueOrDefault(IS_CONSENT_GRANTED, false);
            set => AppSettings.AddOrUpdateValue(IS_CONSENT_GRANTED, value);
        }

        /// <summary>
        /// Is update info displayed
        /// </summary>
        public static bool IsUpdateInfoDisplayed
        {
            get => AppSettings.GetValueOrDefault(UPDATE_INFO, false);
            set => AppSettings.AddOrUpdateValue(UPDATE_INFO, value);
        }

        /// <summary>
        /// Gets or sets the selected theme
        /// </summary>
        public static Theme SelectedTheme
        {
            // Stored as an int. An unknown number still casts to Theme without error, and an unset
            // value maps to the Theme member equal to 0.
            get => (Theme)AppSettings.GetValueOrDefault(SELECTED_THEME, 0);
            set => AppSettings.AddOrUpdateValue(SELECTED_THEME, (int)value);
        }

        /// <summary>
        /// Gets or sets the refunded orders ids
        /// </summary>
        public static List<string> RefundedOrders
        {
            // Each read deserializes a new list, so changes to the returned list are lost unless
            // it is assigned back. An unset key yields an empty list. Assigning null stores
            // "null", after which reads return null.
            get => JsonConvert.DeserializeObject<List<string>>(AppSettings.GetValueOrDefault(REFUNDED_ORDERS, "[]"));
            set => AppSettings.AddOrUpdateValue(REFUNDED_ORDERS, JsonConvert.SerializeObject(value));
        }

        #endregion
    }
}
