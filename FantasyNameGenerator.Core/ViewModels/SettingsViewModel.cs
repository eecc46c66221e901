/*
 * Builds the settings menu and carries out the action for each menu entry. The menu list is
 * rebuilt on every read and depends on the IsProActive setting. Selecting an entry either
 * navigates to another view model or calls helper and billing services. Restoring a purchase
 * stores refunded orders, refreshes IsProActive from billing and may raise RestartAppEvent.
 * ContinueCommand navigates to the tags screen and then hides the loader.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using FantasyNameGenerator.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using FantasyNameGenerator.Core.ViewModels.Main.Settings;
using Microsoft.Extensions.Logging;

namespace FantasyNameGenerator.Core.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
	    public List<SettingsModel> MenuItems
	    {
		    // A new list is returned on each get, so changes to IsProActive show up the next time
		    // the menu is read.
		    get
		    {
			    List<SettingsModel> retval = new List<SettingsModel>();

			    retval.Add(new SettingsModel("Theme store", "ic_theme", Setting.ThemeStore, true, false));

			    retval.Add(new SettingsModel("Manage tags", "{fa_tags}", Setting.ManageTags, true, true));

			    // When pro is active, the purchase and restore entries are left out, so the menu
			    // has 6 items instead of 8.
			    if (!SettingsService.IsProActive)
			    {
				    retval.Add(new SettingsModel("Unlock PRO", "ic_remove_ads", Setting.RemoveAds, false, false));
                    retval.Add(new SettingsModel("Restore purchase", "ic_restore", Setting.RestorePurchase, false, false));
                }

                retval.Add(new SettingsModel("About", "{fa_info}", Setting.About, true, true));

			    retval.Add(new SettingsModel("Rate app", "{fa_star}", Setting.RateApp, true, true));

                retval.Add(new SettingsModel("Privacy policy", "ic_password", Setting.PrivacyPolicy, true, false));
			    retval.Add(new SettingsModel("Contact us", "{fa_envelope}", Setting.Contact, false, true));
                
                return retval;
            }
	    }

	    public SettingsViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
	    {
		    
	    }


        private IMvxAsyncCommand<SettingsModel> _selectMenuItemCommand;
        public IMvxAsyncCommand<SettingsModel> SelectMenuItemCommand => _selectMenuItemCommand ?? (_selectMenuItemCommand = new MvxAsyncCommand<SettingsModel>(async (SettingsModel menuItem) =>
        {
	        logger.LogTrace($"{TAG}.SelectMenuItemCommand", new object[] { menuItem.Setting.ToString() });

            switch (menuItem.Setting)
	        {
		        case Setting.ThemeStore:
			        await NavigationService.Navigate<ThemeViewModel>();
			        break;
		        case Setting.ManageTags:
			        // When no ad is shown, navigation to tags starts at once through
			        // ContinueCommand, without being awaited here.
			        if (!TryShowAd())
			        {
				        ContinueCommand.Execute();
			        }
			        break;
		        case Setting.About:
			        await NavigationService.Navigate<AboutViewModel>();
			        break;
		        case Setting.RateApp:
			        helperService.ShowMarket();
			        break;
		        case Setting.RemoveAds:
			        await NavigationService.Navigate<ProViewModel>();
			        break;
		        case Setting.RestorePurchase:
			        // Without a connection, the command returns before the loader is shown or
			        // billing is contacted.
			        if (!helperService.IsConnected)
			        {
				        ShowToast("No network connection", false);
				        return;
			        }

			        using (loaderService.Loading("Restoring purchase..."))
			        {
				        var ordersToConsume = await GetRefundedOrders();

				        // Stored refunded orders are replaced only when the result is not empty,
				        // so an empty result keeps the earlier list.
				        if (ordersToConsume.Any())
					        SettingsService.RefundedOrders = ordersToConsume;

				        // IsProActive is overwritten with the billing result, so a failed check
				        // can also switch pro off.
				        SettingsService.IsProActive = await billingService.CheckIsProPurchased();

				        ShowToast(SettingsService.IsProActive ? "Payment has been restored" : "Payment could not be restored");
                        if(SettingsService.IsProActive)
                            RestartAppEvent?.Invoke(this, EventArgs.Empty);
                    }
                    break;
		        case Setting.PrivacyPolicy:
			        await NavigationService.Navigate<BrowserViewModel>();
                    break;
		        case Setting.Contact:
			        helperService.SendMail("support@mail.example", "FANTASY NAME GENERATOR");
			        break;
	        }

        }));

        private IMvxAsyncCommand _continueCommand;
        /// <summary>
        /// The loader is hidden only after navigation to TagsViewModel has completed.
        /// </summary>
        public IMvxAsyncCommand ContinueCommand => _continueCommand ?? (_continueCommand = new MvxAsyncCommand(async () =>
        {
	        logger.LogTrace($"{TAG}.ContinueCommand");
            await NavigationService.Navigate<TagsViewModel>();
            loaderService.HideLoading();
        }));
    }
}
