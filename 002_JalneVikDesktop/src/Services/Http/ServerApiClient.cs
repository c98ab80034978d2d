/*
 * GetAsync and PostAsync send the request and return null for a 404 or an explicitly empty body.
 * Otherwise they go through EnsureSuccess before deserializing with the shared options.
 * EnsureSuccess throws the failed reply's error field, translated when the host sends a language
 * header.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// Shared helpers for the HTTP service clients: extracting a readable error from a response, the
/// shared JSON options, and the Get / Post boilerplate that otherwise repeats across every client.
/// </summary>
internal static class ServerApiClient
{
    /// <summary>
    /// Case-insensitive names let camelCase JSON bind to PascalCase members, and IncludeFields also
    /// serializes public fields.
    /// </summary>
    public static JsonSerializerOptions JsonOptions { get; } = new()
    {
        PropertyNameCaseInsensitive = true,
        IncludeFields = true,
    };

    /// <summary>
    /// GET and deserialize the body, or null when the resource is absent (404) or the body is empty;
    /// any other non-success status throws.
    /// </summary>
    public static async Task<T?> GetAsync<T>(this HttpClient http, string url)
    {
        var resp = await http.GetAsync(url);
        // This check runs before EnsureSuccess, which would otherwise throw on a 404.
        if (resp.StatusCode == HttpStatusCode.NotFound)
            return default;
        await resp.EnsureSuccess();
        // ContentLength is null when the length is unknown, as with chunked replies, so only an
        // explicit zero skips parsing.
        if (resp.Content.Headers.ContentLength == 0)
            return default;
        return await resp.Content.ReadFromJsonAsync<T>(JsonOptions);
    }

    /// <summary>
    /// POST as JSON and deserialize the body, or null when the resource is absent (404) or the body is
    /// empty; any other non-success status throws.
    /// </summary>
    public static async Task<T?> PostAsync<T>(this HttpClient http, string url, object body)
    {
        var resp = await http.PostAsJsonAsync(url, body, JsonOptions);
        if (resp.StatusCode == HttpStatusCode.NotFound)
            return default;
        await resp.EnsureSuccess();
        if (resp.Content.Headers.ContentLength == 0)
            return default;
        return await resp.Content.ReadFromJsonAsync<T>(JsonOptions);
    }

    /// <summary>
    /// Throws a <see cref="ServerBusinessException"/> when the response is not successful, carrying the
    /// host's error field (in the client's language when the host names its own language), or a
    /// status-code text when the body holds no message.
    /// </summary>
    public static async Task EnsureSuccess(this HttpResponseMessage resp)
    {
        if (resp.IsSuccessStatusCode)
            return;
        // Stays null when the body is empty or not JSON, has no error, or its error is not a
        // string; those failures are swallowed.
        string? body = null;
        try
        {
            var raw = await resp.Content.ReadAsStringAsync();
            // Every host reply is JSON, with the text in its error field.
            if (!string.IsNullOrWhiteSpace(raw))
            {
                using var doc = JsonDocument.Parse(raw);
                if (doc.RootElement.TryGetProperty("error", out var message))
                    body = message.GetString();
            }
        }
        catch
        {
        }
        // Only the first header value is used as the host language.
        if (body != null && resp.Headers.TryGetValues("X-Error-Language", out var values) &&
            App.Services?.GetService(typeof(ILocalizationService)) is ILocalizationService localisation)
        {
            // The host names the language its message is written in; render it in the client's language.
            body = Services.Http.HostMessage.InClientLanguage(body, values.FirstOrDefault(), localisation);
        }
        // Example: a 500 with no message gives "Request failed with status code 500
        // (InternalServerError)".
        throw new ServerBusinessException(body ?? $"Request failed with status code {(int)resp.StatusCode} ({resp.StatusCode})");
    }
}
