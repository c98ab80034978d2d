using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Serilog;

namespace JalneVik.Server;

/// <summary>
/// UDP-broadcast server discovery listener. Clients broadcast a fixed magic string
/// to UDP 5231; this responder receives each request and replies with a small JSON
/// payload ({ "Name": ..., "HttpPort": ... }) containing the server's machine name
/// and the port the API is listening on.
///
/// Once started, the receive loop lives for the lifetime of the process.
/// </summary>
public static class NetworkDiscoveryResponder
{
    public const int DiscoveryPort = 5231;
    private const string RequestMagic = "JALNEVIK_DISCOVER_V1";

    private static UdpClient? _listener;

    /// <summary>
    /// Start listening for discovery broadcasts on the host's listen address (127.0.0.1 in runs
    /// and tests, so nothing from outside this machine reaches it). Idempotent — calling it twice does not
    /// create a second listener. Fire‑and‑forget receive loop; logs (does not throw) if
    /// the UDP port is unavailable.
    /// </summary>
    public static void Start(int httpPort, string listenAddress = "0.0.0.0")
    {
        // A second call returns here while a listener exists.
        if (_listener != null) return;

        try
        {
            // Throws if the port is already bound; the assignment then never happens, so _listener
            // stays null and a later Start can try again.
            _listener = new UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(listenAddress), DiscoveryPort));
            // The task is discarded; the loop catches its own errors, so none go unobserved.
            _ = ListenLoopAsync(_listener, httpPort);
            Log.Information("NetworkDiscoveryResponder: listening for discovery broadcasts on UDP {Port}", DiscoveryPort);
        }
        catch (Exception ex)
        {
            // Non‑fatal – the API still serves; clients just can't auto‑discover this server.
            // HTTP clients can still connect by typing the IP/port directly.
            Log.Warning(ex, "NetworkDiscoveryResponder: failed to start UDP listener on port {Port}", DiscoveryPort);
        }
    }

    private static async Task ListenLoopAsync(UdpClient listener, int httpPort)
    {
        // Machine name is captured once at startup — it shouldn't change at runtime, and
        // re‑reading it for every packet would just burn a syscall.
        var machineName = Environment.MachineName;

        // Only an ObjectDisposedException from ReceiveAsync ends this loop.
        while (true)
        {
            UdpReceiveResult result;
            try
            {
                // ReceiveAsync returns once a broadcast hits the port. Loop keeps the
                // responder alive across back‑to‑back probes.
                result = await listener.ReceiveAsync();
            }
            catch (ObjectDisposedException)
            {
                // Listener was disposed — graceful shutdown.
                break;
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "NetworkDiscoveryResponder: error receiving discovery broadcast");
                // Other receive errors skip to the next packet rather than stopping the responder.
                continue;
            }

            try
            {
                var text = Encoding.UTF8.GetString(result.Buffer);
                // Exact ordinal match; a trailing newline, a different case or any extra byte gets
                // no reply.
                if (text != RequestMagic) continue;

                // The default serializer has no naming policy, so the JSON keys are exactly Name
                // and HttpPort.
                var response = new { Name = machineName, HttpPort = httpPort };
                var payload = JsonSerializer.SerializeToUtf8Bytes(response);
                // The reply goes unicast to the sender's endpoint, not back to broadcast.
                await listener.SendAsync(payload, payload.Length, result.RemoteEndPoint);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "NetworkDiscoveryResponder: error replying to discovery broadcast from {Endpoint}", result.RemoteEndPoint);
            }
        }
    }
}
