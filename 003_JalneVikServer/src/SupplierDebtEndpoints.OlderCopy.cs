/*
 * Exposes supplier debt operations under /api/supplier-debts. Payments, manual debt entries and
 * their voiding arrive as JSON bodies bound to the request records, while balance, history, ledger
 * and manual-debt lists are read by the supplier id in the route. Every handler resolves
 * ISupplierDebtService from the provider given to Map and forwards the fields unchanged, except
 * that the acting user is taken from Caller.Id(appServices).
 */
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

/// <summary>
/// OrderIds defaults to null, so a body without it still binds. UserId here and in the two records
/// below is read from the JSON but is never passed to the service.
/// </summary>
internal record RecordSupplierPaymentRequest(int SupplierId, decimal Amount, string Notes, int UserId,
    Core.Enums.PaymentMethod PaymentMethod, bool AffectsCashDrawer, List<int>? OrderIds = null);

internal record AddManualSupplierDebtRequest(int SupplierId, decimal Amount, string Reason, int UserId);
internal record VoidManualSupplierDebtRequest(int AdjustmentId, string VoidReason, int UserId);

internal static class SupplierDebtEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/supplier-debts");

        group.MapPost("/record-payment", async (RecordSupplierPaymentRequest r) =>
        {
            var svc = appServices.GetRequiredService<ISupplierDebtService>();
            // The arguments are positional, so their order must match RecordPaymentAsync:
            // supplier, amount, notes, caller, method, cash-drawer flag, then order ids.
            var result = await svc.RecordPaymentAsync(
                r.SupplierId, r.Amount, r.Notes, Caller.Id(appServices), r.PaymentMethod, r.AffectsCashDrawer,
                r.OrderIds);
            return Results.Ok(result);
        });

        group.MapPost("/add-manual", async (AddManualSupplierDebtRequest r) =>
        {
            var svc = appServices.GetRequiredService<ISupplierDebtService>();
            await svc.AddManualDebtAsync(r.SupplierId, r.Amount, r.Reason, Caller.Id(appServices));
            return Results.Ok();
        });

        group.MapPost("/void-manual", async (VoidManualSupplierDebtRequest r) =>
        {
            var svc = appServices.GetRequiredService<ISupplierDebtService>();
            await svc.VoidManualDebtAsync(r.AdjustmentId, r.VoidReason, Caller.Id(appServices));
            return Results.Ok();
        });

        // The int constraint on supplierId means non-numeric ids match no route in this group.
        group.MapGet("/{supplierId:int}/manual", async (int supplierId) =>
        {
            var svc = appServices.GetRequiredService<ISupplierDebtService>();
            var result = await svc.GetManualDebtsAsync(supplierId);
            return Results.Ok(result);
        });

        group.MapGet("/{supplierId:int}/history", async (int supplierId) =>
        {
            var svc = appServices.GetRequiredService<ISupplierDebtService>();
            var result = await svc.GetDebtHistoryAsync(supplierId);
            return Results.Ok(result);
        });

        group.MapGet("/{supplierId:int}/statement-ledger", async (int supplierId) =>
        {
            var svc = appServices.GetRequiredService<ISupplierDebtService>();
            var result = await svc.GetDebtStatementLedgerAsync(supplierId);
            return Results.Ok(result);
        });

        // Returns 200 with no body; the recalculated figure can be read back through the GET
        // balance route below.
        group.MapPost("/{supplierId:int}/recalculate", async (int supplierId) =>
        {
            var svc = appServices.GetRequiredService<ISupplierDebtService>();
            await svc.RecalculateDebtAsync(supplierId);
            return Results.Ok();
        });

        group.MapGet("/{supplierId:int}/balance", async (int supplierId) =>
        {
            var svc = appServices.GetRequiredService<ISupplierDebtService>();
            var balance = await svc.GetCurrentBalanceAsync(supplierId);
            return Results.Ok(balance);
        });

        group.MapPost("/void-payment", async (VoidSupplierPaymentRequest r) =>
        {
            var svc = appServices.GetRequiredService<ISupplierDebtService>();
            // Here the caller id comes second, before the reason, whereas VoidManualDebtAsync
            // above takes the reason before the caller id.
            await svc.VoidPaymentAsync(r.PaymentId, Caller.Id(appServices), r.Reason, r.CurrentSessionId);
            return Results.Ok();
        });
    }
}
