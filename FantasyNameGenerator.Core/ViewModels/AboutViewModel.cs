/*
 * Exposes the app version to the about screen by reading it from the helper service inherited from
 * the base view model; the constructor only forwards its dependencies.
 */
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;

namespace FantasyNameGenerator.Core.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        #region Constructors

        public AboutViewModel(ILoggerFactory logProvider,
                             IMvxNavigationService navigationService) :
            base(logProvider, navigationService)
        {

        }
        public string Version
        {
            get
            {
                return helperService.VersionName;
            }
        }
        #endregion
    }
}
