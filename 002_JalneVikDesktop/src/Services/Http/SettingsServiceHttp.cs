/*
 * Routes settings reads and writes either to a local device settings service, for keys listed in
 * DeviceOnlySettingsKeys.Keys, or to the server over HTTP. Typed reads go through the string read
 * and convert the returned text. For the business logo key, the path read from the server is
 * resolved locally and the file is downloaded if it is missing. Saving a logo uploads the bytes,
 * deletes the local copy and reads the setting again, so the file is fetched anew.
 */
using System.Net.Http.Json;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using Serilog;
namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// HTTP-based implementation of <see cref="ISettingsService"/> that delegates to the
/// server via <see cref="HttpClient"/>.
/// </summary>
public class SettingsServiceHttp : ISettingsService
{
    private readonly HttpClient _http;
    private readonly IDeviceSettingsService _deviceSettingsService;

    /// <summary>
    /// Initialises a new instance of <see cref="SettingsServiceHttp"/>.
    /// </summary>
    /// <param name="http">The HTTP client configured to point at the server.</param>
    /// <param name="deviceSettingsService">The local-only service for device-specific settings.</param>
    public SettingsServiceHttp(HttpClient http, IDeviceSettingsService deviceSettingsService)
    {
        _http = http;
        _deviceSettingsService = deviceSettingsService;
    }

    /// <inheritdoc />
    public async Task<string?> GetSettingAsync(string key)
    {
        // Device-only keys are answered locally and never reach the server.
        if (DeviceOnlySettingsKeys.Keys.Contains(key))
        {
            return await _deviceSettingsService.GetSettingAsync(key);
        }

        // Escaping keeps characters such as '/' or '?' in the key inside a single URL segment.
        var resolved = await _http.GetAsync<string>(ApiConstants.Settings + Uri.EscapeDataString(key));
        if (key == DeviceOnlySettingsKeys.BusinessLogo)
        {
            return await EnsureLogoExistsAsync(resolved);
        }
        return resolved;
    }

    private async Task<string?> EnsureLogoExistsAsync(string? logoPath)
    {
        var localPath = PathResolver.Resolve(logoPath);
        // An empty resolved path, or a file already on disk, is returned without any download.
        if (string.IsNullOrEmpty(localPath) || File.Exists(localPath)) return localPath;
        var filename = Path.GetFileName(localPath);
        // Only the file name is sent to the server, not the local folder.
        if (string.IsNullOrEmpty(filename)) return localPath;
        try
        {
            byte[] bytes = await _http.GetByteArrayAsync(ApiConstants.Logo + Uri.EscapeDataString(filename));
            var dir = Path.GetDirectoryName(localPath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            await File.WriteAllBytesAsync(localPath, bytes);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Failed to download logo {Filename} from server", filename);
        }
        return localPath;
    }

    /// <inheritdoc />
    public async Task<T> GetSettingAsync<T>(string key, T defaultValue = default!)
    {
        var value = await GetSettingAsync(key);
        // CashDrawer.IsEnabled defaults to false, not the given fallback, as on the host.
        if (key == "CashDrawer.IsEnabled") defaultValue = (T)(object)false;
        // Empty text yields the default; otherwise, for T of int?, "5" converts through int to 5,
        // while "abc" throws and the catch returns the default.
        if (string.IsNullOrEmpty(value)) return defaultValue;
        // The host answers with the stored text, converted here as the local settings service does.
        try { return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)); }
        catch { return defaultValue; }
    }

    /// <inheritdoc />
    public Task SetSettingAsync<T>(string key, T value) =>
        SetSettingAsync(key, value?.ToString() ?? string.Empty);

    /// <inheritdoc />
    public async Task SetSettingAsync(string key, string value)
    {
        if (DeviceOnlySettingsKeys.Keys.Contains(key))
        {
            await _deviceSettingsService.SetSettingAsync(key, value);
            return;
        }

        var response = await _http.PostAsJsonAsync(ApiConstants.Settings,
            new { Key = key, Value = value }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
    }

    /// <inheritdoc />
    public async Task<string?> SaveLogoAsync(byte[] imageBytes, string extension)
    {
        // An extension of "png" becomes ".png", and this alone is sent as the upload name.
        var filename = extension.StartsWith(".") ? extension : "." + extension;
        using var content = new ByteArrayContent(imageBytes);
        var response = await _http.PostAsync(ApiConstants.LogoUpload + Uri.EscapeDataString(filename), content);
        await response.EnsureSuccess();
        var currentLogo = await _http.GetAsync<string>(ApiConstants.Settings + Uri.EscapeDataString(DeviceOnlySettingsKeys.BusinessLogo));
        var localPath = PathResolver.Resolve(currentLogo);
        if (!string.IsNullOrEmpty(localPath) && File.Exists(localPath))
        {
            // Removing the stale local copy makes the next call's EnsureLogoExistsAsync download
            // the file again from the server.
            File.Delete(localPath);
        }
        return await GetSettingAsync(DeviceOnlySettingsKeys.BusinessLogo);
    }
}
