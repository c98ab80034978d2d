namespace JalneVik.Application.Interfaces;

/// <summary>Provides access to device-specific settings stored in the database.</summary>
public interface IDeviceSettingsService
{
    /// <summary>Gets a setting value by key.</summary>
    Task<string?> GetSettingAsync(string key);

    /// <summary>Sets a setting value by key.</summary>
    Task SetSettingAsync(string key, string value);

    /// <summary>Gets a setting value deserialized to type T.</summary>
    Task<T?> GetSettingAsync<T>(string key, T? defaultValue = default);

    /// <summary>Sets a setting value serialized from type T.</summary>
    Task SetSettingAsync<T>(string key, T value);
}
