/*
 * Maps each catalog operation for size groups, colors, brands, category-to-size-group links and
 * default data onto one HTTP call to the server, serializing with the shared
 * ServerApiClient.JsonOptions. List reads use GET and turn a JSON null body into an empty list.
 * Saves, copies and deletes go through two private helpers that check the status with
 * EnsureSuccess before parsing the body. The injected HttpClient is the only state.
 */
using System.Net.Http.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// Thin-client implementation of <see cref="IClothingCatalogService"/> backed by the central server's
/// clothing catalog endpoints. Transport and server errors propagate to the caller.
/// </summary>
public class ClothingCatalogServiceHttp : IClothingCatalogService
{
    /// <summary>
    /// Injected client used for every request; the class never creates or disposes it.
    /// </summary>
    private readonly HttpClient _http;

    public ClothingCatalogServiceHttp(HttpClient http) => _http = http;

    /// <summary>
    /// bool.ToString gives "True" or "False", so lowercasing yields the "true" or "false" query
    /// values, e.g. includeInactive=false.
    /// </summary>
    private static string Bool(bool v) => v.ToString().ToLowerInvariant();

    // ─── Size Groups ─────────────────────────────────────────────────────────

    public async Task<List<SizeGroup>> GetSizeGroupsAsync(bool includeInactive = false)
    {
        var result = await _http.GetFromJsonAsync<List<SizeGroup>>(
            $"{ApiEndpoints.ClothingSizeGroups}?includeInactive={Bool(includeInactive)}",
            ServerApiClient.JsonOptions);
        // GetFromJsonAsync returns null when the body is the JSON literal null, so callers get an
        // empty list instead.
        return result ?? new List<SizeGroup>();
    }

    public Task<SizeGroup> SaveSizeGroupAsync(SizeGroup group) =>
        PostAndReadFromServer<SizeGroup>(ApiEndpoints.ClothingSize, group);

    public Task<CatalogDeleteResult> DeleteSizeGroupAsync(int id) =>
        DeleteAndReadFromServerAsync($"{ApiEndpoints.ClothingSize}/{id}");

    public Task<SizeGroup> CopySizeGroupAsync(int id, string newName) =>
        PostAndReadFromServer<SizeGroup>($"{ApiEndpoints.ClothingSize}/{id}/copy?newName={Uri.EscapeDataString(newName)}");

    // ─── Category ↔ Size Group ───────────────────────────────────────────────

    public Task<SizeGroup?> GetSizeGroupForCategoryAsync(int? categoryId)
    {
        // A null category skips the request and completes at once with null.
        if (categoryId is not { } id) return Task.FromResult<SizeGroup?>(null);
        return _http.GetAsync<SizeGroup>($"{ApiEndpoints.ClothingCategorySize}/{id}");
    }

    public async Task<List<SizeGroup>> GetSizeGroupsForCategoryAsync(int? categoryId)
    {
        // A null category returns an empty list without contacting the server.
        if (categoryId is not { } id) return new List<SizeGroup>();
        var result = await _http.GetFromJsonAsync<List<SizeGroup>>(
            $"{ApiEndpoints.ClothingCategorySizes}/{id}",
            ServerApiClient.JsonOptions);
        return result ?? new List<SizeGroup>();
    }

    public async Task<List<int>> GetCategorySizeGroupIdsAsync(int categoryId)
    {
        var result = await _http.GetFromJsonAsync<List<int>>(
            $"{ApiEndpoints.ClothingCategorySizeIds}/{categoryId}",
            ServerApiClient.JsonOptions);
        return result ?? new List<int>();
    }

    public async Task SetCategorySizeGroupsAsync(int categoryId, IEnumerable<int> sizeGroupIds)
    {
        var response = await _http.PostAsJsonAsync(
            $"{ApiEndpoints.ClothingCategorySizeIds}/{categoryId}",
            new List<int>(sizeGroupIds),
            ServerApiClient.JsonOptions);
        // Status is checked after sending; nothing is read from the response body.
        await response.EnsureSuccess();
    }

    // ─── Colors ──────────────────────────────────────────────────────────────

    public async Task<List<ProductColor>> GetColorsAsync(bool includeInactive = false)
    {
        var result = await _http.GetFromJsonAsync<List<ProductColor>>(
            $"{ApiEndpoints.ClothingColors}?includeInactive={Bool(includeInactive)}",
            ServerApiClient.JsonOptions);
        return result ?? new List<ProductColor>();
    }

    public Task<ProductColor> SaveColorAsync(ProductColor color) =>
        PostAndReadFromServer<ProductColor>(ApiEndpoints.ClothingColor, color);

    public Task<CatalogDeleteResult> DeleteColorAsync(int id) =>
        DeleteAndReadFromServerAsync($"{ApiEndpoints.ClothingColor}/{id}");

    // ─── Brands ──────────────────────────────────────────────────────────────

    public async Task<List<Brand>> GetBrandsAsync(bool includeInactive = false)
    {
        var result = await _http.GetFromJsonAsync<List<Brand>>(
            $"{ApiEndpoints.ClothingBrands}?includeInactive={Bool(includeInactive)}",
            ServerApiClient.JsonOptions);
        return result ?? new List<Brand>();
    }

    public Task<Brand> SaveBrandAsync(Brand brand) =>
        PostAndReadFromServer<Brand>(ApiEndpoints.ClothingBrand, brand);

    public Task<CatalogDeleteResult> DeleteBrandAsync(int id) =>
        DeleteAndReadFromServerAsync($"{ApiEndpoints.ClothingBrand}/{id}");

    // ─── Defaults ────────────────────────────────────────────────────────────

    public async Task EnsureDefaultsAsync()
    {
        // Posts with no request body; only the success status matters.
        var response = await _http.PostAsync(ApiEndpoints.ClothingBootstrapDefaults, null);
        await response.EnsureSuccess();
    }

    // ─── Transport helpers ───────────────────────────────────────────────────

    private async Task<T> PostAndReadFromServer<T>(string url, object? payload = null)
    {
        // When payload is null, as in CopySizeGroupAsync, the body is the JSON literal null and
        // the URL carries the arguments.
        var response = await _http.PostAsJsonAsync(url, payload, ServerApiClient.JsonOptions);
        // Checking the status before reading means an error body is never parsed as T.
        await response.EnsureSuccess();
        // The null-forgiving operator only silences the nullable warning; the parsed value is
        // returned as is.
        return (await response.Content.ReadFromJsonAsync<T>(ServerApiClient.JsonOptions))!;
    }

    /// <summary>
    /// Sends the delete request, throws with the server-supplied message via EnsureSuccessServerFriendly
    /// on failure, and otherwise returns the <see cref="CatalogDeleteResult"/> from the response body.
    /// </summary>
    private async Task<CatalogDeleteResult> DeleteAndReadFromServerAsync(string url)
    {
        var response = await _http.DeleteAsync(url);

        // Runs before deserialization so a failed delete surfaces as an exception instead of a
        // parsed result.
        await response.EnsureSuccess();
        return (await response.Content.ReadFromJsonAsync<CatalogDeleteResult>(ServerApiClient.JsonOptions))!;
    }
}
