/*
 * Turns a failed HTTP response into a ServerBusinessException, preferring a message read from the
 * JSON body, translated when possible.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace JalneVik.Desktop.Services.Http;

internal static class HttpExtensions
{
    public static async Task EnsureSuccessAsync(this HttpResponseMessage r)
    {
        if (r.IsSuccessStatusCode) return;
        // Any error while reading or parsing the body is swallowed, so msg stays null and the
        // status-based text is used.
        string msg = null; try { var b = await r.Content.ReadAsStringAsync(); if (!string.IsNullOrWhiteSpace(b)) { using var d = JsonDocument.Parse(b); if (d.RootElement.TryGetProperty(eaa.fkk.dXN(), out var e)) msg = e.GetString(); } } catch { }
        // Translation needs a body message, the response header and a registered localization
        // service.
        if (msg != null && r.Headers.TryGetValues(eaa.fkk.dXn(), out var langs))
            if (App.Services?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService)) is JalneVik.Desktop.Services.ILocalizationService loc)
                msg = HostMessage.InClientLanguage(msg, langs.FirstOrDefault(), loc);
        // Without a body message, the text is built from the numeric status code and its enum
        // name.
        throw new ServerBusinessException(msg ?? eaa.fkk.dXO() + (int)r.StatusCode + eaa.fkk.ace() + r.StatusCode + eaa.fkk.BWu());
    }
}
