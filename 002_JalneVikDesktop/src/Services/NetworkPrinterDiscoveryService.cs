using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Serilog;

namespace JalneVik.Desktop.Services
{
    /// <summary>
    /// Scans the LAN for candidate network printers (RAW printing on port 9100).
    /// Uses a subnet sweep with ICMP ping, in pure managed code — no mDNS dependency.
    ///
    /// When the JALNEVIK_DISCOVERY_ADDRESSES setting (environment) names addresses (comma-separated),
    /// only those are probed. Scan errors are logged, never thrown.
    /// </summary>
    public static class NetworkPrinterDiscoveryService
    {
        public const int RawPrintPort = 9100;
        private const int PingTimeoutMs = 400;
        private const int MinMaskBits = 20; // Subnets larger than /20 are skipped — safety cap

        /// <summary>
        /// Returns IP addresses of hosts on local subnets that answer a ping.
        /// If timeout elapses, returns whatever was found so far.
        /// </summary>
        /// <param name="timeout">Maximum time allowed for the complete scan.</param>
        /// <param name="onFound">Optional callback invoked immediately when a host is found.</param>
        public static async Task<List<string>> DiscoverAsync(
            TimeSpan timeout,
            Action<string>? onFound = null)
        {
            var found = new HashSet<string>();
            var localIPs = GetLocalSubnetAddresses();

            if (localIPs.Count == 0)
                return new List<string>();

            using var cts = new CancellationTokenSource(timeout);

            var tasks = localIPs.Select(ip => ProbeHost(ip, found, onFound, cts.Token)).ToList();

            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                Log.Warning(ex, "Printer discovery scan encountered an error");
            }

            return found.OrderBy(x => x, StringComparer.Ordinal).ToList();
        }

        private static List<string> GetLocalSubnetAddresses()
        {
            if (Environment.GetEnvironmentVariable(NetworkDiscoveryService.AddressesSetting) is { Length: > 0 } targets)
                return targets.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
            var candidates = new List<string>();

            try
            {
                foreach (var iface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (iface.OperationalStatus != OperationalStatus.Up ||
                        iface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        continue;

                    foreach (var addr in iface.GetIPProperties().UnicastAddresses)
                    {
                        if (addr.Address.AddressFamily != AddressFamily.InterNetwork) continue;
                        if (IPAddress.IsLoopback(addr.Address)) continue;

                        var mask = addr.IPv4Mask?.GetAddressBytes();
                        if (mask == null || mask.Length != 4) continue;

                        var maskBits = mask.Sum(b => System.Numerics.BitOperations.PopCount(b));
                        if (maskBits < MinMaskBits) continue; // subnet too large — skip safety

                        var ipBytes = addr.Address.GetAddressBytes();
                        var ip = BitConverter.ToUInt32(new[] { ipBytes[3], ipBytes[2], ipBytes[1], ipBytes[0] }, 0);
                        var maskUint = BitConverter.ToUInt32(new[] { mask[3], mask[2], mask[1], mask[0] }, 0);
                        var network = ip & maskUint;
                        var broadcast = network | ~maskUint;

                        // Sweep host range (skip network address and broadcast)
                        for (uint i = network + 1; i < broadcast; i++)
                        {
                            var hostBytes = BitConverter.GetBytes(i);
                            candidates.Add($"{hostBytes[3]}.{hostBytes[2]}.{hostBytes[1]}.{hostBytes[0]}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Printer discovery: failed to enumerate network interfaces");
            }

            return candidates.Distinct().ToList();
        }

        private static async Task ProbeHost(
            string ip,
            HashSet<string> found,
            Action<string>? onFound,
            CancellationToken ct)
        {
            try
            {
                using var ping = new System.Net.NetworkInformation.Ping();
                var reply = await ping.SendPingAsync(ip, TimeSpan.FromMilliseconds(PingTimeoutMs), cancellationToken: ct);
                if (reply.Status != System.Net.NetworkInformation.IPStatus.Success)
                    return;

                lock (found)
                {
                    if (found.Add(ip))
                        onFound?.Invoke(ip);
                }
            }
            catch
            {
                // Individual probe failures are normal — silently skip
            }
        }
    }
}
