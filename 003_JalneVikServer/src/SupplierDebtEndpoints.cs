/*
 * Maps supplier-debt operations under /api/supplier-debts onto ISupplierDebtService, resolving the
 * service from the given provider on every call. Write operations take a JSON request record. The
 * acting user id they pass comes from Caller.Id, not from the UserId field of the body. Read
 * operations take the supplier id from an :int route segment, so non-numeric ids do not match.
 * Every handler answers 200, with a body only for the recorded payment, the lists, the ledger and
 * the balance.
 */
namespace JalneVik.Server;

internal static class SupplierDebtEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/supplier-debts");

        // Forwards payment method, the cash-drawer flag and optional order ids unchanged; OrderIds
        // defaults to null when the JSON omits it.
        group.MapPost("/record-payment", async (RecordSupplierPaymentRequest r) =>
        {
            var payment = await appServices.GetRequiredService<JalneVik.Application.Interfaces.ISupplierDebtService>()
                .RecordPaymentAsync(r.SupplierId, r.Amount, r.Notes, Caller.Id(appServices), r.PaymentMethod, r.AffectsCashDrawer, r.OrderIds);
            return Results.Ok(payment);
        });

        group.MapPost("/add-manual", async (AddManualSupplierDebtRequest r) =>
        {
            await appServices.GetRequiredService<JalneVik.Application.Interfaces.ISupplierDebtService>()
                .AddManualDebtAsync(r.SupplierId, r.Amount, r.Reason, Caller.Id(appServices));
            return Results.Ok();
        });

        // Voids by adjustment id alone; the supplier is not part of this request.
        group.MapPost("/void-manual", async (VoidManualSupplierDebtRequest r) =>
        {
            await appServices.GetRequiredService<JalneVik.Application.Interfaces.ISupplierDebtService>()
                .VoidManualDebtAsync(r.AdjustmentId, r.VoidReason, Caller.Id(appServices));
            return Results.Ok();
        });

        group.MapGet("/{supplierId:int}/manual", async (int supplierId) =>
        {
            var debts = await appServices.GetRequiredService<JalneVik.Application.Interfaces.ISupplierDebtService>()
                .GetManualDebtsAsync(supplierId);
            return Results.Ok(debts);
        });

        group.MapGet("/{supplierId:int}/history", async (int supplierId) =>
        {
            var history = await appServices.GetRequiredService<JalneVik.Application.Interfaces.ISupplierDebtService>()
                .GetDebtHistoryAsync(supplierId);
            return Results.Ok(history);
        });

        // Returns the service's ledger for the supplier as-is, with no 404 branch, so an unknown
        // supplier gets whatever the service returns.
        group.MapGet("/{supplierId:int}/statement-ledger", async (int supplierId) =>
        {
            var ledger = await appServices.GetRequiredService<JalneVik.Application.Interfaces.ISupplierDebtService>()
                .GetDebtStatementLedgerAsync(supplierId);
            return Results.Ok(ledger);
        });

        // Responds with no body; the outcome of the recalculation is not returned by this route.
        group.MapPost("/{supplierId:int}/recalculate", async (int supplierId) =>
        {
            await appServices.GetRequiredService<JalneVik.Application.Interfaces.ISupplierDebtService>().RecalculateDebtAsync(supplierId);
            return Results.Ok();
        });

        group.MapGet("/{supplierId:int}/balance", async (int supplierId) =>
        {
            var balance = await appServices.GetRequiredService<JalneVik.Application.Interfaces.ISupplierDebtService>()
                .GetCurrentBalanceAsync(supplierId);
            return Results.Ok(balance);
        });

        // Argument order is payment id, caller id, reason, then the session id from the request.
        group.MapPost("/void-payment", async (VoidSupplierPaymentRequest r) =>
        {
            await appServices.GetRequiredService<JalneVik.Application.Interfaces.ISupplierDebtService>()
                .VoidPaymentAsync(r.PaymentId, Caller.Id(appServices), r.Reason, r.CurrentSessionId);
            return Results.Ok();
        });
    }
}

/// <summary>
/// The positional parameters form the JSON contract; OrderIds is the only optional one.
/// </summary>
internal record RecordSupplierPaymentRequest(int SupplierId, decimal Amount, string? Notes, int UserId, JalneVik.Core.Enums.PaymentMethod PaymentMethod, bool AffectsCashDrawer, List<int>? OrderIds = null);
internal record AddManualSupplierDebtRequest(int SupplierId, decimal Amount, string Reason, int UserId);
internal record VoidManualSupplierDebtRequest(int AdjustmentId, string VoidReason, int UserId);
