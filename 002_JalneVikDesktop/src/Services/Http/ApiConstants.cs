namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// The host's settings and branding routes (SettingsEndpoints, BrandingEndpoints), relative to the
/// host address. The key, file name or extension is appended directly.
/// </summary>
internal static class ApiConstants
{
    public const string Settings = "api/settings/";
    public const string Logo = "api/branding/";
    public const string LogoUpload = "api/branding/logo?ext=";
}
