namespace JalneVik.Application.Interfaces;

/// <summary>
/// Notifies connected peers of changes.
/// </summary>
public interface INetworkChangeNotifier
{
    /// <summary>Broadcasts a shared-setting change to all subscribed peers.</summary>
    Task NotifySettingChangedAsync(string key, string value);

    /// <summary>
    /// Notifies one specific user's sessions of a preference change.
    /// </summary>
    Task NotifyUserPreferenceChangedAsync(int userId, string key, string value);

    /// <summary>
    /// Broadcast after a product promotional-price change.
    /// </summary>
    Task NotifyProductPromotionsChangedAsync(int productId);
}
