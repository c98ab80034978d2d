/*
 * SignalR hub that admits only connections sending the configured X-Api-Key header. It keeps a
 * static map from connection id to remote IP for non-loopback clients. Until SetApiKey runs, every
 * connection is aborted.
 */
using System.Collections.Concurrent;
using System.Linq;
using Microsoft.AspNetCore.SignalR;

namespace JalneVik.Server;

public class NetworkHub : Hub
{
    private static string? _apiKey;

    public static void SetApiKey(string apiKey) => _apiKey = apiKey;

    private static readonly ConcurrentDictionary<string, string> ConnectedClients = new();

    /// <summary>
    /// Counts distinct addresses, so several connections from one device count once.
    /// </summary>
    public static int GetConnectedDeviceCount()
        => ConnectedClients.Values.Distinct().Count();

    public static List<string> GetConnectedDeviceAddresses()
        => ConnectedClients.Values.Distinct().ToList();

    public override async Task OnConnectedAsync()
    {
        var httpContext = Context.GetHttpContext();
        var key = httpContext?.Request.Headers["X-Api-Key"].ToString();

        // The header is compared to the key ignoring letter case.
        if (string.IsNullOrEmpty(_apiKey) ||
            !string.Equals(key, _apiKey, System.StringComparison.OrdinalIgnoreCase))
        {
            Context.Abort();
            return;
        }

        var remoteIp = httpContext?.Connection.RemoteIpAddress;
        // Loopback connections are admitted but never tracked, so they don't appear in device
        // counts.
        if (remoteIp != null && System.Net.IPAddress.IsLoopback(remoteIp))
        {
            await base.OnConnectedAsync();
            return;
        }

        var deviceAddress = remoteIp?.ToString() ?? "unknown";
        ConnectedClients[Context.ConnectionId] = deviceAddress;

        await base.OnConnectedAsync();
    }

    public override async Task OnDisconnectedAsync(Exception? exception)
    {
        ConnectedClients.TryRemove(Context.ConnectionId, out _);
        await base.OnDisconnectedAsync(exception);
    }
}
