/*
 * Checks and buys in-app purchases through the CrossInAppBilling plugin, logging through a logger
 * taken from the MvvmCross container. Each public method that gets past its early checks connects
 * to the billing service, does its query or purchase, and disconnects in a finally block, so the
 * connection is closed on success, early return and exception alike. Refunded order ids are read
 * from SettingsService.RefundedOrders and exclude those orders when pro status is checked.
 * Exceptions inside the try blocks are logged rather than rethrown, and the method falls back to
 * the themes list, false, or an error result.
 */
using System.Linq;
using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;
using Microsoft.Extensions.Logging;
using MvvmCross;
using Plugin.InAppBilling;

namespace FantasyNameGenerator.Services
{
    /// <summary>
    ///     The purchase manager
    /// </summary>
    public class BillingService : IBillingService
    {
        #region Properties

        /// <summary>
        ///     Gets the tag
        /// </summary>
        public string TAG => GetType().Name;

        /// <summary>
        ///     The pro product id
        /// </summary>
        private readonly string PRODUCT_ID = "remove_ads";

        #endregion

        #region Private Variables

        /// <summary>
        /// Created once in the constructor with the runtime type name as its category, the same
        /// text TAG returns.
        /// </summary>
        private readonly ILogger _logger;

        #endregion

        #region Constructors

        /// <summary>
        ///     Constructor
        /// </summary>
        public BillingService()
        {
            // Resolution happens in the constructor, so the MvvmCross container must already hold
            // an ILoggerFactory when this service is built.
            var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = loggerFactory.CreateLogger(GetType().Name);
        }

        #endregion

        #region Helpers

        /// <summary>
        ///     Check the purchased theme
        /// </summary>
        /// <param name="themes">Theme list</param>
        /// <returns>Returns theme list</returns>
        public async Task<List<ThemeModel>> CheckPurchasedThemes(List<ThemeModel> themes)
        {
            _logger.LogTrace(TAG + ".CheckPurchasedThemes");

            // On platforms without billing support the list comes back untouched; no connection is
            // attempted and the finally disconnect below is not reached.
            if (!CrossInAppBilling.IsSupported)
            {
                return themes;
            }

            try
            {
                var billing = CrossInAppBilling.Current;
                var isConnected = await billing.ConnectAsync();

                // Returning here still runs the finally block, so the failed connection is
                // disconnected too.
                if (!isConnected)
                {
                    return themes;
                }

                // Only currently owned in-app items are queried here, not the purchase history.
                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);

                foreach (var theme in themes)
                {
                    // Every theme is overwritten, so a theme marked available before becomes
                    // unavailable when no purchase matches, and a null purchase list marks all
                    // themes unavailable. Example: purchases with product ids A and C against
                    // themes A, B, C give true, false, true.
                    theme.IsAvailable = purchases?.Any(p => p.ProductId == theme.ProductID) ?? false;
                }
            }
            catch (Exception ex)
            {
                // A failure part way through the loop leaves earlier themes updated and later ones
                // as they were, and the list is still returned.
                _logger.LogError(ex, "");
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return themes;
        }

