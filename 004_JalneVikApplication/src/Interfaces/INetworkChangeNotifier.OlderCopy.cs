using System.Threading.Tasks;

namespace JalneVik.Application.Interfaces
{
    /// <summary>
    /// Tells every cashier/computer connected to the same company database that one
    /// specific row they might be viewing has changed, so the matching open page can
    /// refresh just that row instead of reloading its whole list manually.
    /// </summary>
    public interface INetworkChangeNotifier
    {
        /// <summary>
        /// Each call names exactly one changed row or key, so a receiving page can refresh only
        /// that entry.
        /// </summary>
        Task NotifySettingChangedAsync(string key, string value);
        Task NotifyUserPreferenceChangedAsync(int userId, string key, string value);
        Task NotifyProductPromotionsChangedAsync(int productId);
    }
}
