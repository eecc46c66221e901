/*
 * Gates entry to the main screen behind an explicit privacy-policy confirmation. A bound boolean
 * records the user's choice, and one command opens the policy in the browser view model. The other
 * command refuses to continue, with a toast, until the flag is set. It then stores the
 * confirmation in settings and navigates to the main view model with the back stack cleared.
 */
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace FantasyNameGenerator.Core.ViewModels
{
    public class PrivacyViewModel : BaseViewModel
    {
        private IMvxAsyncCommand _showPrivacyPolicyCommand;
        private IMvxAsyncCommand _continueCommand;
        private bool _isPrivacyPolicyConfirmed;

        public PrivacyViewModel(
            ILoggerFactory logProvider,
            IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        /// <summary>
        /// Commands are created on first access through ??= and then reused, so every binding gets
        /// the same instance.
        /// </summary>
        public IMvxAsyncCommand ShowPrivacyPolicyCommand => _showPrivacyPolicyCommand ??= new MvxAsyncCommand(async () =>
        {
            logger.LogTrace($"{TAG}.{nameof(ShowPrivacyPolicyCommand)}");

            await NavigationService.Navigate<BrowserViewModel>();
        });

        public IMvxAsyncCommand ContinueCommand => _continueCommand ??= new MvxAsyncCommand(async () =>
        {
            logger.LogTrace($"{TAG}.{nameof(ContinueCommand)}");

            if (!IsPrivacyPolicyConfirmed)
            {
                popupService.ShowToast("Approve the privacy policy to continue");

                return;
            }

            // Stored before navigating, so the update screen's Continue sends later launches
            // straight to the main view model instead of back to this screen.
            SettingsService.IsPrivacyConfirmed = true;
            await NavigationService.Navigate<MainViewModel>(Constants.ClearBackStackBundle);
        });

        public bool IsPrivacyPolicyConfirmed
        {
            get => _isPrivacyPolicyConfirmed;
            set => SetProperty(ref _isPrivacyPolicyConfirmed, value);
        }
    }
}
