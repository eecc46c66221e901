/*
 * Shows the stored favorites of one category, keeps them in step with add, update and delete
 * messages, and lets the user search, filter, reorder and edit them. The category comes from the
 * navigation bundle and must be set before Initialize loads the list. The three message handlers
 * live from ViewCreated to ViewDestroy. Each handler that changes the list rebuilds the tag list
 * through SetAllTags, which calls SortTags, and then raises RefreshAdapterEvent so the view
 * redraws. Tags is what the view shows as filter chips; SearchFilter and HideSearchCommand set it
 * from AllTags.
 */
using FantasyNameGenerator.DataAccess;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace FantasyNameGenerator.Core.ViewModels
{
    public class FavoritesAndroidViewModel : BaseViewModel
    {
        private readonly IFavoriteRepository _favoriteRepository;
        /// <summary>
        /// Tokens are kept so ViewDestroy can drop the same subscriptions that ViewCreated made.
        /// </summary>
        private MvxSubscriptionToken? addFavoriteMessageToken;
        private MvxSubscriptionToken? updateFavoriteMessageToken;
        private MvxSubscriptionToken? deleteFavoriteMessageToken;
        private IMvxAsyncCommand<FavoriteModel>? _showEditItemCommand;
        private IMvxCommand? _showSearchCommand;
        private IMvxCommand? _hideSearchCommand;
        private bool _isSearchVisible;
        private bool _isSearchButtonVisible;

        public Category Category { get; set; }
        public EventHandler? RefreshAdapterEvent { get; set; }
        public MvxObservableCollection<FavoriteModel> Favorites { get; set; } = new();
        public List<string> SelectedTags { get; set; } = new();
        public List<string> AllTags { get; set; } = new();
        public List<string> Tags { get; set; } = new();
        public EventHandler? FocusSearchEvent { get; set; }
        public EventHandler? UpdateFiltersVisibilityEvent { get; set; }
        public EventHandler? ClearSearchTextEvent { get; set; }

        public FavoritesAndroidViewModel(ILoggerFactory logProvider, 
                                          IMvxNavigationService navigationService,
                                          IFavoriteRepository favoriteRepository)
            : base(logProvider, navigationService)
        {
            _favoriteRepository = favoriteRepository;
        }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            // When no "Category" entry is present, Category keeps its default enum value. Parsing
            // ignores case, and a value that names no member makes Enum.Parse throw.
            if (parameters.Data.Any() && parameters.Data.ContainsKey("Category"))
            {
                Category = (Category)Enum.Parse(typeof(Category), parameters.Data["Category"], true);
            }
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Loads only the current Category, so this depends on InitFromBundle having run first;
            // each stored entity is wrapped in a new FavoriteModel.
            Favorites.AddRange((await _favoriteRepository.GetAll(Category)).Select(x => new FavoriteModel(x)));
        }

        public override void ViewCreated()
        {
            base.ViewCreated();
            // Strong references keep these lambdas subscribed even without other holders, which is
            // why ViewDestroy must unsubscribe them.
            addFavoriteMessageToken = messenger.Subscribe<AddFavoriteMessage>((message) =>
            {
                logger.LogTrace(TAG + $".AddFavoriteMessage");
                try
                {
                    // Messages for other categories are ignored, and an Id already in the list is
                    // not added again, so a repeated message adds nothing.
                    if (Category != message.Favorite.Category) { return; }
                    if (Favorites.FirstOrDefault(x => x.Id == message.Favorite.Id) is null)
                    {
                        Favorites.Add(new FavoriteModel(message.Favorite));
                        SetAllTags();
                        RefreshAdapterEvent?.Invoke(this, EventArgs.Empty);
                    }
                }
                catch (Exception e)
                {
                    logger.LogError(e, "");
                }
            }, MvxReference.Strong);
            updateFavoriteMessageToken = messenger.Subscribe<UpdateFavoriteMessage>((message) =>
            {
                logger.LogTrace(TAG + $".UpdateFavoriteMessage");
                try
                {
                    // The existing item is changed in place rather than replaced, so its position
                    // in the list is kept.
                    if (Category != message.Favorite.Category) { return; }
                    var favorite = Favorites.FirstOrDefault(x => x.Id == message.Favorite.Id);
                    if (favorite is not null)
                    {
                        favorite.Name = message.Favorite.Name;
                        favorite.Description = message.Favorite.Description;
                        favorite.SerializedTags = message.Favorite.SerializedTags;
                        SetAllTags();
                        RefreshAdapterEvent?.Invoke(this, EventArgs.Empty);
                    }
                }
                catch (Exception e)
                {
                    logger.LogError(e, "");
                }
            }, MvxReference.Strong);
            deleteFavoriteMessageToken = messenger.Subscribe<DeleteFavoriteMessage>((message) =>
            {
                logger.LogTrace(TAG + $".DeleteFavoriteMessage");
                try
                {
                    if (Category != message.Category) { return; }
                    var favorite = Favorites.FirstOrDefault(x => x.Id == message.Id);
                    if (favorite is not null)
                    {
                        Favorites.Remove(favorite);
                        SetAllTags();
                        RefreshAdapterEvent?.Invoke(this, EventArgs.Empty);
                    }
                }
                catch (Exception e)
                {
                    logger.LogError(e, "");
                }
            }, MvxReference.Strong);
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            messenger.Unsubscribe<AddFavoriteMessage>(addFavoriteMessageToken!);
            messenger.Unsubscribe<UpdateFavoriteMessage>(updateFavoriteMessageToken!);
            messenger.Unsubscribe<DeleteFavoriteMessage>(deleteFavoriteMessageToken!);
            base.ViewDestroy(viewFinishing);
        }

        public void SearchFilter(string value)
        {
            logger.LogTrace(TAG + $".SearchFilter", value);
            // An empty query restores the full list. Otherwise both sides go through
            // RemovePolishChars and are matched with string.Contains, which is ordinal and
            // case-sensitive. For example, "elf" matches "Woodelf" but not "Elf".
            if (string.IsNullOrEmpty(value)) { Tags = AllTags; }
            else { Tags = AllTags.Where(x => x.ToString().RemovePolishChars().Contains(value.RemovePolishChars())).ToList(); }
            UpdateFiltersVisibilityEvent?.Invoke(this, EventArgs.Empty);
        }

        public IMvxAsyncCommand<FavoriteModel> ShowEditItemCommand => _showEditItemCommand
            ?? (_showEditItemCommand = new MvxAsyncCommand<FavoriteModel>(async (favorite) =>
            {
                logger.LogTrace(TAG + $".ShowEditItemCommand");
                await NavigationService.Navigate<FavoritesEditViewModel, FavoriteEntity>(favorite);
            }));

        public IMvxCommand ShowSearchCommand => _showSearchCommand
            ?? (_showSearchCommand = new MvxCommand(() =>
            {
                logger.LogTrace(TAG + $".ShowSearchCommand");
                IsSearchVisible = true;
                FocusSearchEvent?.Invoke(this, EventArgs.Empty);
            }));

        public IMvxCommand HideSearchCommand => _hideSearchCommand
            ?? (_hideSearchCommand = new MvxCommand(() =>
            {
                logger.LogTrace(TAG + $".HideSearchCommand");
                IsSearchVisible = false;
                HideKeyboardEvent?.Invoke(this, EventArgs.Empty);
                // Resets the chip list the same way an empty search does, so hiding search also
                // drops any text filter.
                Tags = AllTags;
                UpdateFiltersVisibilityEvent?.Invoke(this, EventArgs.Empty);
                ClearSearchTextEvent?.Invoke(this, EventArgs.Empty);
            }));

        public bool IsSearchVisible { get => _isSearchVisible; set => SetProperty(ref _isSearchVisible, value); }
        public bool IsSearchButtonVisible { get => _isSearchButtonVisible; set => SetProperty(ref _isSearchButtonVisible, value); }

        public void UpdateCategory()
        {
            logger.LogTrace(TAG + $".UpdateCategory");
            // FavoritesViewModel listens for this message and stores the category, which its
            // AddName then uses.
            messenger.Publish(new UpdateCategoryMessage(this, this.Category));
        }

        public void SetAllTags()
        {
            try
            {
                // Rebuilds the distinct tag names from every favorite; Contains on the growing
                // list is what keeps duplicates out.
                AllTags.Clear();
                foreach (var favorite in Favorites)
                {
                    favorite.Tags.Where(x => !AllTags.Contains(x.ToString())).ToList()
                        .ForEach(tag =>
                        {
                            AllTags.Add(tag.ToString());
                        });
                }
                // The search button is shown only when at least one tag exists.
                IsSearchButtonVisible = AllTags.Any();
                SortTags();
            }
            catch (Exception e)
            {
                logger.LogError(e, "");
            }
        }

        public async Task Filter()
        {
            logger.LogTrace(TAG + $".Filter");
            try
            {
                await _favoriteRepository.GetAll(Category);
                // These are deferred queries, so each use below reads SelectedTags again. Tags
                // match in OR fashion within a group and in AND fashion across the two groups.
                // With Male, Elf and Dwarf selected, an item shows only if it has Elf or Dwarf and
                // also has Male. With nothing selected, every item shows.
                var genderTags = SelectedTags.Where(x => x == "Male" || x == "Female");
                var otherTags = SelectedTags.Where(x => x != "Male" && x != "Female");
                foreach (var item in Favorites)
                {
                    if (otherTags.Any() && !genderTags.Any())
                    {
                        item.IsVisible = item.Tags.Any(x => otherTags.Contains(x.Name));
                    }
                    else if (!otherTags.Any() && genderTags.Any())
                    {
                        item.IsVisible = item.Tags.Any(x => genderTags.Contains(x.Name));
                    }
                    else if (otherTags.Any() && genderTags.Any())
                    {
                        item.IsVisible = item.Tags.Any(x => otherTags.Contains(x.Name))
                            && item.Tags.Any(x => genderTags.Contains(x.Name));
                    }
                    else
                    {
                        item.IsVisible = true;
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "");
            }
        }

        public async Task UpdateFavoritePosition()
        {
            logger.LogTrace(TAG + $".UpdateFavoritePosition");
            try
            {
                // Rewrites the category's stored favorites from the collection in its current
                // order; all fields are copied into new entities.
                await _favoriteRepository.DeleteAll(this.Category);
                await _favoriteRepository.Add(Favorites.Select(x => new FavoriteEntity(
                    x.Id,
                    x.Name,
                    x.Category,
                    x.Type,
                    x.SerializedTags,
                    x.Description)).ToList());
            }
            catch (Exception e)
            {
                logger.LogError(e, "");
            }
        }

        public void SortTags()
        {
            logger.LogTrace(TAG + $".SortTags");
            try
            {
                // Sorts alphabetically, then moves Female and then Male to the front, so both end
                // first with Male leading. For example, [Elf, Female, Male, Dwarf] becomes [Dwarf,
                // Elf, Female, Male], then [Female, Dwarf, Elf, Male], then [Male, Female, Dwarf,
                // Elf].
                AllTags = AllTags.OrderBy(x => x).ToList();
                var female = AllTags.FirstOrDefault(x => x == "Female");
                if (female is not null)
                {
                    AllTags.Remove(female);
                    AllTags.Insert(0, female);
                }
                var male = AllTags.FirstOrDefault(x => x == "Male");
                if (male is not null)
                {
                    AllTags.Remove(male);
                    AllTags.Insert(0, male);
                }

                // Tags now points at the same list instance as AllTags.
                Tags = AllTags;
            }
            catch (Exception e)
            {
                logger.LogError(e, "");
            }
        }
    }
}
