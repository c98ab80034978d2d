/*
 * Implements IFloorService by sending each floor and dining-table operation to an HTTP API under
 * /api/floors through one injected HttpClient, with JSON bodies serialized using HttpJson.Cfg.
 * Every call that changes data awaits EnsureSuccess on the response before reading any body, and
 * list results fall back to an empty list when the deserialized body is null.
 */
using System.Net.Http.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http;

public class FloorServiceHttp : IFloorService
{
    /// <summary>
    /// The URLs are relative, so this client needs a BaseAddress set.
    /// </summary>
    private readonly HttpClient _http;
    public FloorServiceHttp(HttpClient http) { _http = http; }

    /// <summary>
    /// A JSON body of null deserializes to null, which the ?? turns into an empty list.
    /// </summary>
    public async Task<List<Floor>> GetAllAsync()
        => await _http.GetFromJsonAsync<List<Floor>>("/api/floors", HttpJson.Cfg) ?? new();

    public async Task<Floor> SaveFloorAsync(Floor floor)
    {
        var r = await _http.PostAsJsonAsync("/api/floors", floor, HttpJson.Cfg); await r.EnsureSuccess();
        return (await r.Content.ReadFromJsonAsync<Floor>(HttpJson.Cfg))!;
    }

    public async Task DeleteFloorAsync(int id)
    {
        var r = await _http.DeleteAsync($"/api/floors/{id}"); await r.EnsureSuccess();
    }

    public async Task ReorderFloorsAsync(IReadOnlyList<int> orderedFloorIds)
    {
        // The ids are sent as a plain JSON array, so their order in orderedFloorIds is the order
        // sent.
        var r = await _http.PutAsJsonAsync("/api/floors/order", orderedFloorIds, HttpJson.Cfg);
        await r.EnsureSuccess();
    }

    public async Task<List<DiningTable>> AddTablesAsync(int floorId, int from, int to)
    {
        // The table number range travels only in the query string; the request has no body.
        var r = await _http.PostAsync($"/api/floors/{floorId}/tables?from={from}&to={to}", null); await r.EnsureSuccess();
        return await r.Content.ReadFromJsonAsync<List<DiningTable>>(HttpJson.Cfg) ?? new();
    }

    public async Task<DiningTable> SaveTableAsync(DiningTable table)
    {
        var r = await _http.PostAsJsonAsync("/api/floors/tables", table, HttpJson.Cfg); await r.EnsureSuccess();
        return (await r.Content.ReadFromJsonAsync<DiningTable>(HttpJson.Cfg))!;
    }

    public async Task DeleteTableAsync(int id)
    {
        var r = await _http.DeleteAsync($"/api/floors/tables/{id}"); await r.EnsureSuccess();
    }

    public async Task SaveLayoutAsync(IReadOnlyList<DiningTable> tables)
    {
        // The whole table list goes in one PUT.
        var r = await _http.PutAsJsonAsync("/api/floors/layout", tables, HttpJson.Cfg); await r.EnsureSuccess();
    }

    public async Task SaveMapSizeAsync(int floorId, double width, double height)
    {
        // Invariant culture keeps '.' as the decimal separator, so 12.5 is sent as "12.5" rather
        // than "12,5" under cultures that use a comma.
        var url = $"/api/floors/{floorId}/map-size" +
                  $"?width={width.ToString(System.Globalization.CultureInfo.InvariantCulture)}" +
                  $"&height={height.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
        var r = await _http.PutAsync(url, null); await r.EnsureSuccess();
    }
}
