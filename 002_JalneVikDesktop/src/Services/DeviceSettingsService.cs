using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using Serilog;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Per-device settings, stored in a small JSON file under <see cref="AppFolders"/>.
/// Writes are funnelled through a single semaphore so concurrent callers
/// cannot interleave a partial write.
/// </summary>
public class DeviceSettingsService : IDeviceSettingsService
{
    private readonly string _filePath;
    private readonly SemaphoreSlim _lock = new(1, 1);

    public DeviceSettingsService()
    {
        var dir = Path.Combine(AppFolders.LocalApplicationData, eaa.fkk.Mv());
        // Creating the folder up front lets the first write succeed; CreateDirectory does nothing
        // when the folder already exists.
        Directory.CreateDirectory(dir);
        _filePath = Path.Combine(dir, eaa.fkk.My());
    }

    public async Task<string?> GetSettingAsync(string key)
    {
        await _lock.WaitAsync();
        try
        {
            var values = await ReadAllAsync();
            return values.TryGetValue(key, out var value) ? value : null;
        }
        finally
        {
            _lock.Release();
        }
    }

    public async Task SetSettingAsync(string key, string value)
    {
        await _lock.WaitAsync();
        try
        {
            // Reading inside the lock makes each set a read-modify-write of the whole file, so
            // concurrent sets of different keys don't drop each other. A failed read (a locked
            // file) aborts the set so the other stored keys are kept; a file that is not valid
            // JSON holds nothing readable, so the set starts afresh and saving keeps working.
            var values = await ReadAllAsync(rethrowReadFailure: true);
            values[key] = value;

            var json = JsonSerializer.Serialize(values);
            await File.WriteAllTextAsync(_filePath, json);
        }
        finally
        {
            _lock.Release();
        }
    }

    public async Task<T?> GetSettingAsync<T>(string key, T? defaultValue = default)
    {
        // Read back as SetSettingAsync<T> stored it (invariant culture); a missing or unreadable
        // value gives the default.
        var value = await GetSettingAsync(key);
        if (string.IsNullOrEmpty(value)) return defaultValue;
        try { return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture); }
        catch { return defaultValue; }
    }

    public Task SetSettingAsync<T>(string key, T value)
    {
        // Invariant culture keeps stored values the same across device locales, e.g. 1.5 stays
        // "1.5" rather than "1,5". A null value is stored as an empty string.
        var stringValue = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        return SetSettingAsync(key, stringValue);
    }

    /// <param name="rethrowReadFailure">Set by a save: a file that could not be read is reported
    /// rather than read as empty, so the save does not overwrite it; invalid JSON still reads as empty.</param>
    private async Task<Dictionary<string, string>> ReadAllAsync(bool rethrowReadFailure = false)
    {
        // A missing file reads as no settings, so every key returns null.
        if (!File.Exists(_filePath))
            return new Dictionary<string, string>();

        try
        {
            var json = await File.ReadAllTextAsync(_filePath);
            // A JSON null literal deserializes to null, hence the fallback to an empty dictionary.
            return JsonSerializer.Deserialize<Dictionary<string, string>>(json)
                   ?? new Dictionary<string, string>();
        }
        catch (Exception ex) when (!rethrowReadFailure || ex is JsonException)
        {
            // Fail closed-but-empty: a corrupt file should not brick the app, but the caller
            // deserves to know why every previously-saved value just vanished.
            Log.Warning(ex, eaa.fkk.dUa(), _filePath);
            return new Dictionary<string, string>();
        }
    }
}
