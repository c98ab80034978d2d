/*
 * Implements the supplier service by calling a web API under api/Suppliers through an injected
 * HttpClient. The list reads return an empty list when the body deserializes to null, while the
 * paged, write and delete calls pass each response through EnsureSuccess before reading it.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using System.Net.Http.Json;

namespace JalneVik.Desktop.Services.Http;

public class SupplierServiceHttp : ISupplierService
{
    private readonly HttpClient _http;

    public SupplierServiceHttp(HttpClient http)
    {
        _http = http;
    }

    public async Task<IEnumerable<Supplier>> GetAllAsync()
    {
        return await _http.GetFromJsonAsync<List<Supplier>>("api/Suppliers") ?? new List<Supplier>();
    }

    public async Task<IEnumerable<Supplier>> SearchAsync(string query)
    {
        // EscapeDataString keeps special characters inside the value, so "a&b" is sent as "a%26b"
        // rather than starting a second parameter.
        return await _http.GetFromJsonAsync<List<Supplier>>("api/Suppliers/search?query=" + Uri.EscapeDataString(query)) ?? new List<Supplier>();
    }

    public async Task<(IEnumerable<Supplier> Items, int TotalCount)> GetPagedSuppliersAsync(string? search, string? statusFilter, string? debtFilter, List<(string Path, bool Descending)>? sorts, int page, int pageSize)
    {
        // The filters, sort list and page numbers travel as one JSON body, serialized with the
        // shared ServerApiClient options.
        var response = await _http.PostAsJsonAsync("api/Suppliers/paged", new { search, statusFilter, debtFilter, sorts, page, pageSize }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        var result = await response.Content.ReadFromJsonAsync<PagedResult>();
        // A null body yields no items and a count of zero.
        return (result?.Items ?? new List<Supplier>(), result?.TotalCount ?? 0);
    }

    public Task<Supplier?> GetByIdAsync(int id) => _http.GetAsync<Supplier>($"api/Suppliers/{id}");

    public async Task<Supplier> CreateAsync(Supplier supplier)
    {
        var response = await _http.PostAsJsonAsync("api/Suppliers", supplier);
        await response.EnsureSuccess();
        return (await response.Content.ReadFromJsonAsync<Supplier>())!;
    }

    public async Task<Supplier> UpdateAsync(Supplier supplier)
    {
        var response = await _http.PutAsJsonAsync("api/Suppliers", supplier);
        await response.EnsureSuccess();
        return (await response.Content.ReadFromJsonAsync<Supplier>())!;
    }

    public async Task DeleteAsync(int id)
    {
        var response = await _http.DeleteAsync($"api/Suppliers/{id}");
        await response.EnsureSuccess();
    }

    /// <summary>
    /// Only the paged call reads its response into this shape.
    /// </summary>
    private record PagedResult(List<Supplier> Items, int TotalCount);
}
