/*
 * Runs the start-up work on a background task. It first validates the purchase state, then
 * replaces the tag, type and name data in the repositories with bundled data when the stored data
 * version is below the required one. updateResult tracks whether every add succeeded, and only a
 * fully successful import stores the required version, so a failed import runs again on the next
 * start. Either way, Continue counts the run and routes to the privacy screen until the policy has
 * been confirmed, otherwise to the main screen with the back stack cleared.
 */
using FantasyNameGenerator.DataAccess;
using FantasyNameGenerator.Services;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using System.Linq;
using System.Threading.Tasks;

namespace FantasyNameGenerator.Core.ViewModels
{
    public class UpdateViewModel : BaseViewModel
    {
        private readonly ITagRepository _tagRepository;
        private readonly ITypeRepository _typeRepository;
        private readonly IDataRepository _dataRepository;

        public UpdateViewModel(
            ILoggerFactory logProvider,
            IMvxNavigationService navigationService,
            ITagRepository tagRepository,
            ITypeRepository typeRepository,
            IDataRepository dataRepository) : base(logProvider, navigationService)
        {
            _tagRepository = tagRepository;
            _typeRepository = typeRepository;
            _dataRepository = dataRepository;
        }

        /// <summary>
        /// Returns at once without awaiting the task, so a caller cannot tell when the import or
        /// the navigation has finished.
        /// </summary>
        public void StartUpdate()
        {
            logger.LogTrace($"{TAG}.{nameof(StartUpdate)}");

            Task.Run(async () =>
            {
                var updateResult = true;
                // Runs before the version check, so purchase state is handled whether or not data
                // is re-imported; ValidatePurchase itself does nothing once validation has been
                // recorded.
                await ValidatePurchase();

                if (SettingsService.CurrentVersion < Constants.REQUIRED_VERSION)
                {
                    try
                    {
                        // Each repository is cleared before its bundled data is added, so a rerun
                        // does not leave duplicates. Clearing an empty table returns false, so only
                        // the adds count: a false add clears updateResult but does not stop the
                        // later steps.
                        await _tagRepository.DeleteAll();
                        updateResult &= await _tagRepository.Add(DataLoader.GetTags());
                        await _typeRepository.DeleteAll();
                        updateResult &= await _typeRepository.Add(DataLoader.GetTypes());
                        await _dataRepository.DeleteAll();

                        // Every Category value is visited, and the type rows added just above are
                        // what Get(category) reads back here.
                        var categories = (Models.Enums.Category[])System.Enum.GetValues(typeof(Models.Enums.Category));

                        foreach (var category in categories)
                        {
                            var types = await _typeRepository.Get(category);
                            foreach (var type in types)
                            {
                                // Place, other and items hold a single list of values;
                                // every other category holds male and female first and second
                                // names.
                                if (category == Models.Enums.Category.Place || category == Models.Enums.Category.Other || category == Models.Enums.Category.Items)
                                {
                                    var dataPlaceModel = JsonConvert.DeserializeObject<Models.DataPlaceModel>(DataLoader.GetData(category, type));

                                    updateResult &= await _dataRepository.Add(new Models.DataEntity(dataPlaceModel.Values, category, type.Type));
                                }
                                else
                                {
                                    var dataNameModel = JsonConvert.DeserializeObject<Models.DataNameModel>(DataLoader.GetData(category, type));

                                    updateResult &= await _dataRepository.Add(new Models.DataEntity(dataNameModel.MaleFirstValues, dataNameModel.FemaleFirstValues, dataNameModel.MaleSecondValues, dataNameModel.FemaleSecondValues, category, type.Type));
                                }
                            }
                        }
                    }
                    catch (System.Exception exception)
                    {
                        logger.LogError(exception, string.Empty);
                        // Any exception during the import marks the update as failed, leaving
                        // CurrentVersion unchanged so the import is attempted again on the next
                        // start.
                        updateResult = false;
                    }
                }

                // Both branches go on to Continue; the only difference is that the required
                // version is recorded when the import succeeded or was not needed.
                if (updateResult)
                {
                    SettingsService.CurrentVersion = Constants.REQUIRED_VERSION;

                    await Continue();
                }
                else
                {
                    await Continue();
                }
            });
        }

        private async Task Continue()
        {
            logger.LogTrace($"{TAG}.{nameof(Continue)}");

            // Incremented on every pass through this screen, whether or not an import took place.
            SettingsService.AppRunCount++;
            if (!SettingsService.IsPrivacyConfirmed)
            {
                await NavigationService.Navigate<PrivacyViewModel>();
            }
            else
            {
                await NavigationService.Navigate<MainViewModel>(Constants.ClearBackStackBundle);
            }
        }

        private async Task ValidatePurchase()
        {
            Log.LogTrace($"{TAG}.{nameof(ValidatePurchase)}");

            try
            {
                // The validated flag is set only after both calls succeed; if either throws, the
                // catch logs it and the check repeats on the next start.
                if (!SettingsService.IsPurchaseValidated)
                {
                    var refundedOrders = await GetRefundedOrders();
                    // Only a non-empty result is stored, so an empty one leaves any previously
                    // stored refunded orders in place.
                    if (refundedOrders.Any())
                    {
                        SettingsService.RefundedOrders = refundedOrders;
                    }

                    SettingsService.IsProActive = await billingService.CheckIsProPurchased();
                    SettingsService.IsPurchaseValidated = true;
                }
            }
            catch (System.Exception exception)
            {
                Log.LogError(exception, string.Empty);
            }
        }
    }
}
