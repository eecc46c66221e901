/*
 * Hosts the app's root screen. A command opens the home, favorites and settings screens together,
 * and on creation a connection error popup is shown to non-PRO users who have no connection.
 */
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FantasyNameGenerator.Core.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        #region Properties

        public IMvxAsyncCommand ShowInitialViewModelsCommand { get; }

        #endregion

        #region Constructors

        public MainViewModel(ILoggerFactory logProvider,
                             IMvxNavigationService navigationService) :
            base(logProvider, navigationService)
        {
            ShowInitialViewModelsCommand = new MvxAsyncCommand(ShowInitialViewModels);
        }
        #endregion

        public override void ViewCreated()
        {
            base.ViewCreated();

            // PRO users skip the connectivity check entirely.
            if (! Services.SettingsService.IsProActive && !helperService.IsConnected)
            {
                ShowConnectionErrorPopup();
            }
        }

        #region Function
        /// <summary>
        /// Each Navigate call starts while the list is being built, so the three screens open
        /// concurrently. The returned task finishes once all three have finished.
        /// </summary>
        private Task ShowInitialViewModels()
        {
            logger.LogTrace(TAG + ".ShowInitialViewModels");

            List<Task> list = new List<Task>()
            {
                NavigationService.Navigate<HomeViewModel>(),
                NavigationService.Navigate<FavoritesViewModel>(),
                NavigationService.Navigate<SettingsViewModel>()
            };

            return Task.WhenAll(list);
        }

        #endregion
    }
}
