/*
 * Shows a growing list of place-style names for one category and type, and lets the user toggle
 * each one as a favorite. SpecificPrepare parses the navigation parameter before the view appears.
 * ViewCreated then loads favorites and name data on a background task, shuffles the data and hands
 * it out in pages through GenerateResults. allValues and values share the same ResultModel
 * objects. Toggling a favorite writes to the repository, keeps the local favorites list in step
 * and publishes a message for other screens.
 */
using Acr.UserDialogs;
using FantasyNameGenerator.DataAccess;
using FantasyNameGenerator.Services;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FantasyNameGenerator.Core.ViewModels
{
    public class PlaceGeneratorViewModel : BaseViewModel<string>
    {
        #region Field

        private readonly IFavoriteRepository _favoriteRepository;
        private readonly IDataRepository _dataRepository;
        private readonly ITagRepository _tagRepository;

        /// <summary>
        /// Set by SpecificPrepare from the navigation JSON; it keeps its default value if parsing
        /// fails.
        /// </summary>
        private Models.Enums.Category category;
        public TypeEntity Type { get; set; }

        /// <summary>
        /// Every loaded result. When values runs out, it is used to refill values, minus the
        /// current favorites.
        /// </summary>
        public List<ResultModel> allValues = new List<ResultModel>();
        /// <summary>
        /// Queue of results not yet shown. GenerateResults takes from the front and removes what it
        /// takes.
        /// </summary>
        public List<ResultModel> values = new List<ResultModel>();
        /// <summary>
        /// Local copy of the stored favorites for this category. It filters refills and is updated
        /// by ContinueCommand.
        /// </summary>
        private List<FavoriteEntity> favorites;

        /// <summary>
        /// Written by SelectResultCommand and read by ContinueCommand whenever that runs.
        /// </summary>
        private ResultModel selectedResult;

        #region Commands

        private IMvxCommand<ResultModel> _selectResultCommand;
        private IMvxAsyncCommand _continueCommand;
        private IMvxAsyncCommand<ResultModel> _copyResultCommand;
        #endregion

        #region Properties

        private MvxObservableCollection<BaseResultModel> _results = new MvxObservableCollection<BaseResultModel>();

        #endregion
        #endregion

        #region Constructors

        public PlaceGeneratorViewModel(ILoggerFactory logProvider,
                                       IMvxNavigationService navigationService,
                                       IFavoriteRepository favoriteRepository,
                                       IDataRepository dataRepository,
                                       ITagRepository tagRepository) :
            base(logProvider, navigationService)
        {
            _favoriteRepository = favoriteRepository;
            _dataRepository = dataRepository;
            _tagRepository = tagRepository;
        }

        #endregion

        #region Init
        public override void ViewCreated()
        {
            base.ViewCreated();

            InitData();
        }

        public void InitData()
        {
            logger.LogTrace(TAG + ".InitData");

            // Runs off the calling thread. The loader stays visible for the whole load because
            // both awaits and GenerateResults sit inside the using block.
            Task.Run(async () =>
            {
                using (loaderService.Loading("Loading data..."))
                {
                    favorites = await _favoriteRepository.GetAll(category);

                    var data = await _dataRepository.Get(category, Type.Type);

                    // Ordering by a fresh Guid per item shuffles the data. values then gets a
                    // second, independent shuffle of the same objects.
                    foreach (var value in data.Values.OrderBy(x => Guid.NewGuid()))
                    {
                        allValues.Add(new ResultModel(value));
                    }

                    this.values = allValues.OrderBy(x => Guid.NewGuid()).ToList();

                    GenerateResults();
                }
            });
        }

        /// <summary>
        /// Expects JSON with Category and Type keys, as sent by the type and home screens. On any
        /// parse error it only logs, so a field not yet assigned keeps its prior value.
        /// </summary>
        public override void SpecificPrepare(string parameter)
        {
            logger.LogTrace(TAG + ".SpecificPrepare");
            try
            {
                var jObject = JsonConvert.DeserializeObject<JObject>(parameter);

                category = jObject["Category"].ToObject<Models.Enums.Category>();
                Type = jObject["Type"].ToObject<TypeEntity>();
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "");
            }
        }

        public void GenerateResults()
        {
            logger.LogTrace(TAG + ".GenerateResults");
            try
            {
                // When every queued result has been shown, allValues is narrowed to names that are
                // not current favorites and reshuffled. The queue is then refilled from it, so
                // favorited names are not offered again.
                if (!values.Any())
                {
                    allValues = allValues.Where(x => !favorites.Any(y => x.Name == y.Name)).OrderBy(x => Guid.NewGuid()).ToList();
                    values.AddRange(allValues);
                }

                List<BaseResultModel> generateList = new List<BaseResultModel>();

                // Takes up to 5 x 20 = 100 results per call. With 30 left in values, all 30 are
                // taken, and the remaining iterations find the queue empty and add nothing.
                for (int j = 0; j < 5; j++)
                {
                    for (int i = 0; i < 20; i++)
                    {
                        if (values.Any())
                        {
                            var value = values.First();
                            value.IsPlace = true;
                            generateList.Add(value);
                            values.RemoveAt(0);
                        }
                    }
                }

                // Appends the new page to the existing results and assigns a new collection, so
                // the Results setter raises a change notification.
                var results = Results.ToList();
                results.AddRange(generateList);

                Results = new MvxObservableCollection<BaseResultModel>(results);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "");
            }
        }

        #endregion Init

        #region Commands

        public IMvxCommand<ResultModel> SelectResultCommand => _selectResultCommand ?? (_selectResultCommand = new MvxCommand<ResultModel>((result) =>
        {
            logger.LogTrace(TAG + ".SelectResultCommand");

            try
            {
                selectedResult = result;

                // When TryShowAd returns true, ContinueCommand is not run from here.
                if (!TryShowAd())
                {
                    ContinueCommand.Execute();
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "");
            }
        }));

        public IMvxAsyncCommand ContinueCommand => _continueCommand ?? (_continueCommand = new MvxAsyncCommand(async () =>
        {
            logger.LogTrace(TAG + ".ContinueCommand");

            try
            {
                // The flag and icon are flipped before any repository call, and the stored state
                // then follows the new flag.
                selectedResult.IsFavorite = !selectedResult.IsFavorite;

                selectedResult.RefreshIcon();

                if (selectedResult.IsFavorite)
                {
                    // Adds only when no stored favorite matches this name, category and type. The
                    // local list and the message are updated only after a successful add.
                    var favorite = await _favoriteRepository.Get(selectedResult.Name, category, Type.Type);

                    if (favorite == null)
                    {
                        favorite = new FavoriteEntity(selectedResult.Name, category, Type.Type, await GetTags(selectedResult, Type));

                        if (await _favoriteRepository.Add(favorite))
                        {
                            favorites.Add(favorite);

                            messenger.Publish(new AddFavoriteMessage(this, favorite));
                        }
                    }
                }
                else
                {
                    var favorite = await _favoriteRepository.Get(selectedResult.Name, category, Type.Type);

                    // The local list is updated and the delete message published only when the
                    // repository reports success.
                    if (favorite != null && await _favoriteRepository.Delete(favorite.Id))
                    {
                        favorites.Remove(favorites.FirstOrDefault(x => x.Id == favorite.Id));

                        messenger.Publish(new DeleteFavoriteMessage(this, favorite.Id, category));
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "");
            }

            // Sits outside the try, so the loader is hidden even after an exception.
            loaderService.HideLoading();
        }));

        /// <summary>
        /// Keeps the tags whose name equals either the result name or the type name. Any error
        /// gives an empty list, so the favorite can still be saved.
        /// </summary>
        private async Task<List<TagEntity>> GetTags(ResultModel result, TypeEntity type)
        {
            logger.LogTrace(TAG + ".GetTags");

            try
            {
                return (await _tagRepository.GetAll()).Where(x => x.Name == result.Name || x.Name == type.Name).ToList();
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "");
                return new List<TagEntity>();
            }
        }

        public IMvxAsyncCommand<ResultModel> CopyResultCommand => _copyResultCommand ?? (_copyResultCommand = new MvxAsyncCommand<ResultModel>(async (ResultModel result) =>
        {
            logger.LogTrace(TAG + ".CopyResultCommand");

            CopyName(result.Name);
        }));
        #endregion

        #region Properties

        /// <summary>
        /// Bound by the view and replaced as a whole rather than changed in place; see
        /// GenerateResults.
        /// </summary>
        public MvxObservableCollection<BaseResultModel> Results
        {
            get
            {
                return _results;
            }
            set
            {
                SetProperty(ref _results, value);
            }
        }
        #endregion
    }
}
