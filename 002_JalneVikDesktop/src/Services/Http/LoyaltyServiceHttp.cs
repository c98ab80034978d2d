/*
 * Implements the loyalty service over HTTP: each method calls a server endpoint under /api/loyalty
 * and deserializes the JSON reply with ServerApiClient.JsonOptions. Reads are plain GETs, while
 * the two writes POST a body and check the response before reading a result back from it.
 */
using System.Net.Http.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http;

public class LoyaltyServiceHttp : ILoyaltyService
{
    /// <summary>
    /// The relative paths below resolve against this client's BaseAddress, so whoever supplies the
    /// client must set it.
    /// </summary>
    private readonly HttpClient _http;

    public LoyaltyServiceHttp(HttpClient http)
    {
        _http = http;
    }

    public Task<LoyaltySettings?> GetSettingsAsync() => _http.GetAsync<LoyaltySettings>("/api/loyalty/settings");

    public async Task<LoyaltySettings> SaveSettingsAsync(LoyaltySettings settings)
    {
        var response = await _http.PostAsJsonAsync("/api/loyalty/settings", settings, ServerApiClient.JsonOptions);
        // Awaited before the body is read, so the read only runs if this call completes without
        // throwing.
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<LoyaltySettings>(ServerApiClient.JsonOptions);
    }

    public async Task<bool> IsCustomerEligibleAsync(int customerId)
        => await _http.GetFromJsonAsync<bool>($"/api/loyalty/{customerId}/eligible", ServerApiClient.JsonOptions);

    public async Task<int> GetEligibleInvoiceCountAsync(int customerId)
        => await _http.GetFromJsonAsync<int>($"/api/loyalty/{customerId}/eligible-count", ServerApiClient.JsonOptions);

    public async Task<(decimal Percentage, decimal Amount)> GetApplicableDiscountAsync(int customerId)
    {
        var result = await _http.GetFromJsonAsync<DiscountResult>($"/api/loyalty/{customerId}/applicable-discount", ServerApiClient.JsonOptions);
        // A JSON null body leaves result null, which comes back as a 0 percentage and 0 amount
        // instead of an exception.
        return (result?.Percentage ?? 0, result?.Amount ?? 0);
    }

    public async Task<(int CurrentCount, int RequiredCount)> GetLoyaltyStatusAsync(int customerId)
    {
        var result = await _http.GetFromJsonAsync<StatusResult>($"/api/loyalty/{customerId}/status", ServerApiClient.JsonOptions);
        // The same fallback applies here: a null body gives (0, 0).
        return (result?.CurrentCount ?? 0, result?.RequiredCount ?? 0);
    }

    public async Task<LoyaltyRedemption> RecordRedemptionAsync(int customerId, int invoiceId, decimal discountApplied)
    {
        // The anonymous object's property names become the request's JSON field names under
        // JsonOptions, so renaming them changes what the server receives.
        var response = await _http.PostAsJsonAsync("/api/loyalty/record-redemption",
            new { CustomerId = customerId, InvoiceId = invoiceId, DiscountApplied = discountApplied }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<LoyaltyRedemption>(ServerApiClient.JsonOptions);
    }

    public async Task<List<LoyaltyRedemption>> GetRedemptionHistoryAsync(int customerId)
        => await _http.GetFromJsonAsync<List<LoyaltyRedemption>>($"/api/loyalty/{customerId}/redemption-history", ServerApiClient.JsonOptions) ?? [];

    /// <summary>
    /// Member names must match the server's JSON fields under ServerApiClient.JsonOptions, or the values
    /// stay zero.
    /// </summary>
    private record DiscountResult(decimal Percentage, decimal Amount);
    private record StatusResult(int CurrentCount, int RequiredCount);
}
