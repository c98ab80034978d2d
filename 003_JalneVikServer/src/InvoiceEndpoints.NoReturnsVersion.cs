/*
 * Exposes invoice operations under /api/invoices as thin handlers over IInvoiceService. These
 * cover creating and processing invoices, reading them by id, for today or for a date range,
 * issuing numbers, holding suspended invoices, updating stock after a sale, voiding or
 * soft-deleting, and listing a customer's unpaid invoices. Every handler resolves the service from
 * the provider given to Map and returns 200, with the service result where there is one; only the
 * two by-id reads turn null into 404. The handlers that set or pass a user id take it from
 * Caller.Id.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class InvoiceEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/invoices");

        // Any UserId in the posted invoice is overwritten with Caller.Id before the service sees
        // it, so the client cannot choose the creating user.
        group.MapPost("/", async (Invoice invoice) =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            invoice.UserId = Caller.Id(appServices);
            var result = await svc.CreateInvoiceAsync(invoice);
            return Results.Ok(result);
        });

        group.MapGet("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            var result = await svc.GetByIdAsync(id);
            return result is not null ? Results.Ok(result) : Results.NotFound();
        });

        group.MapGet("/today", async () =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            var result = await svc.GetTodayInvoicesAsync();
            return Results.Ok(result);
        });

        // Both from and to are required query values, so if either is missing or fails to parse,
        // the framework answers 400 before the handler runs.
        group.MapGet("/by-date-range", async (DateTime from, DateTime to) =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            var result = await svc.GetByDateRangeAsync(from, to);
            return Results.Ok(result);
        });

        group.MapGet("/generate-number", async () =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            var result = await svc.GenerateInvoiceNumberAsync();
            return Results.Ok(result);
        });

        // ─── Hold logic endpoints ───

        group.MapPost("/reserve-order-number", async () =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            var orderNumber = await svc.ReserveOrderNumberAsync();
            return Results.Ok(orderNumber);
        });

        // The body binds straight to the SuspendedInvoice entity. No caller id is set on it here,
        // and the service result is echoed back.
        group.MapPost("/suspend", async (JalneVik.Core.Entities.SuspendedInvoice suspended) =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            var result = await svc.SuspendInvoiceAsync(suspended);
            return Results.Ok(result);
        });

        group.MapGet("/suspended", async () =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            var result = await svc.GetSuspendedInvoicesAsync();
            return Results.Ok(result);
        });

        group.MapGet("/suspended/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            var result = await svc.GetSuspendedInvoiceByIdAsync(id);
            return result is not null ? Results.Ok(result) : Results.NotFound();
        });

        // The service result goes back in the body instead of being mapped to 404, so a missing id
        // is reported however DeleteSuspendedInvoiceAsync reports it.
        group.MapDelete("/suspended/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            var result = await svc.DeleteSuspendedInvoiceAsync(id);
            return Results.Ok(result);
        });

        // ─── Other endpoints ───

        group.MapPost("/update-stock-after-sale", async (UpdateStockAfterSaleRequest r) =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            // The items come from the body, but the acting user is Caller.Id.
            await svc.UpdateStockAfterSaleAsync(r.Items, Caller.Id(appServices));
            return Results.Ok();
        });

        // The void and soft-delete routes share VoidInvoiceRequest. Reason and CurrentSessionId
        // may be null and are forwarded as they are.
        group.MapPost("/{id:int}/void", async (int id, VoidInvoiceRequest r) =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            await svc.VoidInvoiceAsync(id, Caller.Id(appServices), r.Reason, r.CurrentSessionId);
            return Results.Ok();
        });

        group.MapPost("/{id:int}/soft-delete", async (int id, VoidInvoiceRequest r) =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            await svc.SoftDeleteInvoiceAsync(id, Caller.Id(appServices), r.Reason, r.CurrentSessionId);
            return Results.Ok();
        });

        // ─── Process invoice endpoint ───

        group.MapPost("/process", async (ProcessInvoiceRequest r) =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            // The user id has to be set on the invoice before ProcessInvoiceAsync runs, because
            // the invoice object is what the service receives. SessionId may be null.
            r.Invoice.UserId = Caller.Id(appServices);
            var result = await svc.ProcessInvoiceAsync(r.Invoice, r.SessionId);
            return Results.Ok(result);
        });

        // ─── Unpaid invoices endpoint ───

        group.MapGet("/unpaid-by-customer/{customerId:int}", async (int customerId) =>
        {
            var svc = appServices.GetRequiredService<IInvoiceService>();
            // The customerId segment is constrained to int, so a non-numeric value gets 404 from
            // routing.
            var result = await svc.GetUnpaidByCustomerIdAsync(customerId);
            return Results.Ok(result);
        });
    }
}

record UpdateStockAfterSaleRequest(List<JalneVik.Core.Entities.InvoiceItem> Items, int UserId);
record VoidInvoiceRequest(int UserId, string? Reason, int? CurrentSessionId);
record ProcessInvoiceRequest(JalneVik.Core.Entities.Invoice Invoice, int? SessionId);
