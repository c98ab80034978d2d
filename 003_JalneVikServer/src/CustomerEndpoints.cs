/*
 * Exposes the customer service over HTTP as minimal API routes under /api/customers. Each handler
 * resolves ICustomerService from the provider passed to Map, forwards the bound route, query or
 * body values to a single service call, and wraps the result in an HTTP response. Payment routes
 * also pass the caller identity from Caller.Id. The records at the end are the JSON request and
 * response shapes for the paged, payment and void routes.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class CustomerEndpoints
{
    /// <summary>
    /// Call once during startup, before the app runs; every route is attached to one group, so its
    /// paths are relative to /api/customers.
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/customers");

        group.MapGet("/", async () =>
        {
            // The service comes from the provider given to Map, not from the request's own scope.
            var svc = appServices.GetRequiredService<ICustomerService>();
            var result = await svc.GetAllAsync();
            return Results.Ok(result);
        });

        group.MapGet("/with-stats", async () =>
        {
            var svc = appServices.GetRequiredService<ICustomerService>();
            var result = await svc.GetAllWithStatsAsync();
            return Results.Ok(result);
        });

        // The query parameter is a required non-nullable string bound from the query string, so a
        // request without it is rejected before the service is called.
        group.MapGet("/search", async (string query) =>
        {
            var svc = appServices.GetRequiredService<ICustomerService>();
            var result = await svc.SearchAsync(query);
            return Results.Ok(result);
        });

        // This is a POST so filters, sorts and paging travel in the JSON body; the service returns
        // the page and the full match count as a tuple.
        group.MapPost("/paged", async (PagedCustomersRequest r) =>
        {
            var svc = appServices.GetRequiredService<ICustomerService>();
            var (items, total) = await svc.GetPagedCustomersAsync(
                r.Search, r.StatusFilter, r.DebtFilter, r.Sorts, r.Page, r.PageSize);
            return Results.Ok(new PagedCustomersResponse(items, total));
        });

        // The int constraint means non-numeric ids never reach this handler.
        group.MapGet("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<ICustomerService>();
            var result = await svc.GetByIdAsync(id);
            // A null lookup becomes 404; anything else becomes 200 with the customer.
            return result is null ? Results.NotFound() : Results.Ok(result);
        });

        group.MapPost("/", async (Customer customer) =>
        {
            var svc = appServices.GetRequiredService<ICustomerService>();
            var result = await svc.CreateAsync(customer);
            return Results.Ok(result);
        });

        group.MapPut("/", async (Customer customer) =>
        {
            var svc = appServices.GetRequiredService<ICustomerService>();
            var result = await svc.UpdateAsync(customer);
            return Results.Ok(result);
        });

        group.MapDelete("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<ICustomerService>();
            await svc.DeleteAsync(id);
            return Results.Ok();
        });

        group.MapGet("/{id:int}/total-purchases", async (int id) =>
        {
            var svc = appServices.GetRequiredService<ICustomerService>();
            var total = await svc.GetTotalPurchasesAsync(id);
            return Results.Ok(total);
        });

        group.MapPost("/{id:int}/record-payment", async (int id, RecordCustomerPaymentRequest r) =>
        {
            var svc = appServices.GetRequiredService<ICustomerService>();
            // The recorded user comes from Caller.Id.
            await svc.RecordPaymentAsync(id, r.Amount, r.Notes, Caller.Id(appServices));
            return Results.Ok();
        });

        group.MapPost("/void-payment", async (VoidCustomerPaymentRequest r) =>
        {
            var svc = appServices.GetRequiredService<ICustomerService>();
            await svc.VoidPaymentAsync(r.PaymentId, Caller.Id(appServices), r.Reason, r.CurrentSessionId);
            return Results.Ok();
        });
    }
}

internal record PagedCustomersRequest(
    string? Search,
    string? StatusFilter,
    string? DebtFilter,
    List<(string Field, bool Desc)>? Sorts,
    int Page,
    int PageSize);

/// <summary>
/// TotalCount lets the client work out the page count, for example 45 matches at a page size of 20
/// gives 3 pages.
/// </summary>
internal record PagedCustomersResponse(IEnumerable<Customer> Items, int TotalCount);

internal record RecordCustomerPaymentRequest(decimal Amount, string? Notes, int UserId = 1);

internal record VoidCustomerPaymentRequest(int PaymentId, int UserId, string? Reason, int? CurrentSessionId);