        /// <summary>
        ///     Check is pro purchased
        /// </summary>
        /// <returns>Returns true if pro is purchased</returns>
        public async Task<bool> CheckIsProPurchased()
        {
            // Unsupported platforms report no pro status.
            if (!CrossInAppBilling.IsSupported)
            {
                return false;
            }

            try
            {
                var billing = CrossInAppBilling.Current;
                var isConnected = await billing.ConnectAsync();

                if (!isConnected)
                {
                    return false;
                }

                // The purchase history is searched first, before the currently owned purchases.
                var purchases = await billing.GetPurchasesHistoryAsync(ItemType.InAppPurchase);

                // The date has no Kind set, so ToUniversalTime treats it as device-local midnight
                // and the cutoff instant depends on the time zone.
                var paymentFixUpdate = new DateTime(2022, 12, 1).ToUniversalTime();
                // Any history entry before the cutoff counts as pro whatever its product id,
                // unless its order id is in the refunded list. Example: an unrefunded purchase of
                // some other product made before the cutoff returns true.
                var fixed_purchase = purchases.Any(x => x.TransactionDateUtc < paymentFixUpdate && !SettingsService.RefundedOrders.Contains(x.Id));
                if (fixed_purchase)
                {
                    return true;
                }

                // Otherwise a current purchase counts only if it is the PRODUCT_ID item, in
                // Purchased state and not refunded, so a pending or refunded order gives false.
                var isPurchased = (await billing.GetPurchasesAsync(ItemType.InAppPurchase)).Any(x =>
                    x.ProductId == PRODUCT_ID &&
                    x.State == PurchaseState.Purchased &&
                    !SettingsService.RefundedOrders.Contains(x.Id)
                );

                if(isPurchased)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            // Reached only after an exception, which the caller therefore sees as not purchased.
            return false;
        }

        /// <summary>
        ///     Purchase item
        /// </summary>
        /// <param name="product_id">product id</param>
        public async Task<PurchaseResult> PurchaseItem(string product_id)
        {
            _logger.LogTrace(TAG + ".PurchaseItem");

            // Stays GeneralError when the store returns no purchase, returns a state other than
            // Purchased, or an unexpected exception occurs.
            var result = PurchaseResult.GeneralError;

            // Taken outside the try so the finally block disconnects the same instance that was
            // connected.
            var billing = CrossInAppBilling.Current;

            try
            {
                var isConnected = await billing.ConnectAsync();

                if (!isConnected)
                {
                    return PurchaseResult.ServiceUnavailable;
                }

                var purchase = await billing.PurchaseAsync(product_id, ItemType.InAppPurchase);

                if (purchase != null && purchase.State == PurchaseState.Purchased)
                {
                    bool isValidated = false;

                    // Finalization runs only for unacknowledged purchases; its result is a list of
                    // tuples pairing a transaction id with a success flag.
                    if ((bool)!purchase.IsAcknowledged)
                    {
                        var finalizedPurchase = await billing.FinalizePurchaseAsync(purchase.TransactionIdentifier).ConfigureAwait(false);
                        // First throws when the returned list has no entry for this transaction,
                        // and the general catch then leaves the result at GeneralError.
                        isValidated = finalizedPurchase.First(x => x.Item1 == purchase.TransactionIdentifier).Item2;
                        if(!isValidated)
                        {
                            // A failed finalization is retried once after one second and the
                            // second answer is final; ConfigureAwait(false) lets the rest of the
                            // method continue off the calling context.
                            await Task.Delay(1000).ConfigureAwait(false);
                            finalizedPurchase = await billing.FinalizePurchaseAsync(purchase.TransactionIdentifier).ConfigureAwait(false);
                            isValidated = finalizedPurchase.First(x => x.Item1 == purchase.TransactionIdentifier).Item2;
                        }
                    }

                    result = isValidated ? PurchaseResult.Purchased : PurchaseResult.GeneralError;
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                _logger.LogError(purchaseEx, purchaseEx.Message);
                // Plugin error codes map one to one onto PurchaseResult values, any other code
                // becomes GeneralError, and returning from the catch still runs the finally
                // disconnect.
                switch (purchaseEx.PurchaseError)
                {
                    case PurchaseError.BillingUnavailable:
                        return PurchaseResult.BillingUnavailable;
                    case PurchaseError.UserCancelled:
                        return PurchaseResult.UserCancelled;
                    case PurchaseError.AppStoreUnavailable:
                        return PurchaseResult.AppStoreUnavailable;
                    case PurchaseError.PaymentNotAllowed:
                        return PurchaseResult.PaymentNotAllowed;
                    case PurchaseError.PaymentInvalid:
                        return PurchaseResult.PaymentInvalid;
                    case PurchaseError.ServiceUnavailable:
                        return PurchaseResult.ServiceUnavailable;
                    default:
                        return PurchaseResult.GeneralError;
                }
            }
            catch (Exception ex)
            {
                // Other exceptions are logged and fall through to return whatever result was set
                // before the failure.
                _logger.LogError(ex, "");
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return result;
        }

        #endregion
    }
}
