/*
 * Maps the /api/customers routes for listing, searching and paging customers, single-customer
 * create, read, update and delete, purchase totals, and recording or voiding customer payments.
 * Every handler resolves ICustomerService from the application provider on each call and passes
 * its inputs through. The only logic here turns a null customer into a 404 and wraps the paged
 * tuple in PagedCustomersResponse. The public records above the class are the request and response
 * shapes.
 */
using Microsoft.AspNetCore.Mvc;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Server;

/// <summary>
/// Search, the two filters, the sort list, Page and PageSize reach the service unchanged; Sorts may
/// be null.
/// </summary>
public record PagedCustomersRequest(string? Search, CustomerStatusFilter StatusFilter, CustomerDebtFilter DebtFilter, List<SortInfo>? Sorts, int Page, int PageSize);
public record PagedCustomersResponse(IEnumerable<Customer> Items, int TotalCount);
/// <summary>
/// The record-payment route does not read UserId; the acting user passed to the service comes from
/// Caller.
/// </summary>
public record RecordCustomerPaymentRequest(decimal Amount, string? Notes, int UserId);
/// <summary>
/// The void route does not read UserId either; CurrentSessionId is passed through and may be null.
/// </summary>
public record VoidCustomerPaymentRequest(int PaymentId, int UserId, string Reason, int? CurrentSessionId);

internal static class CustomerEndpoints
{
    /// <summary>
    /// Customer API endpoints
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/customers");

        group.MapGet("/", async () =>
        {
            var service = appServices.GetRequiredService<ICustomerService>();
            var customers = await service.GetAllAsync();
            return Results.Ok(customers);
        });

        group.MapGet("/with-stats", async () =>
        {
            var service = appServices.GetRequiredService<ICustomerService>();
            var customers = await service.GetAllWithStatsAsync();
            return Results.Ok(customers);
        });

        group.MapGet("/search", async (string? query) =>
        {
            var service = appServices.GetRequiredService<ICustomerService>();
            var results = await service.SearchAsync(query);
            return Results.Ok(results);
        });

        group.MapPost("/paged", async (PagedCustomersRequest r) =>
        {
            var service = appServices.GetRequiredService<ICustomerService>();
            // The service returns a tuple of the page's items and a total count, and the response
            // carries both side by side.
            var (items, totalCount) = await service.GetPagedCustomersAsync(r.Search, r.StatusFilter, r.DebtFilter, r.Sorts, r.Page, r.PageSize);
            return Results.Ok(new PagedCustomersResponse(items, totalCount));
        });

        group.MapGet("/{id:int}", async (int id) =>
        {
            var service = appServices.GetRequiredService<ICustomerService>();
            var customer = await service.GetByIdAsync(id);
            // An unknown id answers 404.
            return customer is not null ? Results.Ok(customer) : Results.NotFound();
        });

        group.MapPost("/", async (Customer customer) =>
        {
            var service = appServices.GetRequiredService<ICustomerService>();
            // Create and update bind the Customer entity straight from the JSON body and return
            // whatever the service returns.
            var result = await service.CreateAsync(customer);
            return Results.Ok(result);
        });

        group.MapPut("/", async (Customer customer) =>
        {
            var service = appServices.GetRequiredService<ICustomerService>();
            var result = await service.UpdateAsync(customer);
            return Results.Ok(result);
        });

        group.MapDelete("/{id:int}", async (int id) =>
        {
            var service = appServices.GetRequiredService<ICustomerService>();
            // The route answers 200 whenever the service returns without throwing.
            await service.DeleteAsync(id);
            return Results.Ok();
        });

        group.MapGet("/{id:int}/total-purchases", async (int id) =>
        {
            var service = appServices.GetRequiredService<ICustomerService>();
            var total = await service.GetTotalPurchasesAsync(id);
            return Results.Ok(total);
        });

        group.MapPost("/{id:int}/record-payment", async (int id, RecordCustomerPaymentRequest r) =>
        {
            var service = appServices.GetRequiredService<ICustomerService>();
            // The customer id comes from the route, not from the body.
            await service.RecordPaymentAsync(id, r.Amount, r.Notes, Caller.Id(appServices));
            return Results.Ok();
        });

        group.MapPost("/void-payment", async (VoidCustomerPaymentRequest r) =>
        {
            var service = appServices.GetRequiredService<ICustomerService>();
            await service.VoidPaymentAsync(r.PaymentId, Caller.Id(appServices), r.Reason, r.CurrentSessionId);
            return Results.Ok();
        });
    }
}
