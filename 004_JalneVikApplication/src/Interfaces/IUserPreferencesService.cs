namespace JalneVik.Application.Interfaces;

/// <summary>
/// Service for managing per-user preferences. Mirrors <see
/// cref="ISettingsService"/> but is keyed by user.
/// </summary>
public interface IUserPreferencesService
{
    Task<string?> GetPreferenceAsync(string key);
    /// <summary>
    /// The typed overload takes a fallback value for the key.
    /// </summary>
    Task<T?> GetPreferenceAsync<T>(string key, T? defaultValue = default);
    Task SetPreferenceAsync<T>(string key, T? value);
    Task SetPreferenceAsync(string key, string? value);
    /// <summary>Sets the preference under an explicit user id rather than the
    /// one the current <see cref="IUserSession"/> stamps.</summary>
    Task SetPreferenceForUserAsync(int userId, string key, string value);
}
