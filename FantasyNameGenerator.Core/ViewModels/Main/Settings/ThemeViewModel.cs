/*
 * Holds the list of selectable backgrounds for the theme settings screen and fills in which ones
 * the user may use. CheckThemeAvailability passes the declared purchasable list to the billing
 * service and takes back the list it returns. It then puts the free default background at the
 * front, marked available. Availability flags should only be read after that call has finished.
 * IsButtonVisible is a separate bindable flag that views can watch for changes.
 */
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FantasyNameGenerator.Core.ViewModels.Main.Settings
{
    public class ThemeViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for IsButtonVisible; it starts as false until something sets the property.
        /// </summary>
        private bool _isButtonVisible;

        /// <summary>
        /// Purchasable backgrounds only; the free default is added in CheckThemeAvailability.
        /// </summary>
        public List<ThemeModel> Themes { get; set; } = new()
        {
            new ThemeModel(Theme.Background_1, "Background 1", "background_1", "background_1"),
            new ThemeModel(Theme.Background_2, "Background 2", "background_2", "background_2"),
            new ThemeModel(Theme.Background_3, "Background 3", "background_3", "background_3"),
            new ThemeModel(Theme.Background_4, "Background 4", "background_4", "background_4"),
            new ThemeModel(Theme.Background_5, "Background 5", "background_5", "background_5"),
            new ThemeModel(Theme.Background_6, "Background 6", "background_6", "background_6"),
            new ThemeModel(Theme.Background_7, "Background 7", "background_7", "background_7"),
            new ThemeModel(Theme.Background_8, "Background 8", "background_8", "background_8"),
            new ThemeModel(Theme.Background_9, "Background 9", "background_9", "background_9"),
            new ThemeModel(Theme.Background_10, "Background 10", "background_10", "background_10"),
            new ThemeModel(Theme.Background_11, "Background 11", "background_11", "background_11"),
            new ThemeModel(Theme.Background_12, "Background 12", "background_12", "background_12"),
            new ThemeModel(Theme.Background_13, "Background 13", "background_13", "background_13"),
            new ThemeModel(Theme.Background_14, "Background 14", "background_14", "background_14"),
            new ThemeModel(Theme.Background_15, "Background 15", "background_15", "background_15"),
            new ThemeModel(Theme.Background_16, "Background 16", "background_16", "background_16"),
            new ThemeModel(Theme.Background_17, "Background 17", "background_17", "background_17"),
            new ThemeModel(Theme.Background_18, "Background 18", "background_18", "background_18"),
            new ThemeModel(Theme.Background_19, "Background 19", "background_19", "background_19"),
            new ThemeModel(Theme.Background_20, "Background 20", "background_20", "background_20"),
            new ThemeModel(Theme.Background_21, "Background 21", "background_21", "background_21"),
            new ThemeModel(Theme.Background_22, "Background 22", "background_22", "background_22"),
            new ThemeModel(Theme.Background_23, "Background 23", "background_23", "background_23"),
        };

        /// <summary>
        /// Only forwards its services to the base class. The logger, loader and billing services
        /// used below are inherited members, not fields of this class.
        /// </summary>
        public ThemeViewModel(
            ILoggerFactory logProvider,
            IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        /// <summary>
        /// Meant to be called once per screen. Each call inserts another default entry at the front
        /// of the list.
        /// </summary>
        public async Task CheckThemeAvailability()
        {
            // TAG comes from the base class and prefixes the trace with the view model's tag.
            logger.LogTrace($"{TAG}.{nameof(CheckThemeAvailability)}");

            // The using block disposes the loading scope even when the billing call throws, so the
            // loader does not stay shown after an exception.
            using (loaderService.Loading())
            {
                // The billing service returns the list with availability set; it replaces the one
                // declared above.
                Themes = await billingService.CheckPurchasedThemes(Themes);
                // The default background has no image and is always available, so it is placed
                // first, ahead of the purchasable ones.
                Themes.Insert(0, new ThemeModel(Theme.Background, "Background", "background", string.Empty));
                // First() is the entry just inserted at index 0, not a purchasable one. With the
                // 23 declared backgrounds, one call leaves 24 entries with the default at index 0.
                Themes.First().IsAvailable = true;
            }
        }

        public bool IsButtonVisible
        {
            get => _isButtonVisible;
            // Assigning through SetProperty updates the field and raises the change notification
            // that bound views rely on. Writing _isButtonVisible directly would bypass that.
            set => SetProperty(ref _isButtonVisible, value);
        }
    }
}
