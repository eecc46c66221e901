/*
 * Runs the in-app purchase of the "remove_ads" item through the billing service while a loading
 * indicator is shown, then turns the purchase result into a toast message. A confirmed purchase
 * sets the shared IsProActive setting. Any other result leaves that setting as it was and may
 * raise RestartAppEvent.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using FantasyNameGenerator.Models.Enums;
using FantasyNameGenerator.Services;
using System;
using Microsoft.Extensions.Logging;

namespace FantasyNameGenerator.Core.ViewModels
{
	public class ProViewModel : BaseViewModel
	{
		public ProViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
		{
		}


		private IMvxAsyncCommand _purchaseCommand;
		/// <summary>
		/// The command is built on first access and cached in the field, so every binding shares
		/// one instance.
		/// </summary>
		public IMvxAsyncCommand PurchaseCommand => _purchaseCommand ?? (_purchaseCommand = new MvxAsyncCommand(async () =>
		{ 
			logger.LogTrace(TAG + ".PurchaseCommand");

			// The using block keeps the loading indicator up until the await finishes and the
			// switch has run, including the early return.
			using (loaderService.Loading("Processing purchase..."))
			{
				
				switch (await billingService.PurchaseItem("remove_ads"))
				{
					// This case returns at once, so for a new purchase the restart check below is
					// never reached.
					case PurchaseResult.Purchased:
						Log.LogDebug(TAG, "Purchased");
						SettingsService.IsProActive = true;
						ShowToast("Payment confirmed. Thank You.", true);
						return;
					case PurchaseResult.BillingUnavailable:
						ShowToast("Payments appear to be unavailable, please try again later.", true);
						break;
					case PurchaseResult.UserCancelled:
						ShowToast("The purchase has been cancelled.", true);
						break;
					case PurchaseResult.AppStoreUnavailable:
						ShowToast("Currently, the app store appears to be unavailable. Please try again later.", true);
						break;
					case PurchaseResult.PaymentNotAllowed:
						ShowToast("Payment does not appear to be enabled, please try again.", true);
						break;
					case PurchaseResult.PaymentInvalid:
						ShowToast("Your payment appears to be invalid, please try again.", true);
						break;
					case PurchaseResult.ServiceUnavailable:
						ShowToast("Connection error, please try again.", true);
						break;
					case PurchaseResult.GeneralError:
						ShowToast("Unknown error, please try again.", true);
						break;
				}
				// This check is reached only for results other than Purchased, so it fires only if
				// pro was already active.
				if(SettingsService.IsProActive)
					RestartAppEvent?.Invoke(this, EventArgs.Empty);

			}

		}));
	}
}
