/*
 * Hosts the favorites screen and tracks the category that the list view last published through
 * UpdateCategoryMessage. AddName then opens the add screen for that category.
 */
using FantasyNameGenerator.Models.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace FantasyNameGenerator.Core.ViewModels
{
    public class FavoritesViewModel : BaseViewModel
    {
        private MvxSubscriptionToken? updateCategoryMessageToken;

        public FavoritesViewModel(ILoggerFactory logProvider, 
                                    IMvxNavigationService navigationService)
            : base(logProvider, navigationService)
        {
        }

        public Category Category { get; set; }

        public override void ViewCreated()
        {
            base.ViewCreated();
            // Each message overwrites Category, so the latest category wins; before any message
            // arrives, it holds the enum's default.
            updateCategoryMessageToken = messenger.Subscribe<UpdateCategoryMessage>((message) =>
            {
                this.Category = message.Category;
            });
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            messenger.Unsubscribe<UpdateCategoryMessage>(updateCategoryMessageToken!);
            base.ViewDestroy(viewFinishing);
        }

        public async Task AddName()
        {
            logger.LogTrace(TAG + $".AddName");
            // Passes the current category wrapped in an EnumParameter.
            await NavigationService.Navigate<FavoritesAddViewModel, EnumParameter>(new(this.Category));
        }
    }
}
