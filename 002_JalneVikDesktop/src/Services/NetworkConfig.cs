namespace JalneVik.Desktop.Services;

public class NetworkConfig
{
    public MachineRole Role { get; set; }
    public string HostAddress { get; set; }
    public string ApiKey { get; set; }
    /// <summary>Where a Host's server listens; runs and tests on one machine use 127.0.0.1.</summary>
    public string ListenAddress { get; set; } = "0.0.0.0";
}
