/*
 * Exposes supplier debt operations as HTTP endpoints under /api/supplier-debts, each a thin
 * wrapper over ISupplierDebtService. On every request, a handler resolves the service from
 * appServices, the provider handed to Map, and forwards the bound route value or JSON body to one
 * service method. Writes that need an acting user take it from Caller.Id(appServices). No handler
 * catches exceptions, so service failures surface through the ASP.NET Core pipeline rather than as
 * a crafted error result. Map must run during startup, before the app serves requests.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;

namespace JalneVik.Server;

internal static class SupplierDebtEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        // Every route below is relative to this prefix, for example
        // /api/supplier-debts/record-payment.
        var group = app.MapGroup("/api/supplier-debts");

        // The request record is a complex type, so minimal APIs bind it from the JSON body; the
        // handler returns 200 with the payment the service produced.
        group.MapPost("/record-payment", async (RecordSupplierPaymentRequest r) =>
        {
            // GetRequiredService throws InvalidOperationException if ISupplierDebtService is not
            // registered, which fails the request.
            var service = appServices
                .GetRequiredService<ISupplierDebtService>();

            var payment = await service.RecordPaymentAsync(
                r.SupplierId,
                r.Amount,
                r.Notes,
                Caller.Id(appServices),
                r.PaymentMethod,
                r.AffectsCashDrawer);

            return Results.Ok(payment);
        });

        group.MapPost("/add-manual", async (AddManualSupplierDebtRequest r) =>
        {
            var service = appServices
                .GetRequiredService<ISupplierDebtService>();

            await service.AddManualDebtAsync(
                r.SupplierId,
                r.Amount,
                r.Reason,
                Caller.Id(appServices));

            return Results.Ok();
        });

        group.MapPost("/void-manual", async (VoidManualSupplierDebtRequest r) =>
        {
            var service = appServices
                .GetRequiredService<ISupplierDebtService>();

            await service.VoidManualDebtAsync(
                r.AdjustmentId,
                r.VoidReason,
                Caller.Id(appServices));

            return Results.Ok();
        });

        // The :int constraint means a non-integer segment such as /abc/manual matches no route, so
        // the handler never runs for it.
        group.MapGet("/{supplierId:int}/manual", async (int supplierId) =>
        {
            var service = appServices
                .GetRequiredService<ISupplierDebtService>();

            var adjustments =
                await service.GetManualDebtsAsync(supplierId);

            return Results.Ok(adjustments);
        });

        group.MapGet("/{supplierId:int}/history", async (int supplierId) =>
        {
            var service = appServices
                .GetRequiredService<ISupplierDebtService>();

            var history =
                await service.GetDebtHistoryAsync(supplierId);

            return Results.Ok(history);
        });

        group.MapGet("/{supplierId:int}/statement-ledger", async (int supplierId) =>
        {
            var service = appServices
                .GetRequiredService<ISupplierDebtService>();

            var ledger =
                await service.GetDebtStatementLedgerAsync(supplierId);

            return Results.Ok(ledger);
        });

        // Runs RecalculateDebtAsync for the supplier in the route and returns an empty 200;
        // nothing is read from a body.
        group.MapPost("/{supplierId:int}/recalculate", async (int supplierId) =>
        {
            var service = appServices
                .GetRequiredService<ISupplierDebtService>();

            await service.RecalculateDebtAsync(supplierId);

            return Results.Ok();
        });

        group.MapGet("/{supplierId:int}/balance", async (int supplierId) =>
        {
            var service = appServices
                .GetRequiredService<ISupplierDebtService>();

            var balance =
                await service.GetCurrentBalanceAsync(supplierId);

            return Results.Ok(balance);
        });

        // CurrentSessionId is optional and is passed through as null when the body leaves it out.
        group.MapPost("/void-payment", async (VoidSupplierPaymentRequest r) =>
        {
            var service = appServices
                .GetRequiredService<ISupplierDebtService>();

            await service.VoidPaymentAsync(
                r.PaymentId,
                Caller.Id(appServices),
                r.Reason,
                r.CurrentSessionId);

            return Results.Ok();
        });
    }
}

// =========================================================
// Contracts
// =========================================================

internal record RecordSupplierPaymentRequest(
    int SupplierId,
    decimal Amount,
    string? Notes,
    int UserId,
    PaymentMethod PaymentMethod,
    bool AffectsCashDrawer);

/// <summary>
/// The nullable Reason here and VoidReason below may be left out of the JSON body.
/// </summary>
internal record AddManualSupplierDebtRequest(
    int SupplierId,
    decimal Amount,
    string? Reason,
    int UserId);

internal record VoidManualSupplierDebtRequest(
    int AdjustmentId,
    string? VoidReason,
    int UserId);

internal record VoidSupplierPaymentRequest(
    int PaymentId,
    int UserId,
    string? Reason,
    int? CurrentSessionId);
