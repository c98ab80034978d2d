namespace JalneVik.Desktop.Services;

/// <summary>
/// Reads and writes this PC's network_config.json.
/// </summary>
public interface INetworkConfigService
{
    NetworkConfig Load();
    void Save(NetworkConfig config);
}
