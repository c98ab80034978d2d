using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Serilog;

namespace JalneVik.Desktop.Services;

public record DiscoveredHost(string IpAddress, string MachineName);

/// <summary>
/// Discovers JalneVik POS hosts on the local network.
///
/// Hosts listen for the probe on UDP port 5231.
/// The client broadcasts "JALNEVIK_DISCOVER_V1" and waits for a JSON reply:
///   { "Name": "HOSTNAME", "HttpPort": 5230 }
///
/// Discovery broadcasts on all subnet broadcast addresses (DirectedBroadcast)
/// and also on 255.255.255.255 (limited broadcast).
/// Sends 3 rounds: immediately, after 600ms, then 900ms later — catching slow-starting servers.
/// When the JALNEVIK_DISCOVERY_ADDRESSES setting (environment) names addresses (comma-separated),
/// the probe goes to those instead; runs and tests set it to 127.0.0.1.
/// </summary>
public static class NetworkDiscoveryService
{
    private const int BeaconPort = JalneVik.Server.NetworkDiscoveryResponder.DiscoveryPort;
    private const string Probe = "JALNEVIK_DISCOVER_V1";

    private static readonly int[] ResendDelaysMs = { 600, 900 };

    /// <summary>The setting that names the probe's target addresses in place of the broadcasts.</summary>
    public const string AddressesSetting = "JALNEVIK_DISCOVERY_ADDRESSES";

    /// <summary>Collect all subnet broadcast addresses (needed for WiFi/router networks).</summary>
    private static List<IPAddress> GetBroadcastAddresses()
    {
        if (Environment.GetEnvironmentVariable(AddressesSetting) is { Length: > 0 } targets)
            return targets.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(IPAddress.Parse).ToList();
        var addrs = new List<IPAddress> { IPAddress.Broadcast }; // 255.255.255.255
        try
        {
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up) continue;

                foreach (var addr in nic.GetIPProperties().UnicastAddresses)
                {
                    if (addr.Address.AddressFamily != AddressFamily.InterNetwork) continue;
                    if (IPAddress.IsLoopback(addr.Address)) continue;

                    var mask = addr.IPv4Mask?.GetAddressBytes();
                    if (mask == null || mask.Length != 4) continue;

                    var ip = addr.Address.GetAddressBytes();
                    var bc = new byte[4];
                    for (int i = 0; i < 4; i++)
                        bc[i] = (byte)(ip[i] | ~mask[i]);
                    addrs.Add(new IPAddress(bc));
                }
            }
        }
        catch (Exception ex) { Log.Warning(ex, "Failed to enumerate network interfaces for broadcast"); }
        return addrs.Distinct().ToList();
    }

    /// <summary>
    /// Broadcasts probe on all subnet broadcast addresses at staggered intervals.
    /// Returns all unique hosts that responded within <paramref name="timeout"/>.
    /// </summary>
    public static async Task<List<DiscoveredHost>> DiscoverHostsAsync(TimeSpan timeout, Action<DiscoveredHost>? onFound = null)
    {
        var cache = new Dictionary<string, DiscoveredHost>();

        using var udp = new UdpClient();
        udp.EnableBroadcast = true;

        var probeData = Encoding.UTF8.GetBytes(Probe);
        var broadcasts = GetBroadcastAddresses();

        using var cts = new CancellationTokenSource(timeout);

        async Task SendProbeAsync()
        {
            foreach (var bcAddr in broadcasts)
            {
                try
                {
                    await udp.SendAsync(probeData, probeData.Length,
                        new IPEndPoint(bcAddr, BeaconPort));
                }
                catch (Exception sendEx) { Log.Warning(sendEx, "Failed to send discovery probe to {Addr}", bcAddr); }
            }
        }

        // Staggered resends to catch slow-restarting servers.
        async Task ResendLoopAsync()
        {
            try
            {
                foreach (var delayMs in ResendDelaysMs)
                {
                    await Task.Delay(delayMs, cts.Token);
                    await SendProbeAsync();
                }
            }
            catch (OperationCanceledException) { }
            catch (ObjectDisposedException) { }
        }

        await SendProbeAsync();
        var resendTask = Task.Run(ResendLoopAsync);

        // Collect all unique hosts until the timeout elapses.
        while (true)
        {
            UdpReceiveResult packet;
            try
            {
                packet = await udp.ReceiveAsync(cts.Token);
            }
            catch (OperationCanceledException) { break; }
            catch (Exception ex) { Log.Warning(ex, "UDP receive error during discovery"); break; }

            try
            {
                var response = JsonSerializer.Deserialize<BeaconResponse>(packet.Buffer);
                if (response?.Name != null)
                {
                    var ip = packet.RemoteEndPoint.Address.ToString();
                    var discovered = new DiscoveredHost(ip, response.Name);
                    bool isNew = !cache.ContainsKey(ip);
                    cache[ip] = discovered;
                    if (isNew) onFound?.Invoke(discovered);
                }
            }
            catch { }
        }

        cts.Cancel();
        try { await resendTask; } catch { }

        return cache.Values.OrderBy(h => h.MachineName).ToList();
    }

    private record BeaconResponse(
        string? Name,
        int HttpPort);
}
