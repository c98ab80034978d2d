/*
 * Sends point-of-sale diagnostic logs to the server over the injected HttpClient.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http;

public class PosDiagnosticServiceHttp : IPosDiagnosticService
{
    private readonly HttpClient _http;
    public PosDiagnosticServiceHttp(HttpClient http) { _http = http; }
    /// <summary>
    /// Posts the log as JSON using the shared settings, then throws if the response status is not
    /// successful.
    /// </summary>
    public async Task LogAsync(PosDiagnosticLog log) => await (await _http.PostAsJsonAsync(eaa.fkk.dXo(), log, HttpJson.Cfg)).EnsureSuccessAsync();
}
