using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Avalonia;
using Avalonia.Threading;
using JalneVik.Core.Interfaces;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// Surfaces the server's error message to the desktop UI.
/// - On success or 404 the response passes through untouched.
/// - Otherwise the message is read from the JSON body, translated into the
///   client's language when the server answered in another one, and thrown as a
///   <see cref="ServerBusinessException"/>. Without a readable message the
///   exception carries the status code instead.
/// </summary>
public class ServerErrorTranslationHandler : DelegatingHandler
{
    private readonly IStringLocalizer? _localizer;

    public ServerErrorTranslationHandler(IStringLocalizer? localizer = null)
    {
        _localizer = localizer;
    }

    // The translation is resolved on the UI thread, where the localizer's
    // current language is read.
    private async Task<string> TranslateAsync(string message, HttpResponseMessage response)
    {
        string result;
        // Without a localizer or a language header, the server's message is used as received.
        if (_localizer != null && response.Headers.TryGetValues(eaa.fkk.dXn(), out var values))
        {
            var language = values.FirstOrDefault();
            // An empty header value or the client's own language means no translation is needed.
            if (string.IsNullOrEmpty(language) || language == _localizer.CurrentLanguage)
            {
                result = message;
            }
            else if (Avalonia.Application.Current == null || Dispatcher.UIThread.CheckAccess())
            {
                result = HostMessage.InClientLanguage(message, language, _localizer);
            }
            else
            {
                //wait for the marshal, but never hang the API call on a UI-thread wait
                var translation = Dispatcher.UIThread.InvokeAsync(() => HostMessage.InClientLanguage(message, language, _localizer)).GetTask();
                // After two seconds the untranslated server message is used instead of waiting for
                // the UI thread.
                var finished = await Task.WhenAny(translation, Task.Delay(TimeSpan.FromSeconds(2)));
                result = finished == translation ? await translation : message;
            }
        }
        else result = message;
        return result;
    }

    protected override async Task<HttpResponseMessage> SendAsync(System.Net.Http.HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var response = await base.SendAsync(request, cancellationToken);
        // A 404 is handed back like a success, so the caller decides how to treat it.
        if (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.NotFound) return response;

        string? message = null;
        // Any read or parse failure leaves the message null, so the status-code text is used.
        try
        {
            var json = await response.Content.ReadAsStringAsync(cancellationToken);
            if (!string.IsNullOrWhiteSpace(json))
            {
                using var document = JsonDocument.Parse(json);
                if (document.RootElement.TryGetProperty(eaa.fkk.dXN(), out var property))
                    message = property.GetString();
            }
        }
        catch { /* non-JSON or unreadable body — fall through */ }

        // A JSON null in the message property also leads to the status-code fallback.
        if (message != null)
            message = await TranslateAsync(message, response);

        throw new ServerBusinessException(message
            ?? eaa.fkk.dXO() + (int)response.StatusCode + eaa.fkk.ace() + response.StatusCode + eaa.fkk.BWu());
    }
}
