/*
 * Loads and saves the network settings as JSON in a fixed file under the local application data
 * folder. It also offers static helpers to make an API key, list this machine's IPv4 addresses,
 * build a host's base address and test a connection to a host. Load falls back to default settings
 * when the file is missing or unreadable, while Save creates the folder first and overwrites the
 * file. The connection test builds its URL through HostBaseAddress, so it uses the same default
 * port.
 */
using JalneVik.Core.Constants;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json;

namespace JalneVik.Desktop.Services;

public class NetworkConfigService : INetworkConfigService
{
    public const int DefaultPort = 5230;

    private static readonly string _configPath = Path.Combine(
        AppFolders.LocalApplicationData, "JalneVik", "network_config.json");

    /// <summary>Generates a cryptographically random 8-character hex API key.</summary>
    public static string GenerateApiKey()
        => Convert.ToHexString(RandomNumberGenerator.GetBytes(4));

    /// <summary>Returns all non-loopback IPv4 addresses on this machine.</summary>
    public static List<string> GetAllLocalIPv4Addresses()
    {
        var result = new List<string>();
        try
        {
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up) continue;
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;

                foreach (var addr in nic.GetIPProperties().UnicastAddresses)
                {
                    if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                        result.Add(addr.Address.ToString());
                }
            }
        }
        catch (Exception ex) { Serilog.Log.Warning(ex, "Failed to enumerate network interfaces"); }
        // The same address string, reported by more than one interface or twice by one, is kept
        // only once.
        return result.Distinct().ToList();
    }

    /// <summary>
    /// The host's base address: a host address given as "host" uses the default port, one given as
    /// "host:port" its own port.
    /// </summary>
    public static Uri HostBaseAddress(string address)
    {
        var host = address.Trim();
        return new Uri(host.Contains(':') ? $"http://{host}/" : $"http://{host}:{DefaultPort}/");
    }

    /// <summary>Tests HTTP connectivity and API key handshake with the given host address.</summary>
    public static async Task<HostConnectionTestResult> TestHostConnectionAsync(string address, string apiKey)
    {
        try
        {
            // A request that runs past 4 seconds throws, and the catch below turns that into
            // Unreachable.
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(4) };
            if (!string.IsNullOrEmpty(apiKey))
                http.DefaultRequestHeaders.Add("X-Api-Key", apiKey);

            // The network status route answers a till that brings the key, before any sign-in.
            var url = new Uri(HostBaseAddress(address), "api/network/status");
            var resp = await http.GetAsync(url);

            if (resp.IsSuccessStatusCode) return HostConnectionTestResult.Success;
            if (resp.StatusCode == System.Net.HttpStatusCode.Unauthorized) return HostConnectionTestResult.WrongKey;
            if (resp.StatusCode == System.Net.HttpStatusCode.TooManyRequests) return HostConnectionTestResult.TooManyAttempts;
            // Any other status, such as 404 or 500, is reported as Unreachable.
            return HostConnectionTestResult.Unreachable;
        }
        catch { return HostConnectionTestResult.Unreachable; }
    }

    public NetworkConfig Load()
    {
        // With no file yet, the defaults apply: null host address and key, and a listen address of
        // 0.0.0.0.
        if (!File.Exists(_configPath)) return new NetworkConfig();
        try
        {
            var json = File.ReadAllText(_configPath);
            // A file holding the JSON literal null deserializes to null, which also falls back to
            // defaults.
            return JsonSerializer.Deserialize<NetworkConfig>(json) ?? new NetworkConfig();
        }
        catch (Exception ex)
        {
            Serilog.Log.Warning(ex, "Failed to load NetworkConfig from {Path}", _configPath);
            return new NetworkConfig();
        }
    }

    public void Save(NetworkConfig config)
    {
        // This creates the folder on the first save and does nothing when it already exists.
        Directory.CreateDirectory(Path.GetDirectoryName(_configPath)!);
        var json = JsonSerializer.Serialize(config);
        File.WriteAllText(_configPath, json);
    }
}
