using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;

namespace FantasyNameGenerator.Core.ViewModels
{
    /// <summary>
    /// Screen that shows the privacy policy page; the view loads the page.
    /// </summary>
    public class BrowserViewModel : BaseViewModel
    {
        public BrowserViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService)
            : base(logProvider, navigationService)
        {
        }
    }
}
