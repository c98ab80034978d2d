namespace JalneVik.Desktop.Common;

/// <summary>
/// The host's user preference routes (UserPreferencesEndpoints), relative to the host address.
/// The preference key is appended directly to API_ROUTE_USER_PREFS.
/// </summary>
public static class Config
{
    public const string API_ROUTE_USER_PREFS = "api/user-preferences/";
    public const string API_ROUTE_USER_PREFS_FOR_USER = "api/user-preferences/for-user";
}
