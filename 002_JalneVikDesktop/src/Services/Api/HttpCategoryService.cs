/*
 * Desktop-side category service that forwards each call to the server as HTTP with JSON bodies.
 * The preview and commit methods throw on any non-success status. The category lookup instead logs
 * the reason phrase and returns null.
 */
using JalneVik.Application.Catalog;
using JalneVik.Application.Catalog.Extensions;
using JalneVik.Core.Entities;
using System.Collections.Generic;
using System.Net.Http.Json;


namespace JalneVik.Desktop.Services.Api;

public class HttpCategoryService : ICategoryService
{
    private readonly HttpClient _http;

    public HttpCategoryService(HttpClient http)
    {
        _http = http;
    }

    // ───────────────────────────────────────────────────────────────
    // Variants & Categories integration with C# server
    // ───────────────────────────────────────────────────────────────

    public async Task<List<VariantMigrationPreviewRow>> GetMigrationPreviewAsync(Guid categoryId)
    {
        var response = await _http.GetAsync($"api/categories/migrate-preview/{categoryId}");
        response.EnsureSuccessStatusCode();
        // A null JSON body comes back as an empty list rather than null.
        return await response.Content.ReadFromJsonAsync<List<VariantMigrationPreviewRow>>() ?? new();
    }

    public async Task ExecuteVariantMigrationAsync(
       Guid categoryId,
       List<ExtractDistributionRequest> physicalExtractDistributions,
       List<TransferPlanRequest> physicalCapTransfers,
       List<TransferPlanRequest> physicalBoxTransfers)
    {
        // Anonymous object whose property names must match VariantMigrationPayload on the server
        // for the body to bind.
        var payload = new
        {
            PhysicalExtractDistributions = physicalExtractDistributions,
            PhysicalCapTransfers = physicalCapTransfers,
            PhysicalBoxTransfers = physicalBoxTransfers
        };

        var response = await _http.PostAsJsonAsync($"api/categories/migrate-commit/{categoryId}", payload);
        response.EnsureSuccessStatusCode();
    }

    public async Task<ProductCategory?> GetCategoryByIdAsync(Guid id)
    {
        var response = await _http.GetAsync($"api/categories/{id}");

        // A failed lookup, such as a 404, is reported only to the console and returned as null, so
        // callers cannot tell it apart from a missing category.
        if (!response.IsSuccessStatusCode)
        {
            Console.WriteLine($"Get Category Error:{response.ReasonPhrase}");
            return null;
        }

       
        return await response.Content.ReadFromJsonAsync<ProductCategory>();
    }
}
