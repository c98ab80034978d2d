/*
 * Registers the customer-debt HTTP API under /api/debts. Each handler resolves its services from
 * the provider passed to Map, calls the debt service once and returns 200, either empty or
 * carrying the service's result. Write calls that record payments, add manual debts or void them
 * take the acting user from Caller.Id. Any user id in the request body is not used. Paying out
 * credit puts a guard in front of the service call: when a cash-drawer session is named, the
 * caller must be signed in and own that session, unless the drawer is shared or they hold one of
 * two drawer permissions.
 */
using System;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Server;

internal static class DebtEndpoints
{
    /// <summary>
    /// Services are resolved from appServices each time a handler runs; the lambdas bind only the
    /// request body or the route value.
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var g = app.MapGroup("/api/debts");

        g.MapPost("/record-payment", async (RecordDebtPaymentRequest r) =>
        {
            var svc = appServices.GetRequiredService<IDebtService>();
            // RecordDebtPaymentRequest.UserId is ignored here. InvoiceIds may be null when the
            // client sends none, and that null is passed on as is.
            await svc.RecordPaymentAsync(r.CustomerId, r.Amount, r.Notes, Caller.Id(appServices), r.PaymentMethod, r.AffectsCashDrawer, r.InvoiceIds);
            return Results.Ok();
        });

        g.MapPost("/pay-out-credit", async (PayOutCreditRequest r) =>
        {
            // Paying out to the customer is bound to a shift. If a session is named, only its owner may pay
            // against it, unless the drawer is shared or the user may view history or manage settings.
            // Without a session no gate applies.
            if (r.CashDrawerSessionId is > 0)
            {
                var auth = appServices.GetRequiredService<IAuthService>();
                var me = auth.CurrentUser;
                if (me == null)
                    return Results.Json(new { error = "Not signed in." }, statusCode: StatusCodes.Status403Forbidden);
                var settings = appServices.GetRequiredService<ISettingsService>();
                // A missing setting reads as false, so a drawer counts as not shared unless the
                // setting says otherwise.
                var shared = await settings.GetSettingAsync<bool>("CashDrawer.IsShared", false);
                if (!shared
                    && !Can("CashDrawer.ViewHistory", ref auth, ref me)
                    && !Can("CashDrawer.ManageSettings", ref auth, ref me))
                {
                    // Look up the owner of the named session.
                    await using var ctx = await appServices.GetRequiredService<IDbContextFactory<JalneVik.Infrastructure.Data.JalneVikDbContext>>().CreateDbContextAsync();
                    // The projection to int? makes an unknown session id yield null, which never
                    // equals me.Id, so it is refused like someone else's shift. For example,
                    // session 7 owned by user 3 with caller 5 gives a 403.
                    var owner = await ctx.CashDrawerSessions.Where(s => s.Id == r.CashDrawerSessionId).Select(s => (int?)s.UserId).FirstOrDefaultAsync();
                    if (owner != me.Id)
                        return Results.Json(new { error = appServices.GetRequiredService<IStringLocalizer>().Get("CashErr_NotYourShiftPayOut") }, statusCode: StatusCodes.Status403Forbidden);
                }
            }
            var svc = appServices.GetRequiredService<IDebtService>();
            await svc.PayOutCreditAsync(r.CustomerId, r.Amount, r.CashDrawerSessionId);
            return Results.Ok();
        });

        g.MapPost("/add-manual", async (AddManualDebtRequest r) =>
        {
            var svc = appServices.GetRequiredService<IDebtService>();
            await svc.AddManualDebtAsync(r.CustomerId, r.Amount, r.Reason, Caller.Id(appServices));
            return Results.Ok();
        });

        g.MapPost("/void-manual", async (VoidManualDebtRequest r) =>
        {
            var svc = appServices.GetRequiredService<IDebtService>();
            await svc.VoidManualDebtAsync(r.AdjustmentId, r.VoidReason, Caller.Id(appServices));
            return Results.Ok();
        });

        // The :int constraint means a non-numeric customer id does not match this route or the
        // other customer routes below.
        g.MapGet("/{customerId:int}/manual", async (int customerId) =>
        {
            var svc = appServices.GetRequiredService<IDebtService>();
            var list = await svc.GetManualDebtsAsync(customerId);
            return Results.Ok(list);
        });

        g.MapGet("/{customerId:int}/history", async (int customerId) =>
        {
            var svc = appServices.GetRequiredService<IDebtService>();
            var list = await svc.GetDebtHistoryAsync(customerId);
            return Results.Ok(list);
        });

        g.MapGet("/{customerId:int}/statement-ledger", async (int customerId) =>
        {
            var svc = appServices.GetRequiredService<IDebtService>();
            var list = await svc.GetDebtStatementLedgerAsync(customerId);
            return Results.Ok(list);
        });

        g.MapPost("/{customerId:int}/recalculate", async (int customerId) =>
        {
            var svc = appServices.GetRequiredService<IDebtService>();
            // The request takes no body and returns 200 with no content once the service finishes.
            await svc.RecalculateDebtAsync(customerId);
            return Results.Ok();
        });

        g.MapGet("/{customerId:int}/balance", async (int customerId) =>
        {
            var svc = appServices.GetRequiredService<IDebtService>();
            var bal = await svc.GetCurrentBalanceAsync(customerId);
            return Results.Ok(bal);
        });
    }
    /// <summary>
    /// Admins pass without consulting the auth service; for everyone else the permission key
    /// decides.
    /// </summary>
    private static bool Can(string key, ref IAuthService auth, ref User me) => me.IsAdmin || auth.HasPermission(me, key);
}

// Request records
record RecordDebtPaymentRequest(int CustomerId, decimal Amount, string Notes, int UserId,
    JalneVik.Core.Enums.PaymentMethod PaymentMethod, bool AffectsCashDrawer,
    List<int>? InvoiceIds = null);
/// <summary>
/// CashDrawerSessionId is nullable, so a pay-out can be sent without naming a shift.
/// </summary>
record PayOutCreditRequest(int CustomerId, decimal Amount, int? CashDrawerSessionId);
