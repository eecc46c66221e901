using FantasyNameGenerator.DataAccess;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace FantasyNameGenerator.Core.ViewModels
{
    /// <summary>
    /// Adds a name typed by hand to the favourites of the category passed in and publishes
    /// AddFavoriteMessage so open lists show it.
    /// </summary>
    public class FavoritesAddViewModel : BaseViewModel<EnumParameter>
    {
        private readonly IFavoriteRepository _favoriteRepository;
        private Category category;
        private string? _name;
        private string? _description;
        private string? _tags;

        public List<TagEntity> SelectedTags { get; set; } = new();

        public FavoritesAddViewModel(ILoggerFactory logProvider,
                                     IMvxNavigationService navigationService,
                                     IFavoriteRepository favoriteRepository)
            : base(logProvider, navigationService)
        {
            _favoriteRepository = favoriteRepository;
        }

        public override void SpecificPrepare(EnumParameter parameter)
        {
            logger.LogTrace(TAG + $".SpecificPrepare");
            // The category passed in decides which category's favourites the name is saved under.
            category = (Category)parameter.Value;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Shows the tags picked on the tags screen, which receives this same SelectedTags list.
            Tags = string.Join(", ", SelectedTags.OrderBy(x => x.Name));
        }

        private IMvxAsyncCommand? _addTagsCommand;
        public IMvxAsyncCommand AddTagsCommand => _addTagsCommand ??= new MvxAsyncCommand(async () =>
        {
            logger.LogTrace(TAG + $".AddTagsCommand");
            await NavigationService.Navigate<TagsViewModel, List<TagEntity>>(SelectedTags);
        });

        private IMvxCommand? _saveCommand;
        public IMvxCommand SaveCommand => _saveCommand ??= new MvxCommand(() =>
        {
            logger.LogTrace(TAG + $".SaveCommand");
            // Only null or empty stops here: a name of spaces only is saved.
            if (String.IsNullOrEmpty(Name)) { ShowToast("The name cannot be empty."); return; }
            // When no ad is shown, the save runs at once; otherwise it is left to what follows the
            // ad.
            if (!TryShowAd()) { ContinueCommand.Execute(); }
        });

        private IMvxAsyncCommand? _continueCommand;
        public IMvxAsyncCommand ContinueCommand => _continueCommand ??= new MvxAsyncCommand(async () =>
        {
            logger.LogTrace(TAG + $".ContinueCommand");
            try
            {
                // Nothing on this screen picks a type, so the name is stored as a Random one.
                var favorite = new FavoriteEntity(Name, category, Models.Enums.Type.Random, SelectedTags) { Description = Description };
                // A false result shows a plain error and publishes nothing, so open lists stay
                // unchanged.
                if (await _favoriteRepository.Add(favorite))
                {
                    messenger.Publish(new AddFavoriteMessage(this, favorite));
                    ShowToast("The name has been added");
                }
                else
                {
                    ShowToast("Error");
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, with no toast, and are not rethrown.
                logger.LogError(e, "");
            }
            // Runs on every path, success, false result or exception, since the catch does not
            // rethrow.
            loaderService.HideLoading();
        });

        public string? Name { get => _name; set => SetProperty(ref _name, value); }
        public string? Description { get => _description; set => SetProperty(ref _description, value); }
        public string? Tags { get => _tags; set => SetProperty(ref _tags, value); }
    }
}
