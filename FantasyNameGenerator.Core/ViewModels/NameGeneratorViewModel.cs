/*
 * Builds shuffled pools of male and female fantasy names for one category and type, hands them out
 * a page at a time, and toggles names as favorites. SpecificPrepare reads the category and type
 * from a JSON parameter. ViewCreated then starts InitData on a background task, which loads
 * favorites, fetches name parts through GetData, builds the full pools, raises SetFiltersEvent,
 * copies the pools into working queues and draws the first page. GenerateResults takes names from
 * the front of the queues and refills them when they run out. Selecting a result may show an ad;
 * if none is shown, ContinueCommand runs at once, toggles the favorite and keeps the repository,
 * the local favorites list and the messenger in step.
 */
using MvvmCross.Commands;
using FantasyNameGenerator.DataAccess;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FantasyNameGenerator.Core.ViewModels;

public class NameGeneratorViewModel : BaseViewModel<string>
{
    #region Repositories

    private readonly IDataRepository _dataRepository;
    private readonly IFavoriteRepository _favoriteRepository;
    private readonly ITagRepository _tagRepository;

    #endregion

    #region Constructors

    public NameGeneratorViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService, IFavoriteRepository favoriteRepository, IDataRepository dataRepository, ITagRepository tagRepository) : base(logProvider, navigationService)
    {
        _dataRepository = dataRepository;
        _favoriteRepository = favoriteRepository;
        _tagRepository = tagRepository;
    }

    #endregion

    #region Variables

    /// <summary>
    /// Set by SpecificPrepare. Random changes both where favorites are read and written (Other) and
    /// how GetData collects name parts.
    /// </summary>
    private Category category;
    /// <summary>
    /// Loaded once in InitData and kept in step by ContinueCommand, so a refill in GenerateResults
    /// also leaves out names favorited since loading.
    /// </summary>
    private List<FavoriteEntity> favorites;
    /// <summary>
    /// Kept across calls so that, with no filter selected, alternation carries on from one page to
    /// the next.
    /// </summary>
    private Gender lastGender;
    /// <summary>
    /// Written by SelectResultCommand and read by ContinueCommand, which may run later when an ad
    /// is shown first.
    /// </summary>
    private ResultModel selectedResult;

    public TypeEntity Type { get; set; }

    /// <summary>
    /// When both flags are true, every draw asks for Male and there is no fallback to female names,
    /// so only male names appear.
    /// </summary>
    public bool IsMaleSelected { get; set; }

    public bool IsFemaleSelected { get; set; }

    public EventHandler? SetFiltersEvent { get; set; }

    /// <summary>
    /// Full shuffled pool, minus names already favorited when it was built. The pool is only
    /// replaced when maleNames runs empty.
    /// </summary>
    public List<ResultModel> allMaleNames = new List<ResultModel>();

    public List<ResultModel> allFemaleNames = new List<ResultModel>();

    /// <summary>
    /// Working queue that GenerateResults takes from at index 0. RestoreNames resets it from the
    /// full pool.
    /// </summary>
    public List<ResultModel> maleNames = new List<ResultModel>();

    public List<ResultModel> femaleNames = new List<ResultModel>();

    #endregion

    #region Lifecycle

    public override void ViewCreated()
    {
        base.ViewCreated();
        InitData();
    }

    private void InitData()
    {
        logger.LogTrace(TAG + ".InitData");

        // The whole build runs off the calling thread inside one loading scope. An exception here
        // is not caught by this method.
        Task.Run(async () =>
        {
            using (loaderService.Loading("Loading data..."))
            {
                // Loaded before names are built because every name is checked against this list.
                // Random favourites are stored under Other, so that is where they are read.
                favorites = await _favoriteRepository.GetAll(category == Category.Random ? Category.Other : category);
                DataNameModel data = await GetData();
                if (data.MaleFirstValues != null)
                {
                    // Names are the cross product of the parts. With 3 first parts and 4 second
                    // parts, up to 12 "first second" names are made. With no second parts, each
                    // first part stands alone.
                    foreach (string first in data.MaleFirstValues.OrderBy(x => Guid.NewGuid()))
                    {
                        if (data.MaleSecondValues != null)
                        {
                            foreach (string second in data.MaleSecondValues.OrderBy(x => Guid.NewGuid()))
                            {
                                string fullName = first + " " + second;
                                // A linear scan of favorites for each candidate name, so the cost
                                // grows with the number of names times the number of favorites.
                                if (!favorites.Any(x => x.Name == fullName))
                                {
                                    allMaleNames.Add(new ResultModel(fullName, Gender.Male, false));
                                }
                            }
                        }
                        else
                        {
                            if (!favorites.Any(f => f.Name == first))
                            {
                                allMaleNames.Add(new ResultModel(first, Gender.Male, false));
                            }
                        }
                    }

                    // The nested loops keep all combinations of one first part together, so a
                    // final shuffle mixes them across the pool.
                    allMaleNames = allMaleNames.OrderBy(x => Guid.NewGuid()).ToList();
                }

                if (data.FemaleFirstValues != null)
                {
                    foreach (string first in data.FemaleFirstValues.OrderBy(x => Guid.NewGuid()))
                    {
                        if (data.FemaleSecondValues != null)
                        {
                            foreach (string second in data.FemaleSecondValues.OrderBy(x => Guid.NewGuid()))
                            {
                                string fullName = first + " " + second;
                                if (!favorites.Any(x => x.Name == fullName))
                                {
                                    allFemaleNames.Add(new ResultModel(fullName, Gender.Female, false));
                                }
                            }
                        }
                        else
                        {
                            if (!favorites.Any(f => f.Name == first))
                            {
                                allFemaleNames.Add(new ResultModel(first, Gender.Female, false));
                            }
                        }
                    }

                    allFemaleNames = allFemaleNames.OrderBy(x => Guid.NewGuid()).ToList();
                }

                // Raised once the pools are complete and before the first page is drawn.
                SetFiltersEvent?.Invoke(this, EventArgs.Empty);
                RestoreNames();
                GenerateResults();
            }
        });
    }

    public override void SpecificPrepare(string parameter)
    {
        logger.LogTrace(TAG + ".SpecificPrepare");

        try
        {
            // Expects a JSON object with Category and Type keys. A failure is only logged, and the
            // fields keep whatever values they had.
            JObject parsedParam = JsonConvert.DeserializeObject<JObject>(parameter);
            category = parsedParam["Category"].ToObject<Category>();
            Type = parsedParam["Type"].ToObject<TypeEntity>();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "");
        }
    }

    #endregion

    #region Commands

    private IMvxCommand<ResultModel> _selectResultCommand;
    public IMvxCommand<ResultModel> SelectResultCommand => _selectResultCommand ?? (_selectResultCommand = new MvxCommand<ResultModel>(result =>
    {
        logger.LogTrace(TAG + ".SelectResultCommand");

        try
        {
            selectedResult = result;

            // When no ad is shown, the toggle runs at once. Otherwise it is left to
            // ContinueCommand running later, which still reads selectedResult.
            if (!TryShowAd())
            {
                ContinueCommand.Execute();
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "");
        }
    }));

    private IMvxAsyncCommand _continueCommand;
    public IMvxAsyncCommand ContinueCommand => _continueCommand ?? (_continueCommand = new MvxAsyncCommand(async () =>
    {
        logger.LogTrace(TAG + ".ContinueCommand");

        try
        {
            // The flag is flipped before anything is stored. A new value of true means add, false
            // means remove. The icon changes even if the repository call then fails.
            selectedResult.IsFavorite = !selectedResult.IsFavorite;
            selectedResult.RefreshIcon();

            if (selectedResult.IsFavorite)
            {
                // A favorite is only created when no stored entry matches this name, category and
                // type, which avoids duplicates.
                FavoriteEntity favorite = await _favoriteRepository.Get(selectedResult.Name, category, Type.Type);
                if (favorite == null)
                {
                    // Random favourites are stored under Other. Tags are matched by full name,
                    // gender name or type name.
                    favorite = new FavoriteEntity(selectedResult.Name, category == Category.Random ? Category.Other : category, Type.Type, await GetTags(selectedResult, Type));
                    if (await _favoriteRepository.Add(favorite))
                    {
                        // The local list changes only after a successful add, so the next pool
                        // refill drops this name.
                        favorites.Add(favorite);
                        messenger.Publish(new AddFavoriteMessage(this, favorite));
                    }
                }
            }
            else
            {
                FavoriteEntity favorite = await _favoriteRepository.Get(selectedResult.Name, category, Type.Type);
                if (favorite != null && await _favoriteRepository.Delete(favorite.Id))
                {
                    // Looked up by Id, because the stored entity is a different instance from the
                    // one in the local list.
                    favorites.Remove(favorites.FirstOrDefault(x => x.Id == favorite.Id));
                    messenger.Publish(new DeleteFavoriteMessage(this, favorite.Id, favorite.Category));
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "");
        }

        // Runs on every path, including after a logged exception.
        loaderService.HideLoading();
    }));

    private async Task<List<TagEntity>> GetTags(ResultModel result, TypeEntity type)
    {
        logger.LogTrace(TAG + ".GetTags");

        try
        {
            List<TagEntity> tags = await _tagRepository.GetAll();
            // A tag matches on the full name, the gender's enum name or the type's name. For
            // example, a male result picks up any tag named "Male".
            return tags.Where(x => x.Name == result.Name || x.Name == result.Gender.ToString() || x.Name == type.Name).ToList();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "");
            // On failure the favorite is still created, just with no tags.
            return new List<TagEntity>();
        }
    }

    private IMvxCommand<ResultModel> _copyResultCommand;
    public IMvxCommand<ResultModel> CopyResultCommand => _copyResultCommand ?? (_copyResultCommand = new MvxCommand<ResultModel>(result =>
    {
        logger.LogTrace(TAG + ".CopyResultCommand");

        CopyName(result.Name);
    }));

    #endregion

    #region Functions

    /// <summary>
    /// Throws away whatever is left in the queues and starts again from the full pools in their
    /// current order.
    /// </summary>
    public void RestoreNames()
    {
        logger.LogTrace(TAG + ".RestoreNames");

        maleNames.Clear();
        maleNames.AddRange(allMaleNames);

        femaleNames.Clear();
        femaleNames.AddRange(allFemaleNames);
    }

    public void GenerateResults()
    {
        logger.LogTrace(TAG + ".GenerateResults");

        try
        {
            // An empty queue is refilled from the pool, filtered again against current favorites
            // and shuffled into a new order.
            if (!maleNames.Any())
            {
                allMaleNames = allMaleNames.Where(x => !favorites.Any(y => x.Name == y.Name)).OrderBy(x => Guid.NewGuid()).ToList();
                maleNames.AddRange(allMaleNames);
            }

            if (!femaleNames.Any())
            {
                allFemaleNames = allFemaleNames.Where(x => !favorites.Any(y => x.Name == y.Name)).OrderBy(x => Guid.NewGuid()).ToList();
                femaleNames.AddRange(allFemaleNames);
            }

            List<BaseResultModel> results = new List<BaseResultModel>();

            // 5 × 20 = 100 draws per call. A draw may add nothing, so a page can be shorter once
            // the pools are used up.
            for (int z = 0; z < 5; z++)
            {
                for (int y = 0; y < 20; y++)
                {
                    // With neither filter set and lastGender Male, this gives Female, then Male,
                    // and so on. With a filter set, its gender is fixed (Male wins when both are
                    // set).
                    Gender gender = !IsMaleSelected && !IsFemaleSelected ?
                               lastGender == Gender.Male ? Gender.Female : Gender.Male :
                               IsMaleSelected ? Gender.Male : Gender.Female;

                    if (gender == Gender.Male)
                    {
                        // When this queue is empty, the other gender fills the slot only if its
                        // own filter for this gender is off.
                        if (maleNames.Any())
                        {
                            results.Add(maleNames.First());
                            maleNames.RemoveAt(0);
                        }
                        else if (femaleNames.Any() && !IsMaleSelected)
                        {
                            results.Add(femaleNames.First());
                            femaleNames.RemoveAt(0);
                        }
                    }
                    else if (gender == Gender.Female)
                    {
                        if (femaleNames.Any())
                        {
                            results.Add(femaleNames.First());
                            femaleNames.RemoveAt(0);
                        }
                        else if (maleNames.Any() && !IsFemaleSelected)
                        {
                            results.Add(maleNames.First());
                            maleNames.RemoveAt(0);
                        }
                    }

                    // Records the requested gender, even when the slot was filled from the other
                    // queue or left empty.
                    lastGender = gender;
                }
            }

            // New results are added after the existing ones, and the collection is replaced so
            // that SetProperty raises a change notification.
            List<BaseResultModel> allResults = Results.ToList();
            allResults.AddRange(results);
            Results = new MvxObservableCollection<BaseResultModel>(allResults);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "");
        }
    }

    private async Task<DataNameModel> GetData()
    {
        logger.LogTrace(TAG + ".GetData");

        if (category == Category.Random)
        {
            // Random data merges only first parts from every entry. With no second parts, the
            // names built from it are single words.
            DataNameModel result = new DataNameModel();
            // Random joins the first parts from every entry for this category. Second parts are
            // never copied, so these names are single words.
            IEnumerable<DataEntity> data = await _dataRepository.GetAll(category);

            foreach (DataEntity x in data)
            {
                if (x.MaleFirstValues != null)
                {
                    if (result.MaleFirstValues == null)
                    {
                        result.MaleFirstValues = new List<string>();
                    }
                    result.MaleFirstValues.AddRange(x.MaleFirstValues);
                }
                if (x.FemaleFirstValues != null)
                {
                    if (result.FemaleFirstValues == null)
                    {
                        result.FemaleFirstValues = new List<string>();
                    }
                    result.FemaleFirstValues.AddRange(x.FemaleFirstValues);
                }
            }

            return result;
        }
        else
        {
            // Non-Random categories use the single entry for this category and type, including its
            // second parts.
            DataEntity data = await _dataRepository.Get(category, Type.Type);
            return new DataNameModel()
            {
                MaleFirstValues = data.MaleFirstValues,
                MaleSecondValues = data.MaleSecondValues,
                FemaleFirstValues = data.FemaleFirstValues,
                FemaleSecondValues = data.FemaleSecondValues
            };
        }
    }

    #endregion

    #region Properties

    private MvxObservableCollection<BaseResultModel> _results = new MvxObservableCollection<BaseResultModel>();
    /// <summary>
    /// Assigning a new collection raises a property change. Changes inside the existing collection
    /// are reported by the collection itself.
    /// </summary>
    public MvxObservableCollection<BaseResultModel> Results { get => _results; set => SetProperty(ref _results, value); }

    #endregion
}
