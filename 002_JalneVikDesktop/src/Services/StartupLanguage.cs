/*
 * Settles which UI language a database uses. An already saved value wins; otherwise the
 * launch-time language, or the "ar" default, is stored and returned.
 */
using JalneVik.Application.Interfaces;
using Serilog;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Persists the login-screen language into the settings DB on first successful login.
/// </summary>
public static class StartupLanguage
{
    public const string Key = "App_Language";
    public const string Default = "ar";

    public static bool IsSupported(string? code)

        => code is "en" or "ar" or "tr";

    /// <summary>
    /// If the just-opened DB has no saved language yet, apply the launch-time value.
    /// Returns <see cref="Default"/> when the launch-time value is empty or unsupported.
    /// </summary>
    public static async Task<string> ForDatabaseAsync(ISettingsService settings, string? startupLanguage)
    {
        var existing = await settings.GetSettingAsync(Key);
        // A saved value is returned as stored, without an IsSupported check.
        if (!string.IsNullOrEmpty(existing))
            return existing;

        var chosen = IsSupported(startupLanguage) ? startupLanguage! : Default;
        // A failed write is only logged and the chosen language is still returned. Because nothing
        // was stored, the next call will choose again.
        try
        {
            await settings.SetSettingAsync(Key, chosen);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Could not persist startup language");
        }

        return chosen;
    }
}
