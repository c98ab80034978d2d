namespace JalneVik.Desktop.Services;

public class NetworkConfig
{
    public MachineRole Role { get; set; }
    public string HostAddress { get; set; }
    public string ApiKey { get; set; }
}
