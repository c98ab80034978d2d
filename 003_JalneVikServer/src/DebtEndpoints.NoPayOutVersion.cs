/*
 * Maps the customer debt routes under /api/debts onto IDebtService. Three POST routes record a
 * payment, add a manual debt or void one. Four GET routes read one customer's manual debts,
 * history, statement ledger and current balance, and one more POST route recalculates a balance.
 * Each handler resolves the service from the provider passed to Map and forwards the request
 * fields. The three routes that name a user take it from Caller.Id, and no handler catches
 * exceptions.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;
using JalneVik.Core.Entities;
using JalneVik.Application.DTOs;
using System;

namespace JalneVik.Server
{
    internal static class DebtEndpoints
    {
        /// <summary>
        /// Call this once during startup, because a second call would register every route again.
        /// The handler closures keep appServices and resolve from it on each request.
        /// </summary>
        public static void Map(WebApplication app, IServiceProvider appServices)
        {
            var group = app.MapGroup("/api/debts");

            // The JSON body binds to RecordDebtPaymentRequest. The acting user passed to the
            // service is Caller.Id, not the UserId field in the body.
            group.MapPost("/record-payment", async (RecordDebtPaymentRequest r) =>
            {
                var svc = appServices.GetRequiredService<IDebtService>();
                await svc.RecordPaymentAsync(r.CustomerId, r.Amount,
                    r.Notes, Caller.Id(appServices), r.PaymentMethod, r.AffectsCashDrawer);
                return Results.Ok();
            });

            group.MapPost("/add-manual", async (AddManualDebtRequest r) =>
            {
                var svc = appServices.GetRequiredService<IDebtService>();
                await svc.AddManualDebtAsync(r.CustomerId, r.Amount, r.Reason, Caller.Id(appServices));
                return Results.Ok();
            });

            group.MapPost("/void-manual", async (VoidManualDebtRequest r) =>
            {
                var svc = appServices.GetRequiredService<IDebtService>();
                await svc.VoidManualDebtAsync(r.AdjustmentId, r.VoidReason, Caller.Id(appServices));
                return Results.Ok();
            });

            // The :int constraint means a segment such as "abc" matches no route, so
            // /api/debts/abc/manual answers 404 without running the handler.
            group.MapGet("/{customerId:int}/manual", async (int customerId) =>
            {
                var svc = appServices.GetRequiredService<IDebtService>();
                var result = await svc.GetManualDebtsAsync(customerId);
                return Results.Ok(result);
            });

            group.MapGet("/{customerId:int}/history", async (int customerId) =>
            {
                var svc = appServices.GetRequiredService<IDebtService>();
                var result = await svc.GetDebtHistoryAsync(customerId);
                return Results.Ok(result);
            });

            group.MapGet("/{customerId:int}/statement-ledger", async (int customerId) =>
            {
                var svc = appServices.GetRequiredService<IDebtService>();
                var result = await svc.GetDebtStatementLedgerAsync(customerId);
                return Results.Ok(result);
            });

            // The recalculated figure is not returned; read it afterwards through the balance
            // route.
            group.MapPost("/{customerId:int}/recalculate", async (int customerId) =>
            {
                var svc = appServices.GetRequiredService<IDebtService>();
                await svc.RecalculateDebtAsync(customerId);
                return Results.Ok();
            });

            group.MapGet("/{customerId:int}/balance", async (int customerId) =>
            {
                var svc = appServices.GetRequiredService<IDebtService>();
                var balance = await svc.GetCurrentBalanceAsync(customerId);
                return Results.Ok(balance);
            });
        }
    }

    // Record-backed request for record-payment
    internal record RecordDebtPaymentRequest(
        int CustomerId,
        decimal Amount,
        string? Notes,
        int UserId,
        PaymentMethod PaymentMethod,
        bool AffectsCashDrawer);
}
