using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Serilog;

namespace JalneVik.Server;

/// <summary>
/// UDP broadcast responder that lets a mobile client running on the same
/// network discover the server's HTTP port without the user having to type
/// the IP address manually.
/// </summary>
public static class NetworkDiscoveryResponder
{
    /// <summary>Well-known UDP port the responder listens on.</summary>
    public const int DiscoveryPort = 5231;

    private const string RequestMagic = "JALNEVIK_DISCOVER_V1";

    private static UdpClient? _listener;

    /// <summary>
    /// Starts listening for discovery broadcasts. Safe to call more than once — subsequent
    /// calls are ignored while the listener is already running.
    /// </summary>
    public static void Start(int httpPort)
    {
        if (_listener is not null) return;

        try
        {
            _listener = new UdpClient(DiscoveryPort);
            _ = ListenLoopAsync(_listener, httpPort);
            Log.Information("NetworkDiscoveryResponder: listening for discovery broadcasts on UDP {Port}", DiscoveryPort);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "NetworkDiscoveryResponder: failed to start UDP listener on port {Port}", DiscoveryPort);
        }
    }

    private static async Task ListenLoopAsync(UdpClient listener, int httpPort)
    {
        var machineName = Environment.MachineName;
        while (true)
        {
            UdpReceiveResult result;
            try { result = await listener.ReceiveAsync(); }
            catch (ObjectDisposedException) { break; }
            catch (Exception ex)
            {
                Log.Warning(ex, "NetworkDiscoveryResponder: error receiving discovery broadcast");
                continue;
            }

            try
            {
                var request = Encoding.UTF8.GetString(result.Buffer);
                if (request != RequestMagic) continue;   // not one of ours

                var responseBytes = JsonSerializer.SerializeToUtf8Bytes(new
                {
                    serverName = machineName,
                    httpPort = httpPort
                });
                await listener.SendAsync(responseBytes, responseBytes.Length, result.RemoteEndPoint);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "NetworkDiscoveryResponder: error replying to discovery broadcast from {Endpoint}", result.RemoteEndPoint);
            }
        }
    }
}
