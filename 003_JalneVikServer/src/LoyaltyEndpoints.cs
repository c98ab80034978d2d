/*
 * Maps the loyalty routes under one route group, and each handler forwards to the loyalty service.
 * Customer-scoped routes take the id from the path, which is limited to integers. The two
 * tuple-returning service calls are repacked into the response records at the end of the file so
 * their values go out as named JSON properties. Only the settings read can answer 404. Every other
 * route returns 200 with whatever the service gives back.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class LoyaltyEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/loyalty");

        // Looks up the service on every call, and throws if it is not registered.
        ILoyaltyService service() => appServices.GetRequiredService<ILoyaltyService>();

        group.MapGet("/settings", async () =>
        {
            var settings = await service().GetSettingsAsync();
            // A null result means no settings are stored, and it is reported as 404, not as an
            // empty 200.
            return settings is null ? Results.NotFound() : Results.Ok(settings);
        });

        group.MapPost("/settings", async (LoyaltySettings settings) =>
        {
            var result = await service().SaveSettingsAsync(settings);
            return Results.Ok(result);
        });

        group.MapGet("/{customerId:int}/eligible", async (int customerId) =>
        {
            var isEligible = await service().IsCustomerEligibleAsync(customerId);
            return Results.Ok(isEligible);
        });

        group.MapGet("/{customerId:int}/eligible-count", async (int customerId) =>
        {
            var count = await service().GetEligibleInvoiceCountAsync(customerId);
            return Results.Ok(count);
        });

        group.MapGet("/{customerId:int}/applicable-discount", async (int customerId) =>
        {
            // The two tuple parts are mapped by position, so percentage must stay first to match
            // the record.
            var (percentage, amount) = await service().GetApplicableDiscountAsync(customerId);
            return Results.Ok(new ApplicableDiscountResponse(percentage, amount));
        });

        group.MapGet("/{customerId:int}/status", async (int customerId) =>
        {
            // Also positional: the first tuple part is the current count and the second is the
            // required count.
            var (currentCount, requiredCount) = await service().GetLoyaltyStatusAsync(customerId);
            return Results.Ok(new LoyaltyStatusResponse(currentCount, requiredCount));
        });

        group.MapPost("/record-redemption", async (RecordRedemptionRequest r) =>
        {
            // The three body fields are passed through unchanged, and no validation happens here.
            var result = await service().RecordRedemptionAsync(r.CustomerId, r.InvoiceId, r.DiscountApplied);
            return Results.Ok(result);
        });

        group.MapGet("/{customerId:int}/redemption-history", async (int customerId) =>
        {
            var history = await service().GetRedemptionHistoryAsync(customerId);
            return Results.Ok(history);
        });
    }
}

/// <summary>
/// Response shapes that give the tuple results stable property names.
/// </summary>
internal record ApplicableDiscountResponse(decimal Percentage, decimal Amount);
internal record LoyaltyStatusResponse(int CurrentCount, int RequiredCount);
