using System.Collections.Concurrent;
using System.Net;
using Microsoft.AspNetCore.SignalR;
using Serilog;

namespace JalneVik.Server;

public class NetworkHub : Hub
{
    // Track connected clients: ConnectionId -> ClientAddress (IP).
    static readonly ConcurrentDictionary<string, string> ConnectedClients = new();
    /// <summary>
    /// Null until SetApiKey runs; until then every connection is aborted.
    /// </summary>
    static string? _apiKey;

    /// <summary>
    /// Set the expected API key for SignalR connections. Every peer must present
    /// this in its X‑Api‑Key header or its connection is aborted.
    /// </summary>
    public static void SetApiKey(string apiKey) => _apiKey = apiKey;

    /// <summary>
    /// Number of distinct connected remote device addresses.
    /// </summary>
    public static int GetConnectedDeviceCount()
    {
        // Counts addresses, not connections: three connections from two IPs give 2.
        return ConnectedClients.Values.Distinct().Count();
    }

    /// <summary>
    /// List of connected remote device IP addresses (distinct).
    /// </summary>
    public static List<string> GetConnectedDeviceAddresses()
    {
        return ConnectedClients.Values.Distinct().ToList();
    }

    public override async Task OnConnectedAsync()
    {
        var http = Context.GetHttpContext();
        var apiKey = http?.Request.Headers["X-Api-Key"].ToString();
        // Fixed-time and case-insensitive comparison; a missing header gives an empty string.
        var isPresented = !string.IsNullOrEmpty(_apiKey) &&
                          FailedKeyLimiter.FixedTimeEqualsIgnoreCase(apiKey, _apiKey);
        if (string.IsNullOrEmpty(_apiKey) || !isPresented)
        {
            Context.Abort(); // key not presented / invalid / not yet loaded → close
            return;
        }

        var remoteIp = http?.Connection.RemoteIpAddress;

        // Loopback peers are accepted but not counted as connected devices.
        if (remoteIp != null && IPAddress.IsLoopback(remoteIp))
        {
            // Loopback connections are never added, so the TryRemove on disconnect simply finds
            // nothing.
            await base.OnConnectedAsync();
            return;
        }

        // Remote peer with a valid API key — register the presence mapping.
        var clientAddress = remoteIp?.ToString() ?? "unknown";
        ConnectedClients[Context.ConnectionId] = clientAddress;
        await base.OnConnectedAsync();
    }

    public override async Task OnDisconnectedAsync(Exception? exception)
    {
        ConnectedClients.TryRemove(Context.ConnectionId, out _);
        await base.OnDisconnectedAsync(exception);
    }
}
