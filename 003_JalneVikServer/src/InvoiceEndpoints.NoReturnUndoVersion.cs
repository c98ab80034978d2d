/*
 * Maps the invoice HTTP API under "/api/invoices", covering sales, suspended drafts, stock
 * updates, voids, processing and per-item returns and exchanges. Each handler resolves the invoice
 * service from the application's root service provider and passes its bound route, query or body
 * values straight through. Results.Ok wraps what the service returns. Where the service takes a
 * user, the id comes from the server side, not from the request body.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class InvoiceEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        // Resolves the service from the provider each time a handler calls it, not once when
        // routes are mapped.
        var svc = () => appServices.GetRequiredService<IInvoiceService>();
        // Overwrites any client-sent UserId with the authenticated user's id and returns the same
        // object, so it can be used inline.
        var userId = (Invoice i) => { i.UserId = appServices.GetRequiredService<IAuthService>().CurrentUser.Id; return i; };

        var g = app.MapGroup("/api/invoices");

        // Create (Order)
        g.MapPost("/", async (Invoice invoice) => Results.Ok(await svc().CreateInvoiceAsync(userId(invoice))));
        // A null result from the service becomes a 404; an id that is not an integer does not
        // match this route.
        g.MapGet("/{id:int}", async (int id) => await svc().GetByIdAsync(id) is { } i ? Results.Ok(i) : Results.NotFound());
        g.MapGet("/today", async () => Results.Ok(await svc().GetTodayInvoicesAsync()));
        // The "from" and "to" values are bound from the query string.
        g.MapGet("/by-date-range", async (DateTime from, DateTime to) => Results.Ok(await svc().GetByDateRangeAsync(from, to)));
        g.MapGet("/generate-number", async () => Results.Ok(await svc().GenerateInvoiceNumberAsync()));
        g.MapPost("/reserve-order-number", async () => Results.Ok(await svc().ReserveOrderNumberAsync()));

        // Suspended drafts (Order)
        g.MapPost("/suspend", async (SuspendedInvoice suspended) =>
        {
            // Stamps the caller's id so the draft's owner is not taken from the client.
            suspended.UserId = Caller.Id(appServices);
            return Results.Ok(await svc().SuspendInvoiceAsync(suspended));
        });
        g.MapGet("/suspended", async () => Results.Ok(await svc().GetSuspendedInvoicesAsync()));
        g.MapGet("/suspended/{id:int}", async (int id) => await svc().GetSuspendedInvoiceByIdAsync(id) is { } si ? Results.Ok(si) : Results.NotFound());
        g.MapDelete("/suspended/{id:int}", async (int id) => Results.Ok(await svc().DeleteSuspendedInvoiceAsync(id)));

        // Stock/act (Order)
        g.MapPost("/update-stock-after-sale", async (UpdateStockAfterSaleRequest r) =>
        {
            // The user id passed on comes from Caller.Id, not from r.UserId.
            await svc().UpdateStockAfterSaleAsync(r.Items, Caller.Id(appServices));
            return Results.Ok();
        });
        g.MapPost("/{id:int}/void", async (int id, VoidInvoiceRequest r) =>
        {
            await svc().VoidInvoiceAsync(id, Caller.Id(appServices), r.Reason, r.CurrentSessionId);
            return Results.Ok();
        });
        // Uses the same request shape as void: a reason and an optional session id.
        g.MapPost("/{id:int}/soft-delete", async (int id, VoidInvoiceRequest r) =>
        {
            await svc().SoftDeleteInvoiceAsync(id, Caller.Id(appServices), r.Reason, r.CurrentSessionId);
            return Results.Ok();
        });
        // The user is stamped on the nested invoice before processing.
        g.MapPost("/process", async (ProcessInvoiceRequest r) => Results.Ok(await svc().ProcessInvoiceAsync(userId(r.Invoice), r.SessionId)));

        g.MapGet("/unpaid-by-customer/{customerId:int}", async (int customerId) => Results.Ok(await svc().GetUnpaidByCustomerIdAsync(customerId)));

        // Kasadaki iade/değişim (Order)
        g.MapGet("/items/{invoiceItemId:int}/returnable", async (int invoiceItemId) =>
            Results.Ok(await svc().GetReturnableInfoAsync(invoiceItemId)));
        g.MapPost("/items/{invoiceItemId:int}/return", async (int invoiceItemId, ReturnItemRequest r) =>
            Results.Ok(await svc().ReturnItemAsync(invoiceItemId, r.Quantity, r.Restock, r.Reason, r.CashDrawerSessionId)));
        g.MapPost("/items/{invoiceItemId:int}/exchange", async (int invoiceItemId, ExchangeItemRequest r) =>
            Results.Ok(await svc().ExchangeItemAsync(invoiceItemId, r.NewVariantId, r.Quantity, r.CashDrawerSessionId)));
    }
}

/// <summary>
/// Body records bound by the handlers above.
/// </summary>
internal record UpdateStockAfterSaleRequest(List<InvoiceItem> Items, int UserId);
internal record VoidInvoiceRequest(int UserId, string Reason, int? CurrentSessionId);
internal record ProcessInvoiceRequest(Invoice Invoice, int? SessionId);
internal record ReturnItemRequest(decimal Quantity, bool Restock, string? Reason, int? CashDrawerSessionId);
