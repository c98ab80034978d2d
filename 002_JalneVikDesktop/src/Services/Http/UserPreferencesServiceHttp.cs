/*
 * Reads and writes the current user's preferences, and one other user's, through HTTP calls to the
 * host, with every value carried as text. The generic getter fetches that text and converts it to
 * the requested type, so a missing value or one that fails to convert comes back as the given
 * default. The setters post a small JSON body with the shared serializer options and pass the
 * response to EnsureSuccess.
 */
using System.Net.Http;
using System.Net.Http.Json;

using JalneVik.Desktop.Common;

using JalneVik.Application.Interfaces;

namespace JalneVik.Desktop.Services.Http;

public class UserPreferencesServiceHttp : IUserPreferencesService
{
    private readonly HttpClient _http;

    public UserPreferencesServiceHttp(HttpClient http)
    {
        _http = http;
    }

    public Task<string?> GetPreferenceAsync(string key)
        => _http.GetAsync<string>(Config.API_ROUTE_USER_PREFS + Uri.EscapeDataString(key));

    public async Task<T?> GetPreferenceAsync<T>(string key, T? defaultValue = default)
    {
        var value = await GetPreferenceAsync(key);
        // For a nullable T such as int?, the conversion targets int, so the text "5" becomes 5.
        if (value is null) return defaultValue;
        // The host answers with the stored text; one that does not convert gives the default.
        try { return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)); }
        catch { return defaultValue; }
    }

    public Task SetPreferenceAsync<T>(string key, T value)
        => SetPreferenceAsync(key, value?.ToString() ?? string.Empty);

    public async Task SetPreferenceForUserAsync(int userId, string key, string value)
    {
        // Unlike the plain setter, the body names the user the preference belongs to.
        var resp = await _http.PostAsJsonAsync(Config.API_ROUTE_USER_PREFS_FOR_USER,
            new { UserId = userId, Key = key, Value = value }, ServerApiClient.JsonOptions);
        await resp.EnsureSuccess();
    }

    public async Task SetPreferenceAsync(string key, string value)
    {
        var resp = await _http.PostAsJsonAsync(Config.API_ROUTE_USER_PREFS,
            new { Key = key, Value = value }, ServerApiClient.JsonOptions);
        await resp.EnsureSuccess();
    }
}
