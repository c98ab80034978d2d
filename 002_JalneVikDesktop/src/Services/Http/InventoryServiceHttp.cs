/*
 * Sends inventory reads and stock adjustments to the server through the injected HttpClient, using
 * the shared ServerApiClient.JsonOptions for the summary, low-stock and adjust-stock calls; list
 * reads fall back to an empty list when the body deserializes to null.
 */
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// Desktop HTTP implementation of IInventoryService.
/// Routes all inventory queries to the server's inventory endpoints.
/// </summary>
public class InventoryServiceHttp : IInventoryService
{
    private readonly HttpClient _http;

    public InventoryServiceHttp(HttpClient http)
    {
        _http = http;
    }

    public async Task<IEnumerable<Product>> GetInventorySummaryAsync()
    {
        // The null-coalescing fallback means a JSON null body yields an empty list instead of
        // null.
        return await _http.GetFromJsonAsync<List<Product>>("api/inventory/summary", ServerApiClient.JsonOptions) ?? new List<Product>();
    }

    public Task<Product?> GetProductInventoryAsync(int productId)
    {
        return _http.GetAsync<Product>($"api/inventory/{productId}");
    }

    public async Task<IEnumerable<Product>> GetLowStockProductsAsync(int threshold = 5)
    {
        // The threshold is placed into the query string as given, defaulting to 5 when the caller
        // omits it.
        return await _http.GetFromJsonAsync<List<Product>>($"api/inventory/low-stock?threshold={threshold}", ServerApiClient.JsonOptions) ?? new List<Product>();
    }
    public async Task AdjustStockAsync(int productId, double quantity, MovementType type, string? reason, int? productUnitId = null, int? openedItemId = null, int? productVariantId = null)
    {
        // Anonymous object properties take the parameter names, except ProductVariantId, which is
        // named explicitly.
        var response = await _http.PostAsJsonAsync("api/inventory/adjust-stock", new
        {
            productId,
            quantity,
            type,
            reason,
            productUnitId,
            openedItemId,
            ProductVariantId = productVariantId
        }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
    }
}
