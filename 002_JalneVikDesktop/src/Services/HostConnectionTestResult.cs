namespace JalneVik.Desktop.Services;

/// <summary>
/// Outcome of NetworkConfigService.TestHostConnectionAsync.
/// </summary>
public enum HostConnectionTestResult
{
    Success,
    WrongKey,
    TooManyAttempts,
    Unreachable
}
