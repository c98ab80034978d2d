/*
 * Supplies the per-user local and roaming application-data roots, plus the folder and file names
 * used under them. Each root comes from Environment.GetFolderPath unless SetDefaultFolders has
 * stored an override.
 */
namespace JalneVik.Core.Constants;

public static class AppFolders
{
    private static string? _localApplicationDataOverride;
    private static string? _applicationDataOverride;

    /// <summary>The program's own folder under either data folder.</summary>
    public const string AppFolderName = "JalneVik";
    /// <summary>Under LocalApplicationData: the branding folder that the host serves logos from.</summary>
    public const string Branding = AppFolderName;
    public const string Logos = "branding";
    public const string MobileSettingsFile = "mobile_settings.json";

    /// <summary>
    /// Evaluated on every read, so a SetDefaultFolders call takes effect immediately for all later
    /// callers. Until that call, the OS folder is queried each time.
    /// </summary>
    public static string LocalApplicationData =>
        _localApplicationDataOverride ?? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
    
    public static string ApplicationData =>
        _applicationDataOverride ?? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

    /// <summary>
    /// Both overrides are replaced together. A null passed anyway clears that override, and the
    /// property falls back to the OS folder.
    /// </summary>
    internal static void SetDefaultFolders(string localApplicationData, string applicationData)
    {
        _localApplicationDataOverride = localApplicationData;
        _applicationDataOverride = applicationData;
    }
}
