namespace JalneVik.Desktop.Services;

/// <summary>
/// What this PC does on the shop's network (network_config.json). Standalone, the default, and
/// Host use the local services; Client and PriceChecker use the host over HTTP.
/// </summary>
public enum MachineRole
{
    Standalone = 0,
    Host = 1,
    Client = 2,
    PriceChecker = 3
}
