/*
 * Exposes reporting queries under /api/reporting, each a thin pass-through to IReportingService
 * resolved from the provider passed to Map. Minimal API binds most filters from the query string.
 * The sales list query is the exception: it arrives as a JSON SalesListQuery body. Every handler
 * returns the service's result with 200, and no date-range or id check happens here.
 */
using JalneVik.Core.Entities;
using Microsoft.AspNetCore.Http.HttpResults;
using JalneVik.Application.Interfaces;
using JalneVik.Application.DTOs;

namespace JalneVik.Server;

internal static class ReportingEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/reporting");

        group.MapGet("/dashboard", async Task<IResult> () =>
        {
            var result = await appServices.GetRequiredService<IReportingService>().GetDashboardStatsAsync();
            return Results.Ok(result);
        });

        // SalesListQuery is read from the JSON request body, which makes this the only reporting
        // route that needs a body.
        group.MapPost("/sales-query", async Task<IResult> (SalesListQuery query) =>
        {
            var result = await appServices.GetRequiredService<IReportingService>().QuerySalesAsync(query);
            return Results.Ok(result);
        });

        // start, end and includeDeleted are all non-nullable, so each one is required. Omitting
        // includeDeleted, for example, fails binding with 400 instead of defaulting to false.
        group.MapGet("/sales-by-date-range", async Task<IResult> (DateTime start, DateTime end, bool includeDeleted) =>
        {
            var result = await appServices.GetRequiredService<IReportingService>().GetSalesByDateRangeAsync(start, end, includeDeleted);
            return Results.Ok(result);
        });

        group.MapGet("/analytics", async Task<IResult> (DateTime start, DateTime end) =>
        {
            var result = await appServices.GetRequiredService<IReportingService>().GetAnalyticsDataAsync(start, end);
            return Results.Ok(result);
        });

        group.MapGet("/sold-products", async Task<IResult> (DateTime start, DateTime end) =>
        {
            var result = await appServices.GetRequiredService<IReportingService>().GetSoldProductsAsync(start, end);
            return Results.Ok(result);
        });

        group.MapGet("/variant-sales", async Task<IResult> (DateTime start, DateTime end) =>
        {
            var result = await appServices.GetRequiredService<IReportingService>().GetVariantSalesAsync(start, end);
            return Results.Ok(result);
        });

        group.MapGet("/customer-accounts", async Task<IResult> (DateTime start, DateTime end) =>
        {
            var result = await appServices.GetRequiredService<IReportingService>().GetCustomerAccountsAsync(start, end);
            return Results.Ok(result);
        });

        // Takes only a customer id and no date range, unlike the other customer reports.
        group.MapGet("/customer-expected-profit", async Task<IResult> (int customerId) =>
        {
            var result = await appServices.GetRequiredService<IReportingService>().GetCustomerExpectedProfitAsync(customerId);
            return Results.Ok(result);
        });

        // unitId is nullable, so it may be left out of the query string and reaches the service as
        // null. productId, start and end stay required.
        group.MapGet("/price-history", async Task<IResult> (int productId, int? unitId, DateTime start, DateTime end) =>
        {
            var result = await appServices.GetRequiredService<IReportingService>().GetProductPriceHistoryAsync(productId, unitId, start, end);
            return Results.Ok(result);
        });

        // Binds customerId, start and end from the query string; a missing or unparsable value is
        // rejected before the service is called.
        group.MapGet("/customer-behavior", async Task<IResult> (int customerId, DateTime start, DateTime end) =>
        {
            var result = await appServices.GetRequiredService<IReportingService>().GetCustomerBehaviorAsync(customerId, start, end);
            return Results.Ok(result);
        });
    }
}
