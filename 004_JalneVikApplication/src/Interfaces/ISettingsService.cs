namespace JalneVik.Application.Interfaces;

/// <summary>
/// Service for managing application-wide system settings.
/// </summary>
public interface ISettingsService
{
    Task<string?> GetSettingAsync(string key);
    /// <summary>
    /// The typed overload takes a fallback value for the key.
    /// </summary>
    Task<T?> GetSettingAsync<T>(string key, T? defaultValue = default);
    Task SetSettingAsync<T>(string key, T? value);
    Task SetSettingAsync(string key, string? value);
    
    /// <summary>
    /// Saves a logo image and returns its path.
    /// </summary>
    Task<string> SaveLogoAsync(byte[] imageBytes, string extension);
}
