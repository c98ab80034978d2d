using Microsoft.AspNetCore.SignalR;
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

/// <summary>
/// Broadcasts SignalR change events to every connected client.
/// Only non-sensitive keys should be passed to NotifySettingChangedAsync — sensitive
/// setting values must never be pushed here.
/// </summary>
public class NetworkChangeNotifier : INetworkChangeNotifier
{
    public async Task NotifySettingChangedAsync(string key, string value)
    {
        var hubContext = JalneVikServerHost.HubContext;
        if (hubContext is null) return; // server not yet started (e.g. test environment)
        await hubContext.Clients.All.SendAsync("SettingChanged", key, value);
    }

    public async Task NotifyUserPreferenceChangedAsync(int userId, string key, string value)
    {
        var hubContext = JalneVikServerHost.HubContext;
        if (hubContext is null) return;
        await hubContext.Clients.All.SendAsync("UserPreferenceChanged", userId, key, value);
    }

    public async Task NotifyProductPromotionsChangedAsync(int productId)
    {
        var hubContext = JalneVikServerHost.HubContext;
        if (hubContext is null) return;
        await hubContext.Clients.All.SendAsync("ProductPromotionsChanged", productId);
    }
}
