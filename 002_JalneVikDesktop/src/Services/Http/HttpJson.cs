/*
 * Shared JSON settings for the HTTP services.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace JalneVik.Desktop.Services.Http;

internal static class HttpJson
{
    /// <summary>
    /// Matches names case-insensitively and also serializes public fields.
    /// </summary>
    public static readonly JsonSerializerOptions Cfg = new() { PropertyNameCaseInsensitive = true, IncludeFields = true };
}
