/*
 * Implements the product-variant service by forwarding each call to an endpoint under
 * /api/product-variants over the injected HttpClient, with one shared set of JSON options. List
 * reads return an empty list when the response body is JSON null. Get-or-create and save pass the
 * response through EnsureSuccess before reading its body.
 */
using System.Net.Http.Json;
using System.Text.Json;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http;

public class ProductVariantServiceHttp : IProductVariantService
{
    /// <summary>
    /// Static and shared, so every request here serializes with the same settings as
    /// ServerApiClient.JsonOptions.
    /// </summary>
    private static readonly JsonSerializerOptions _json = ServerApiClient.JsonOptions;

    private readonly HttpClient _http;
    public ProductVariantServiceHttp(HttpClient http) { _http = http; }

    public async Task<List<ProductVariant>> GetByProductAsync(int productId, bool includeInactive = false)
    {
        // bool.ToString gives "True" or "False", so it is lowercased to put "true" or "false" in
        // the query.
        return await _http.GetFromJsonAsync<List<ProductVariant>>(
            $"/api/product-variants/by-product/{productId}?includeInactive={includeInactive.ToString().ToLowerInvariant()}"
            , _json) ?? new();
    }

    public async Task<List<VariantLabelLine>> GetLabelLinesAsync(int productId)
    {
        return await _http.GetFromJsonAsync<List<VariantLabelLine>>(
            $"/api/product-variants/label-lines/{productId}", _json) ?? new();
    }

    public async Task<List<VariantLabelLine>> GetLastReceivedOrderLinesAsync()
    {
        return await _http.GetFromJsonAsync<List<VariantLabelLine>>(
            "/api/product-variants/label-lines/last-received-order", _json) ?? new();
    }

    /// <summary>
    /// A null barcode becomes an empty string because Uri.EscapeDataString rejects null. Escaping
    /// stops characters such as '/' or '?' in a barcode from changing the path.
    /// </summary>
    public Task<ProductVariant?> GetByBarcodeAsync(string barcode)
        => _http.GetAsync<ProductVariant>(
            "/api/product-variants/by-barcode/" + Uri.EscapeDataString(barcode ?? string.Empty));

    public Task<BarcodeOwner?> FindBarcodeOwnerAsync(string barcode, int? exceptVariantId = null)
    {
        var url = "/api/product-variants/barcode-owner?barcode=" + Uri.EscapeDataString(barcode ?? string.Empty);
        // The parameter is left out when exceptVariantId is null, so no variant is excluded.
        if (exceptVariantId.HasValue) url += $"&exceptVariantId={exceptVariantId.Value}";
        return _http.GetAsync<BarcodeOwner>(url);
    }

    public async Task<ProductVariant> GetOrCreateAsync(int productId, int? sizeId, int? colorId,
        int? size2Id = null, int? size3Id = null)
    {
        // Each optional id is appended only when it has a value. For example, productId 5 and
        // colorId 3 give "?productId=5&colorId=3".
        var url = $"/api/product-variants/get-or-create?productId={productId}";
        if (sizeId.HasValue)  url += $"&sizeId={sizeId.Value}";
        if (colorId.HasValue) url += $"&colorId={colorId.Value}";
        if (size2Id.HasValue) url += $"&size2Id={size2Id.Value}";
        if (size3Id.HasValue) url += $"&size3Id={size3Id.Value}";
        // The POST has no body, because every input travels in the query string.
        var resp = await _http.PostAsync(url, null);
        await resp.EnsureSuccess();
        return await resp.Content.ReadFromJsonAsync<ProductVariant>(_json);
    }

    public async Task<List<ProductVariant>> SaveVariantsAsync(int productId, List<ProductVariant> variants)
    {
        // Sends the product's whole variant list in one PUT. The list the server returns is handed
        // back, or an empty list if the body is null.
        var resp = await _http.PutAsJsonAsync($"/api/product-variants/by-product/{productId}", variants, _json);
        await resp.EnsureSuccess();
        return await resp.Content.ReadFromJsonAsync<List<ProductVariant>>(_json) ?? new();
    }
}
