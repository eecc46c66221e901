/*
 * Drives the home menu. It builds a fixed list of seven category entries and routes a tapped entry
 * either to the type list for that category or, for the Random category, straight to the name
 * screen. On first display it can also show an update notice. The Random path serializes the same
 * Category and Type JSON shape that the type screen sends, so the name screen reads both the same
 * way.
 */
using FantasyNameGenerator.Services;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FantasyNameGenerator.Core.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        #region Field

        #region Commands

        /// <summary>
        /// Created lazily by SelectMenuItemCommand on first access and reused on every access after
        /// that.
        /// </summary>
        private IMvxAsyncCommand<HomeModel> _selectMenuItemCommand;
        #endregion

        #region Properties

        private List<HomeModel> _menuItems;
        #endregion
        #endregion

        #region Constructors

        public HomeViewModel(ILoggerFactory logProvider,
                             IMvxNavigationService navigationService) :
            base(logProvider, navigationService)
        {

        }

        #endregion

        #region Init
        /// <summary>
        /// The popup is shown whenever the view is created while the setting is false. The setting
        /// is only written inside the callback handed to the popup, so if that callback never runs
        /// the notice appears again next time.
        /// </summary>
        public override void ViewCreated()
        {
            base.ViewCreated();

            if (!SettingsService.IsUpdateInfoDisplayed)
            {
                popupService.ShowPopup("Update info",
                                      "1. Fixed bugs\r\n" +
                                      "2. Added THEME STORE in app settings.",
                                      "OK",
                                      () => { SettingsService.IsUpdateInfoDisplayed = true; }
                );
            }
        }
        #endregion

        #region Commands

        public IMvxAsyncCommand<HomeModel> SelectMenuItemCommand => _selectMenuItemCommand ?? (_selectMenuItemCommand = new MvxAsyncCommand<HomeModel>(async (HomeModel menuItem) =>
        {
            logger.LogTrace(TAG + ".SelectMenuItemCommand");

            // Random has no type list. It is PRO-only and opens the name screen directly with a
            // built-in "Random names" type.
            if (menuItem.Category == Category.Random)
            {
                if (!SettingsService.IsProActive)
                {
                    ShowToast("This feature requires a purchase of the PRO version.", true);
                    return;
                }

                // Navigates with a JSON string rather than an object. The anonymous object's
                // Category and Type property names become the keys the receiving screen parses.
                await NavigationService.Navigate<NameGeneratorViewModel, string>(JsonConvert.SerializeObject(new
                {
                    Category = Category.Random,
                    Type = new TypeEntity()
                    {
                        Category = Category.Random,
                        Icon = "ic_dices",
                        Name = "Random names",
                        Type = Models.Enums.Type.Random
                    }
                }));
            }
            else
            {
                // Every other category goes through the type list first. The category is wrapped
                // in an EnumParameter, which the type screen casts back to Category.
                await NavigationService.Navigate<TypeViewModel, EnumParameter>(new EnumParameter(menuItem.Category));
            }
        }));
        #endregion

        #region Properties

        /// <summary>
        /// Built on the first read and cached, so every later read returns the same list instance
        /// in the order shown, with the Random entry first.
        /// </summary>
        public List<HomeModel> MenuItems
        {
            get
            {
                if (_menuItems == null)
                {
                    _menuItems = new List<HomeModel>
                    {
                       new HomeModel("Random names",
                       "random_names",
                       Category.Random),

                       new HomeModel("Ancient names",
                       "ancient_names",
                       Category.Ancient),

                       new HomeModel("Fantasy names",
                       "fantasy_names",
                       Category.Fantasy),

                       new HomeModel("Items & Weapon",
                       "items_names",
                       Category.Items),

                       new HomeModel("Place names",
                       "place_names",
                       Category.Place),

                       new HomeModel("Real names",
                       "real_names",
                       Category.Real),

                       new HomeModel("Other names",
                       "other_names",
                       Category.Other)
                    };
                }
                return _menuItems;
            }
        }
        #endregion
    }
}
