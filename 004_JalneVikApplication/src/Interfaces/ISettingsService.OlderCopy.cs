/*
 * Declares asynchronous reads and writes of settings by string key, either as raw strings or typed
 * values.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface ISettingsService
{
    Task<string?> GetSettingAsync(string key);
    Task<T> GetSettingAsync<T>(string key, T defaultValue = default!);
    Task SetSettingAsync<T>(string key, T value);
    Task SetSettingAsync(string key, string value);
}
