/*
 * Fetches worker earnings, per-worker earning lines and payouts for a date range from the host,
 * and posts payouts. Every read builds the same from/to query through one helper and turns a null
 * JSON body into an empty list. The payout post passes its response to EnsureSuccess.
 */
using System.Net.Http;
using System.Net.Http.Json;

using JalneVik.Desktop.Common;

using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;

namespace JalneVik.Desktop.Services.Http;

public class WorkerEarningsServiceHttp : IWorkerEarningsService
{
    private const string Base = "/api/worker-earnings";

    private readonly HttpClient _http;

    public WorkerEarningsServiceHttp(HttpClient http)
    {
        _http = http;
    }

    /// <summary>
    /// Only the date part of each bound is sent, so any time of day is dropped, and the invariant
    /// culture keeps the digits and dashes from following the user's locale.
    /// </summary>
    private static string QS(DateTime from, DateTime to) =>
        $"?from={from.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}" +
        $"&to={to.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}";


    public async Task<List<WorkerEarningsDto>> GetEarningsAsync(
        DateTime from, DateTime to)
    {
        // A body that deserializes to null gives an empty list instead of null.
        return await _http.GetFromJsonAsync<List<WorkerEarningsDto>>(
                   Base + QS(from, to), ServerApiClient.JsonOptions) ?? [];
    }

    public async Task<List<WorkerEarningLineDto>> GetLinesAsync(
        int workerId, DateTime from, DateTime to)
    {
        // The worker id goes in the path before the segment, so worker 7 asks for
        // "/api/worker-earnings/7/lines" followed by the query.
        return await _http.GetFromJsonAsync<List<WorkerEarningLineDto>>(
                   $"{Base}/{workerId}/lines{QS(from, to)}", ServerApiClient.JsonOptions) ?? [];
    }

    public async Task<List<WorkerPayoutDto>> GetPayoutsAsync(
        int workerId, DateTime from, DateTime to)
    {
        return await _http.GetFromJsonAsync<List<WorkerPayoutDto>>(
                   $"{Base}/{workerId}/payouts{QS(from, to)}", ServerApiClient.JsonOptions) ?? [];
    }

    public async Task PayAsync(int workerId, decimal amount,
        string? note = null, int? userId = null, string? userName = null)
    {
        // The anonymous object takes its property names from the parameter names, and the shared
        // JSON options decide how they are written; a note, user id or user name left null is
        // still included in the object.
        var resp = await _http.PostAsJsonAsync(
            $"{Base}/{workerId}/pay",
            new { amount, note, userId, userName }, ServerApiClient.JsonOptions);
        await resp.EnsureSuccess();
    }
}
