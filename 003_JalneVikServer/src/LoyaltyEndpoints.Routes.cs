/*
 * Maps loyalty-program routes under /api/loyalty, covering settings, per-customer eligibility,
 * discount and status queries, redemption recording and redemption history. Each handler fetches
 * ILoyaltyService from the provider passed to Map on every request and forwards route or body
 * values to it. Tuple results from the service are copied into the small records below, so clients
 * receive JSON with named properties.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

/// <summary>
/// Carries the discount percentage and amount from GetApplicableDiscountAsync as named JSON fields.
/// </summary>
internal record ApplicableDiscountResponse(decimal Percentage, decimal Amount);
/// <summary>
/// Carries the current and required counts from GetLoyaltyStatusAsync as named JSON fields.
/// </summary>
internal record LoyaltyStatusResponse(int CurrentCount, int RequiredCount);
/// <summary>
/// Bound from the JSON body of the record-redemption route, and its three values go straight to
/// RecordRedemptionAsync.
/// </summary>
internal record RecordRedemptionRequest(int CustomerId, int InvoiceId, decimal DiscountApplied);

internal static class LoyaltyEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/loyalty");

        // GET and POST share the /settings path, and the HTTP method selects the read or the save
        // handler.
        group.MapGet("/settings", async () =>
        {
            var service = appServices.GetRequiredService<ILoyaltyService>();
            var settings = await service.GetSettingsAsync();
            // A null result from the service becomes 404 rather than a 200 response with a null
            // body.
            return settings is null ? Results.NotFound() : Results.Ok(settings);
        });

        group.MapPost("/settings", async (LoyaltySettings settings) =>
        {
            var service = appServices.GetRequiredService<ILoyaltyService>();
            var saved = await service.SaveSettingsAsync(settings);
            return Results.Ok(saved);
        });

        // The int constraint limits customerId to integers, and the service's eligibility answer
        // is returned as the whole response body.
        group.MapGet("/{customerId:int}/eligible", async (int customerId) =>
        {
            var service = appServices.GetRequiredService<ILoyaltyService>();
            var eligible = await service.IsCustomerEligibleAsync(customerId);
            return Results.Ok(eligible);
        });

        group.MapGet("/{customerId:int}/eligible-count", async (int customerId) =>
        {
            var service = appServices.GetRequiredService<ILoyaltyService>();
            var count = await service.GetEligibleInvoiceCountAsync(customerId);
            return Results.Ok(count);
        });

        group.MapGet("/{customerId:int}/applicable-discount", async (int customerId) =>
        {
            var service = appServices.GetRequiredService<ILoyaltyService>();
            var (percentage, amount) = await service.GetApplicableDiscountAsync(customerId);
            return Results.Ok(new ApplicableDiscountResponse(percentage, amount));
        });

        group.MapGet("/{customerId:int}/status", async (int customerId) =>
        {
            var service = appServices.GetRequiredService<ILoyaltyService>();
            var (currentCount, requiredCount) = await service.GetLoyaltyStatusAsync(customerId);
            return Results.Ok(new LoyaltyStatusResponse(currentCount, requiredCount));
        });

        // This route has no customerId segment, so the customer and invoice come only from the
        // request body.
        group.MapPost("/record-redemption", async (RecordRedemptionRequest r) =>
        {
            var service = appServices.GetRequiredService<ILoyaltyService>();
            var redemption = await service.RecordRedemptionAsync(r.CustomerId, r.InvoiceId, r.DiscountApplied);
            return Results.Ok(redemption);
        });

        group.MapGet("/{customerId:int}/redemption-history", async (int customerId) =>
        {
            var service = appServices.GetRequiredService<ILoyaltyService>();
            var history = await service.GetRedemptionHistoryAsync(customerId);
            return Results.Ok(history);
        });
    }
}
