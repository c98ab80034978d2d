/*
 * Registers the invoice HTTP routes under /api/invoices. Each route binds route, query or JSON
 * body values, resolves IInvoiceService from the provider passed to Map on every request, calls
 * one service method and wraps the outcome in an HTTP result. Wherever a user id reaches the
 * service, it comes from IAuthService or Caller.Id rather than from the request. Map has to run
 * during startup so the routes exist before requests arrive.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server


{

    internal static class InvoiceEndpoints
    {
        /// <summary>
        /// Every handler closure captures appServices, so services are looked up at call time
        /// rather than injected as handler parameters; GetRequiredService throws if IInvoiceService
        /// or IAuthService is not registered.
        /// </summary>
        public static void Map(WebApplication app, IServiceProvider appServices)
        {
            var group = app.MapGroup("/api/invoices");

            group.MapPost("/", async (Invoice invoice) =>
            {
                var svc = appServices.GetRequiredService<IInvoiceService>();
                // Any UserId sent in the JSON body is overwritten with the signed-in user's id;
                // because of the !, a request with no current user throws a NullReferenceException
                // here.
                invoice.UserId = appServices.GetRequiredService<IAuthService>().CurrentUser!.Id;
                var result = await svc.CreateInvoiceAsync(invoice);
                return Results.Ok(result);
            });

            // The :int constraint keeps literal paths such as /today and /generate-number from
            // matching this route; a null result becomes 404.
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

            // from and to come from the query string; both are non-nullable, so a request missing
            // either is rejected with 400 before the service is called.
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

            group.MapPost("/reserve-order-number", async () =>
            {
                var svc = appServices.GetRequiredService<IInvoiceService>();
                var result = await svc.ReserveOrderNumberAsync();
                return Results.Ok(result);
            });

            group.MapPost("/suspend", async (SuspendedInvoice suspended) =>
            {
                var svc = appServices.GetRequiredService<IInvoiceService>();
                // As with create, the client-sent UserId is replaced before the invoice is
                // suspended.
                suspended.UserId = Caller.Id(appServices);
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

            // The service's result is returned with 200 whatever it is; unlike the GET by id, this
            // route never produces a 404.
            group.MapDelete("/suspended/{id:int}", async (int id) =>
            {
                var svc = appServices.GetRequiredService<IInvoiceService>();
                var result = await svc.DeleteSuspendedInvoiceAsync(id);
                return Results.Ok(result);
            });

            group.MapPost("/update-stock-after-sale", async (UpdateStockAfterSaleRequest r) =>
            {
                var svc = appServices.GetRequiredService<IInvoiceService>();
                // Items go to the service together with the caller's id, and the endpoint answers
                // 200 with no body.
                await svc.UpdateStockAfterSaleAsync(r.Items, Caller.Id(appServices));
                return Results.Ok();
            });

            // Void and soft-delete share VoidInvoiceRequest and pass the same arguments, differing
            // only in the service method called; both answer 200 with no body once the service
            // returns.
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

            group.MapPost("/process", async (ProcessInvoiceRequest r) =>
            {
                var svc = appServices.GetRequiredService<IInvoiceService>();
                // The nested invoice gets the current user's id before processing, and SessionId
                // travels beside it rather than on the invoice.
                r.Invoice.UserId = appServices.GetRequiredService<IAuthService>().CurrentUser!.Id;
                var result = await svc.ProcessInvoiceAsync(r.Invoice, r.SessionId);
                return Results.Ok(result);
            });

            //Returns ─────────────────────────────────────────────────────────────────
            group.MapGet("/unpaid-by-customer/{customerId:int}", async (int customerId) =>
            {
                // None of the return routes from here on passes a user id to the service.
                var svc = appServices.GetRequiredService<IInvoiceService>();
                var result = await svc.GetUnpaidByCustomerIdAsync(customerId);
                return Results.Ok(result);
            });

            group.MapGet("/items/{invoiceItemId:int}/returnable", async (int invoiceItemId) =>
            {
                var svc = appServices.GetRequiredService<IInvoiceService>();
                var result = await svc.GetReturnableInfoAsync(invoiceItemId);
                return Results.Ok(result);
            });

            group.MapPost("/items/{invoiceItemId:int}/return", async (int invoiceItemId, ReturnItemRequest r) =>
            {
                var svc = appServices.GetRequiredService<IInvoiceService>();
                // Quantity, Restock, Reason and CashDrawerSessionId go to ReturnItemAsync
                // unchanged, and this handler makes no quantity check of its own.
                var result = await svc.ReturnItemAsync(invoiceItemId, r.Quantity, r.Restock, r.Reason, r.CashDrawerSessionId);
                return Results.Ok(result);
            });

            group.MapPost("/items/{invoiceItemId:int}/exchange", async (int invoiceItemId, ExchangeItemRequest r) =>
            {
                var svc = appServices.GetRequiredService<IInvoiceService>();
                // NewVariantId selects the replacement variant, and Quantity and the drawer
                // session pass through unchanged.
                var result = await svc.ExchangeItemAsync(invoiceItemId, r.NewVariantId, r.Quantity, r.CashDrawerSessionId);
                return Results.Ok(result);
            });

            group.MapGet("/{invoiceId:int}/returns", async (int invoiceId) =>
            {
                var svc = appServices.GetRequiredService<IInvoiceService>();
                var result = await svc.GetInvoiceReturnsAsync(invoiceId);
                return Results.Ok(result);
            });

            group.MapPost("/returns/{invoiceReturnId:int}/undo", async (int invoiceReturnId, UndoReturnRequest r) =>
            {
                var svc = appServices.GetRequiredService<IInvoiceService>();
                // The key is the invoice return's id, not an invoice item id; only the drawer
                // session comes from the body.
                var result = await svc.UndoReturnAsync(invoiceReturnId, r.CashDrawerSessionId);
                return Results.Ok(result);
            });
        }
    }

}
