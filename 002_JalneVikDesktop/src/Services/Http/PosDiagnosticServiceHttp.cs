/*
 * Posts a till diagnostic record as JSON to the server's diagnostic endpoint, ignoring any reply
 * body and throwing through EnsureSuccess when the server rejects it.
 */
using System.Net.Http.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// Cliente HTTP do diagnóstico do POS. Envia o registo ao servidor; uma resposta sem sucesso é lançada
/// como <see cref="ServerBusinessException"/>.
/// </summary>
public class PosDiagnosticServiceHttp : IPosDiagnosticService
{
    private readonly HttpClient _http;

    public PosDiagnosticServiceHttp(HttpClient http) => _http = http;

    public async Task LogAsync(PosDiagnosticLog log)
    {
        var resp = await _http.PostAsJsonAsync("api/pos-diagnostics", log, ServerApiClient.JsonOptions);
        // Unlike PostAsync, a 404 here throws too.
        await resp.EnsureSuccess();
    }
}
