/*
 * Edits the name, description and tags of one favorite and saves it. SpecificPrepare copies the
 * passed favorite into a separate entity, so nothing changes elsewhere until a save succeeds. Tags
 * are shown as one comma-joined string, rebuilt each time the view appears. Saving checks the
 * name, may show an ad, and then writes through the repository. After a successful write it
 * broadcasts an UpdateFavoriteMessage so list views can apply the change.
 */
using FantasyNameGenerator.DataAccess;
using FantasyNameGenerator.Models;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Newtonsoft.Json;

namespace FantasyNameGenerator.Core.ViewModels
{
    public class FavoritesEditViewModel : BaseViewModel<FavoriteEntity>
    {
        private readonly IFavoriteRepository _favoriteRepository;
        private FavoriteEntity favoriteModel;
        private string? _name;
        private string? _description;
        private string? _tags;

        public List<TagEntity> SelectedTags { get; set; } = new();

        public FavoritesEditViewModel(ILoggerFactory logProvider, 
                                        IMvxNavigationService navigationService,
                                        IFavoriteRepository favoriteRepository)
            : base(logProvider, navigationService)
        {
            _favoriteRepository = favoriteRepository;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            RefreshTags();
        }

        public override void SpecificPrepare(FavoriteEntity favorite)
        {
            logger.LogTrace(TAG + $".SpecificPrepare");
            try
            {
                // Works on a copy, so the caller's object is left untouched if the user leaves
                // without saving.
                this.favoriteModel = new FavoriteEntity(
                    favorite.Id,
                    favorite.Name,
                    favorite.Category,
                    favorite.Type,
                    favorite.SerializedTags,
                    favorite.Description);
                Name = favoriteModel.Name;
                Description = favoriteModel.Description;
                this.SelectedTags.AddRange(favoriteModel.Tags);
            }
            catch (Exception e)
            {
                logger.LogError(e, "");
            }
        }

        private void RefreshTags()
        {
            logger.LogTrace(TAG + $".RefreshTags");
            try
            {
                // Joins the tags sorted by Name; each item's text comes from TagEntity's ToString.
                Tags = string.Join(", ", SelectedTags.OrderBy(x => x.Name));
            }
            catch (Exception e)
            {
                logger.LogError(e, "");
            }
        }

        public IMvxAsyncCommand AddTagsCommand
        {
            get
            {
                _addTagsCommand ??= new MvxAsyncCommand(async () =>
                {
                    logger.LogTrace(TAG + $".AddTagsCommand");
                    // Passes this list object itself, and ViewAppeared rebuilds the Tags text on
                    // return.
                    await NavigationService.Navigate<TagsViewModel, List<TagEntity>>(this.SelectedTags);
                });
                return _addTagsCommand;
            }
        }
        private IMvxAsyncCommand? _addTagsCommand;

        public IMvxCommand SaveCommand
        {
            get
            {
                _saveCommand ??= new MvxCommand(() =>
                {
                    logger.LogTrace(TAG + $".SaveCommand");
                    try
                    {
                        if (String.IsNullOrEmpty(Name)) { ShowToast("The name cannot be empty."); return; }
                        // ContinueCommand runs here only when TryShowAd returns false; when it
                        // returns true, nothing more happens in this command.
                        if (!TryShowAd()) { ContinueCommand.Execute(); }
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, "");
                    }

                });
                return _saveCommand;
            }
        }
        private IMvxCommand? _saveCommand;

        public IMvxAsyncCommand ContinueCommand
        {
            get
            {
                _continueCommand ??= new MvxAsyncCommand(async () =>
                {
                    logger.LogTrace(TAG + $".ContinueCommand");
                    try
                    {
                        favoriteModel.Name = Name;
                        favoriteModel.Description = Description;
                        // Tags are stored as JSON text in SerializedTags, built from the current
                        // selection.
                        favoriteModel.SerializedTags = JsonConvert.SerializeObject(SelectedTags);
                        // The broadcast and the success toast happen only when Update reports
                        // true.
                        if (await _favoriteRepository.Update(favoriteModel))
                        {
                            messenger.Publish(new UpdateFavoriteMessage(this, favoriteModel));
                            ShowToast("Changes have been updated");
                        }
                        else
                        {
                            ShowToast("Error");
                        }
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, "");
                    }
                    // Sits outside the try, so the loader is hidden after success, failure or an
                    // exception.
                    loaderService.HideLoading();
                });
                return _continueCommand;
            }
        }
        private IMvxAsyncCommand? _continueCommand;

        public string? Name { get => _name; set => SetProperty(ref _name, value); }
        public string? Description { get => _description; set => SetProperty(ref _description, value); }
        public string? Tags { get => _tags; set => SetProperty(ref _tags, value); }
    }
}
