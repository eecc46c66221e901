using FantasyNameGenerator.Models;
using FantasyNameGenerator.Models.Enums;

namespace FantasyNameGenerator.Services
{
    /// <summary>
    /// The billing interface
    /// </summary>
    public interface IBillingService
    {
        /// <summary>
        /// Check the purchased theme
        /// </summary>
        /// <param name="themes">Theme list</param>
        /// <returns>Returns theme list</returns>
        Task<List<ThemeModel>> CheckPurchasedThemes(List<ThemeModel> themes);

        /// <summary>
        /// Check is pro purchased
        /// </summary>
        Task<bool> CheckIsProPurchased();

        /// <summary>
        /// Purchase item
        /// </summary>
        /// <param name="product_id">product id</param>
        Task<PurchaseResult> PurchaseItem(string product_id);
    }
}
