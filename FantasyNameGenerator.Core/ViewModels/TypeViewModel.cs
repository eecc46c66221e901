/*
 * Lists the name types of one category, with starred types first and a text filter, and forwards
 * the chosen type to a generator screen. The category arrives in SpecificPrepare. ViewCreated
 * subscribes to UpdateTypeMessage and loads the types on a background task into allTypes, from
 * which each Types list is rebuilt. ViewDestroy removes the subscription. A selection may go
 * through an ad before ContinueCommand picks the place or name screen by category.
 */
using FantasyNameGenerator.DataAccess;
using FantasyNameGenerator.Services;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace FantasyNameGenerator.Core.ViewModels
{
    public class TypeViewModel : BaseViewModel<EnumParameter>
    {
        #region Field

        private readonly ITypeRepository _typeRepository;

        /// <summary>
        /// Kept so ViewDestroy can remove the subscription made in ViewCreated.
        /// </summary>
        private MvxSubscriptionToken updateTypeMessageToken;

        public Category Category { get; set; }
        private TypeModel selectedType;
        /// <summary>
        /// Full unfiltered set. SetTypes and SearchItems build Types from it, never from the
        /// current Types.
        /// </summary>
        private List<TypeModel> allTypes;

        #region Commands

        private IMvxAsyncCommand<TypeModel> _selectTypeCommand;
        private IMvxAsyncCommand _continueCommand;
        #endregion

        #region Properties

        private MvxObservableCollection<TypeModel> _types;

        #endregion
        #endregion

        #region Constructors

        public TypeViewModel(ILoggerFactory logProvider,
                             IMvxNavigationService navigationService,
                             ITypeRepository typeRepository) :
            base(logProvider, navigationService)
        {
            _typeRepository = typeRepository;
        }

        #endregion

        #region Init

        public override void SpecificPrepare(EnumParameter parameter)
        {
            logger.LogTrace(TAG + ".SpecificPrepare");

            // The EnumParameter sent by the home menu is cast back to Category.
            Category = (Category)parameter.Value;
        }
        public override void ViewCreated()
        {
            base.ViewCreated();

            // On a successful update, only IsStarred is copied onto the matching in-memory entry
            // and the list is re-sorted. A failed update just shows an error toast.
            updateTypeMessageToken = messenger.Subscribe<UpdateTypeMessage>(async (message) =>
            {
                logger.LogTrace(TAG + ".UpdateTypeMessage");

                if (await _typeRepository.Update(message.Type))
                {
                    allTypes.FirstOrDefault(x => x.TypeEntity.Id == message.Type.Id).TypeEntity.IsStarred = message.Type.IsStarred;

                    SetTypes();
                }
                else
                {
                    ShowToast("Error", false);
                }
            });

            Task.Run(async () =>
            {
                using (loaderService.Loading("Loading data..."))
                {
                    var types = await _typeRepository.Get(Category);

                    // Each TypeEntity is wrapped in a TypeModel that is handed the messenger.
                    allTypes = types.Select(x => new TypeModel(x, messenger)).ToList();

                    SetTypes();
                }
            });
        }
        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Unsubscribes before the base teardown so the handler stops receiving messages for
            // this screen.
            messenger.Unsubscribe<UpdateTypeMessage>(updateTypeMessageToken);

            base.ViewDestroy(viewFinishing);
        }

        public void SearchItems(string value)
        {
            logger.LogTrace(TAG + ".SearchItems", value);

            if (string.IsNullOrEmpty(value))
            {
                // Empty or null text restores the full list in the usual order.
                Types = new MvxObservableCollection<TypeModel>(allTypes.OrderByDescending(x => x.TypeEntity.IsStarred).ThenBy(x => x.Name));
            }
            else
            {
                // Both the name and the query pass through RemovePolishChars before the substring
                // test. Sorting matches SetTypes: starred first, then by name, so Elf (starred),
                // Dwarf and Orc show as Elf, Dwarf, Orc.
                Types = new MvxObservableCollection<TypeModel>(allTypes.Where(x => x.Name.RemovePolishChars().Contains(value.RemovePolishChars())).OrderByDescending(x => x.TypeEntity.IsStarred).ThenBy(x => x.Name));
            }
        }
        #endregion

        #region Commands
        public IMvxAsyncCommand<TypeModel> SelectTypeCommand => _selectTypeCommand ?? (_selectTypeCommand = new MvxAsyncCommand<TypeModel>(async (TypeModel type) =>
        {
            logger.LogTrace(TAG + ".SelectTypeCommand");

            selectedType = type;
            // When TryShowAd returns true, ContinueCommand is not run from here; selectedType
            // holds the choice until it does run.
            if (!TryShowAd())
            {
                ContinueCommand.Execute();
            }
        }));

        public IMvxAsyncCommand ContinueCommand => _continueCommand ?? (_continueCommand = new MvxAsyncCommand(async () =>
        {
            logger.LogTrace(TAG + ".ContinueCommand");

            // Place, Other and Items use the place screen. All other categories use the name
            // screen. Both screens get the same JSON shape.
            if (Category == Category.Place || Category == Category.Other || Category == Category.Items)
            {
                await NavigationService.Navigate<PlaceGeneratorViewModel, string>(JsonConvert.SerializeObject(new { Category, Type = selectedType.TypeEntity }));
            }
            else
            {
                await NavigationService.Navigate<NameGeneratorViewModel, string>(JsonConvert.SerializeObject(new { Category, Type = selectedType.TypeEntity }));
            }
            // Runs only after the navigation has completed.
            loaderService.HideLoading();
        }));
        #endregion

        #region Function

        private void SetTypes()
        {
            logger.LogTrace(TAG + ".SetTypes");

            // Starred types come first, then types by name within each group. A new collection is
            // assigned so the binding updates.
            Types = new MvxObservableCollection<TypeModel>(allTypes.OrderByDescending(x => x.TypeEntity.IsStarred).ThenBy(x => x.Name));
        }

        #endregion

        #region Properties

        public MvxObservableCollection<TypeModel> Types
        {
            get
            {
                return _types;
            }
            set
            {
                SetProperty(ref _types, value);
            }
        }
        #endregion
    }
}
