/*
 * Exposes read-only reporting queries as GET routes under /api/reporting. Each route passes its
 * query-string values unchanged to one IReportingService method and returns the result as 200 OK
 * JSON. The service is resolved on every request from the desktop provider that the host passes
 * in, not from the request's own services, so it shares state with the desktop.
 */
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

internal static class ReportingEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/reporting");

        group.MapGet("/dashboard", async () =>
        {
            var svc = appServices.GetRequiredService<IReportingService>();
            var result = await svc.GetDashboardStatsAsync();
            return Results.Ok(result);
        });

        // includeDeleted is a non-nullable bool, so parameter binding rejects a request that
        // leaves it out before the service is called; start and end are required in the same way.
        group.MapGet("/sales-by-date-range", async (DateTime start, DateTime end, bool includeDeleted) =>
        {
            var svc = appServices.GetRequiredService<IReportingService>();
            var result = await svc.GetSalesByDateRangeAsync(start, end, includeDeleted);
            return Results.Ok(result);
        });

        group.MapGet("/analytics", async (DateTime start, DateTime end) =>
        {
            var svc = appServices.GetRequiredService<IReportingService>();
            var result = await svc.GetAnalyticsDataAsync(start, end);
            return Results.Ok(result);
        });

        group.MapGet("/sold-products", async (DateTime start, DateTime end) =>
        {
            var svc = appServices.GetRequiredService<IReportingService>();
            var result = await svc.GetSoldProductsAsync(start, end);
            return Results.Ok(result);
        });

        // unitId is nullable and may be left out of the query, in which case it is passed through
        // as null.
        group.MapGet("/price-history", async (int productId, int? unitId, DateTime start, DateTime end) =>
        {
            var svc = appServices.GetRequiredService<IReportingService>();
            var result = await svc.GetProductPriceHistoryAsync(productId, unitId, start, end);
            return Results.Ok(result);
        });

        group.MapGet("/customer-behavior", async (int customerId, DateTime start, DateTime end) =>
        {
            var svc = appServices.GetRequiredService<IReportingService>();
            var result = await svc.GetCustomerBehaviorAsync(customerId, start, end);
            return Results.Ok(result);
        });
    }
}
