// Stand-in for Plugin.InAppBilling (not served by NuGet here) and the app store behind it. It holds no
// purchases, and a purchase is not completed: it fails with PurchaseError (BillingUnavailable), so every
// check answers unpaid. Only a test's own call may put purchases into it or let a purchase complete.
namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Purchased,
        Canceled,
        Pending
    }

    public enum PurchaseError
    {
        BillingUnavailable,
        UserCancelled,
        AppStoreUnavailable,
        PaymentNotAllowed,
        PaymentInvalid,
        ServiceUnavailable,
        GeneralError
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString()) => PurchaseError = error;

        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public DateTime TransactionDateUtc { get; set; }
        public string ProductId { get; set; }
        public PurchaseState State { get; set; }
        public bool? IsAcknowledged { get; set; }
        public string TransactionIdentifier { get; set; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesHistoryAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null);
        Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
    }

    public static class CrossInAppBilling
    {
        public static bool IsSupported => true;

        public static IInAppBilling Current { get; set; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        /// <summary>Purchases the store holds; empty unless a test adds some.</summary>
        public List<InAppBillingPurchase> Purchases { get; } = new();

        /// <summary>Past purchases, refunded ones included; empty unless a test adds some.</summary>
        public List<InAppBillingPurchase> History { get; } = new();

        /// <summary>What a purchase fails with while no test has let it complete.</summary>
        public PurchaseError PurchaseError { get; set; } = PurchaseError.BillingUnavailable;

        /// <summary>Set by a test only: the purchases then complete.</summary>
        public bool CompletePurchases { get; set; }

        public bool IsConnected { get; private set; }

        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(IsConnected = true);

        public Task DisconnectAsync()
        {
            IsConnected = false;
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
            => Task.FromResult<IEnumerable<InAppBillingPurchase>>(Purchases.ToList());

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesHistoryAsync(ItemType itemType)
            => Task.FromResult<IEnumerable<InAppBillingPurchase>>(History.ToList());

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null)
        {
            if (!IsConnected || !CompletePurchases)
                throw new InAppBillingPurchaseException(IsConnected ? PurchaseError : PurchaseError.ServiceUnavailable);

            var purchase = new InAppBillingPurchase
            {
                Id = Guid.NewGuid().ToString(),
                TransactionIdentifier = Guid.NewGuid().ToString(),
                ProductId = productId,
                State = PurchaseState.Purchased,
                IsAcknowledged = false,
                TransactionDateUtc = DateTime.UtcNow
            };
            Purchases.Add(purchase);
            History.Add(purchase);
            return Task.FromResult(purchase);
        }

        /// <summary>Acknowledges the store's purchases with these transaction ids; an unknown id fails.</summary>
        public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
        {
            var results = transactionIdentifier.Select(id =>
            {
                var purchase = Purchases.FirstOrDefault(p => p.TransactionIdentifier == id);
                if (purchase != null) purchase.IsAcknowledged = true;
                return (id, purchase != null);
            }).ToList();
            return Task.FromResult<IEnumerable<(string Id, bool Success)>>(results);
        }
    }
}
