/*
 * Implements IProductService by calling a product web API over HTTP, with each method mapped to
 * one endpoint under api/products. Reads mostly use GetFromJsonAsync, which throws on a
 * non-success status, and turn a null list body into an empty list. Writes send JSON or an empty
 * POST, pass the response to ServerApiClient.EnsureSuccess, and only then read the body. The
 * injected HttpClient is the only state, and every URL is relative to its BaseAddress. Two private
 * records shape one reply and one request body.
 */
using System.Net.Http.Json;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.Services.Http;

public class ProductServiceHttp : IProductService
{
    /// <summary>
    /// Shared by all calls; relative paths need this client's BaseAddress to be set, or HttpClient
    /// throws before sending.
    /// </summary>
    private readonly HttpClient _http;
    public ProductServiceHttp(HttpClient http) { _http = http; }

    /// <summary>
    /// A JSON null body becomes an empty list, so callers never get null.
    /// </summary>
    public async Task<List<Product>> GetAllAsync() =>
        await _http.GetFromJsonAsync<List<Product>>("api/products") ?? new();

    public Task<Product?> GetByIdAsync(int id) => _http.GetAsync<Product>($"api/products/{id}");

    // The code is escaped so it stays one path segment; a missing product comes back as null.
    public Task<Product?> GetByBarcodeAsync(string barcode) =>
        _http.GetAsync<Product>($"api/products/by-barcode/{Uri.EscapeDataString(barcode)}");

    /// <summary>
    /// Escaped like the by-barcode lookup so the code stays in one path segment.
    /// </summary>
    public Task<Product?> GetArchivedByBarcodeAsync(string barcode) =>
        _http.GetAsync<Product>($"api/products/archived-by-barcode/{Uri.EscapeDataString(barcode)}");

    public Task<Product?> GetByScaleCodeAsync(string scaleCode) =>
        _http.GetAsync<Product>($"api/products/by-scale-code/{Uri.EscapeDataString(scaleCode)}");

    /// <summary>
    /// excludeProductId is appended only when given; for example scaleCode "A B" with 7 gives
    /// ?scaleCode=A%20B&amp;excludeProductId=7.
    /// </summary>
    public async Task<bool> ScaleCodeExistsAsync(string scaleCode, int? excludeProductId = null)
    {
        var url = $"api/products/scale-code-exists?scaleCode={Uri.EscapeDataString(scaleCode)}";
        if (excludeProductId.HasValue) url += $"&excludeProductId={excludeProductId.Value}";
        return await _http.GetFromJsonAsync<bool>(url);
    }

    public async Task<List<Product>> SearchAsync(string term, bool onlyDiscounted = false,
        bool includeInactive = false, bool includeDeleted = false, int? take = null)
    {
        // The bool flags are interpolated as "True" or "False", and take is added only when it has
        // a value.
        var url = $"api/products/search?term={Uri.EscapeDataString(term)}" +
                  $"&onlyDiscounted={onlyDiscounted}&includeInactive={includeInactive}&includeDeleted={includeDeleted}";
        if (take.HasValue) url += $"&take={take.Value}";
        return await _http.GetFromJsonAsync<List<Product>>(url) ?? new();
    }

    public async Task<ProductListPage> QueryProductsAsync(ProductListQuery query)
    {
        // The filter object travels as a POST body rather than a query string.
        var resp = await _http.PostAsJsonAsync("api/products/query", query);
        await ServerApiClient.EnsureSuccess(resp);
        return await resp.Content.ReadFromJsonAsync<ProductListPage>() ?? new();
    }

    public async Task<(List<Product> Items, int TotalCount)> GetPagedProductsAsync(string search, int page, int pageSize)
    {
        // A null search is sent as an empty term; page 2 with pageSize 50 and no search gives
        // search=&page=2&pageSize=50.
        var url = $"api/products/paged?search={Uri.EscapeDataString(search ?? "")}&page={page}&pageSize={pageSize}";
        var r = await _http.GetFromJsonAsync<PagedProductsResponse>(url);
        // A null reply yields an empty list with a count of 0.
        return (r?.Items ?? new(), r?.TotalCount ?? 0);
    }

    public async Task<Product> CreateAsync(Product product)
    {
        var resp = await _http.PostAsJsonAsync("api/products", product);
        await ServerApiClient.EnsureSuccess(resp);
        return await resp.Content.ReadFromJsonAsync<Product>()!;
    }

    public async Task<Product> UpdateAsync(Product product)
    {
        var resp = await _http.PutAsJsonAsync("api/products", product);
        await ServerApiClient.EnsureSuccess(resp);
        return await resp.Content.ReadFromJsonAsync<Product>()!;
    }

    public async Task<ProductDeletionMode> GetDeletionModeAsync(int id) =>
        await _http.GetFromJsonAsync<ProductDeletionMode>($"api/products/{id}/deletion-mode");

