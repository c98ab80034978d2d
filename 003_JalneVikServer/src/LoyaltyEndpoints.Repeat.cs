/*
 * Exposes the loyalty programme over HTTP under /api/loyalty, with each route a thin wrapper that
 * resolves ILoyaltyService and forwards its arguments. Settings can be read and saved.
 * Per-customer routes report eligibility, eligible invoice count, applicable discount and status,
 * and redemptions can be recorded and listed. Tuple results from the service are repacked into
 * small records so they serialize with named fields.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

/// <summary>
/// Carries the service's discount tuple as named JSON properties, percentage first and amount
/// second.
/// </summary>
internal record ApplicableDiscountResponse(decimal Percentage, decimal Amount);
internal record LoyaltyStatusResponse(int CurrentCount, int RequiredCount);
/// <summary>
/// Body of the redemption POST; its three fields go to RecordRedemptionAsync in this order.
/// </summary>
internal record RecordRedemptionRequest(int CustomerId, int InvoiceId, decimal DiscountApplied);

internal static class LoyaltyEndpoints
{
    /// <summary>
    /// Call this once at startup with the built app. appServices is captured by every handler and
    /// used to resolve the service on each request.
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/loyalty");

        group.MapGet("/settings", async () =>
        {
            var loyaltyService = appServices.GetRequiredService<ILoyaltyService>();
            var settings = await loyaltyService.GetSettingsAsync();
            // A null settings result becomes a 404 instead of an empty 200 body.
            return settings is null ? Results.NotFound() : Results.Ok(settings);
        });

        group.MapPost("/settings", async (LoyaltySettings settings) =>
        {
            var loyaltyService = appServices.GetRequiredService<ILoyaltyService>();
            var saved = await loyaltyService.SaveSettingsAsync(settings);
            return Results.Ok(saved);
        });

        // The :int constraint stops a non-numeric customer id from matching this route, so it
        // never reaches the handler.
        group.MapGet("/{customerId:int}/eligible", async (int customerId) =>
        {
            var loyaltyService = appServices.GetRequiredService<ILoyaltyService>();
            var eligible = await loyaltyService.IsCustomerEligibleAsync(customerId);
            return Results.Ok(eligible);
        });

        group.MapGet("/{customerId:int}/eligible-count", async (int customerId) =>
        {
            var loyaltyService = appServices.GetRequiredService<ILoyaltyService>();
            var count = await loyaltyService.GetEligibleInvoiceCountAsync(customerId);
            return Results.Ok(count);
        });

        group.MapGet("/{customerId:int}/applicable-discount", async (int customerId) =>
        {
            var loyaltyService = appServices.GetRequiredService<ILoyaltyService>();
            // The deconstructed pair is wrapped in a record so the JSON keys are named instead of
            // Item1 and Item2.
            var (percentage, amount) = await loyaltyService.GetApplicableDiscountAsync(customerId);
            return Results.Ok(new ApplicableDiscountResponse(percentage, amount));
        });

        group.MapGet("/{customerId:int}/status", async (int customerId) =>
        {
            var loyaltyService = appServices.GetRequiredService<ILoyaltyService>();
            var (currentCount, requiredCount) = await loyaltyService.GetLoyaltyStatusAsync(customerId);
            return Results.Ok(new LoyaltyStatusResponse(currentCount, requiredCount));
        });

        group.MapPost("/record-redemption", async (RecordRedemptionRequest request) =>
        {
            var loyaltyService = appServices.GetRequiredService<ILoyaltyService>();
            var redemption = await loyaltyService.RecordRedemptionAsync(
                request.CustomerId, request.InvoiceId, request.DiscountApplied);
            return Results.Ok(redemption);
        });

        group.MapGet("/{customerId:int}/redemption-history", async (int customerId) =>
        {
            var loyaltyService = appServices.GetRequiredService<ILoyaltyService>();
            var history = await loyaltyService.GetRedemptionHistoryAsync(customerId);
            return Results.Ok(history);
        });
    }
}
