using Microsoft.AspNetCore.SignalR;
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

// INetworkChangeNotifier implementation for the hosted server. Broadcasts fan out to all
// SignalR clients; when the hub host is not running, every call is a no-op.
public class NetworkChangeNotifier : INetworkChangeNotifier
{
    public async Task NotifySettingChangedAsync(string key, string value)
    {
        // Read on each call, not cached, so broadcasts start working once the hub host comes up;
        // the local copy keeps the null check and the send on the same instance.
        var host = JalneVikServerHost.HubContext;
        if (host == null) return;
        // The event name strings must match the handler names the tills register.
        await host.Clients.All.SendAsync("SettingChanged", key, value);
    }

    public async Task NotifyUserPreferenceChangedAsync(int userId, string key, string value)
    {
        var host = JalneVikServerHost.HubContext;
        if (host == null) return;
        await host.Clients.All.SendAsync("UserPreferenceChanged", userId, key, value);
    }

    public async Task NotifyProductPromotionsChangedAsync(int productId)
    {
        var host = JalneVikServerHost.HubContext;
        if (host == null) return;
        await host.Clients.All.SendAsync("ProductPromotionsChanged", productId);
    }
}