    /// <summary>
    /// The deleted flag is read from the body only after the status check.
    /// </summary>
    public async Task<bool> DeleteAsync(int id)
    {
        var resp = await _http.DeleteAsync($"api/products/{id}");
        await ServerApiClient.EnsureSuccess(resp);
        return await resp.Content.ReadFromJsonAsync<bool>();
    }

    public async Task<Product?> RestoreAsync(int id)
    {
        // The POST is sent with no content; the path alone names the product.
        var resp = await _http.PostAsync($"api/products/{id}/restore", null);
        await ServerApiClient.EnsureSuccess(resp);
        return await resp.Content.ReadFromJsonAsync<Product?>();
    }

    public async Task<bool> BarcodeExistsAsync(string barcode, int? excludeProductId = null)
    {
        var url = $"api/products/barcode-exists?barcode={Uri.EscapeDataString(barcode)}";
        if (excludeProductId.HasValue) url += $"&excludeProductId={excludeProductId.Value}";
        return await _http.GetFromJsonAsync<bool>(url);
    }

    /// <summary>
    /// A JSON null becomes an empty string rather than null.
    /// </summary>
    public async Task<string> GenerateBarcodeAsync() =>
        await _http.GetFromJsonAsync<string>("api/products/generate-barcode") ?? string.Empty;

    public async Task<Promotion?> AddPromotionAsync(Promotion promotion)
    {
        var resp = await _http.PostAsJsonAsync("api/products/promotions", promotion);
        await ServerApiClient.EnsureSuccess(resp);
        return await resp.Content.ReadFromJsonAsync<Promotion?>();
    }

    public async Task<List<Product>> GetProductsWithActivePromotionsAsync() =>
        await _http.GetFromJsonAsync<List<Product>>("api/products/with-active-promotions") ?? new();

    public async Task<List<Promotion>> GetActivePromotionsForProductAsync(int productId) =>
        await _http.GetFromJsonAsync<List<Promotion>>($"api/products/{productId}/active-promotions") ?? new();

    public async Task<List<Product>> GetLowStockAsync() =>
        await _http.GetFromJsonAsync<List<Product>>("api/products/low-stock") ?? new();

    public async Task DeactivatePromotionsAsync(int productId, PromotionTarget target, int? variantId = null)
    {
        // The enum is written by name; for example productId 5, target X and variantId 3 give
        // api/products/5/deactivate-promotions?target=X&variantId=3.
        var url = $"api/products/{productId}/deactivate-promotions?target={target}" +
                  (variantId.HasValue ? $"&variantId={variantId}" : string.Empty);
        var resp = await _http.PostAsync(url, null);
        await ServerApiClient.EnsureSuccess(resp);
    }

    public async Task SetSoldOutTodayAsync(int productId, bool soldOut)
    {
        // The flag is lowercased to "true" or "false" before it goes into the query.
        var resp = await _http.PostAsync($"api/products/{productId}/sold-out?value={soldOut.ToString().ToLowerInvariant()}", null);
        await ServerApiClient.EnsureSuccess(resp);
    }

    public async Task SetPromotionHiddenFromDisplayAsync(int promotionId, bool hidden)
    {
        var resp = await _http.PostAsync($"api/products/promotions/{promotionId}/display-hidden?hidden={hidden.ToString().ToLowerInvariant()}", null);
        await ServerApiClient.EnsureSuccess(resp);
    }

    public async Task BreakBulkAsync(int productId, int userId)
    {
        var resp = await _http.PostAsync($"api/products/{productId}/break-bulk?userId={userId}", null);
        await ServerApiClient.EnsureSuccess(resp);
    }

    public async Task AdjustStockAsync(int productId, decimal amount, string reason, int userId, string? reference = null)
    {
        // Amount and reason go in the JSON body, so the decimal is not formatted into the URL.
        var dto = new AdjustStockRequest(amount, reason, userId, reference);
        var resp = await _http.PostAsJsonAsync($"api/products/{productId}/adjust-stock", dto);
        await ServerApiClient.EnsureSuccess(resp);
    }

    public async Task ConvertProductWeightsAsync(string oldUnit, string newUnit)
    {
        // Both unit names are escaped separately, so each stays inside its own query value.
        var resp = await _http.PostAsync($"api/products/convert-weights?oldUnit={Uri.EscapeDataString(oldUnit)}&newUnit={Uri.EscapeDataString(newUnit)}", null);
        await ServerApiClient.EnsureSuccess(resp);
    }

    /// <summary>
    /// Matches the paged reply; GetFromJsonAsync uses web JSON defaults, so Items and TotalCount
    /// bind regardless of property name casing.
    /// </summary>
    private record PagedProductsResponse(List<Product> Items, int TotalCount);

    private record AdjustStockRequest(decimal Amount, string Reason, int UserId, string? Reference);
}
