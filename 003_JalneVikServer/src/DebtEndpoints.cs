/*
 * Exposes the customer-debt HTTP API under /api/debts. Each handler resolves IDebtService from the
 * captured root provider, forwards the request values and returns 200, with the service's result
 * as the body for reads. Writes take the acting user from Caller.Id. Only pay-out-credit checks
 * anything first: the signed-in user, the shared-drawer setting, two permissions and the named
 * session's owner, read from the database.
 */
using JalneVik.Core.Enums;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;
using JalneVik.Application.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace JalneVik.Server;

// DTOs for Debts module
internal record RecordDebtPaymentRequest(int CustomerId, decimal Amount, string Notes, int UserId, 
    PaymentMethod PaymentMethod, bool AffectsCashDrawer, List<int> InvoiceIds = null);
/// <summary>
/// A null, zero or negative CashDrawerSessionId means no session is named, so the pay-out skips the
/// ownership gate.
/// </summary>
internal record PayOutCreditRequest(int CustomerId, decimal Amount, int? CashDrawerSessionId);
internal static class DebtEndpoints
{
    /// <summary>
    /// Services are looked up from appServices inside each handler rather than injected as handler
    /// parameters. Every route below shares the /api/debts prefix.
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/debts");

        group.MapPost("/record-payment", async (RecordDebtPaymentRequest r) =>
        {
            // The acting user comes from Caller.Id, not from the UserId field in the body.
            // InvoiceIds may be null when the body omits it.
            await appServices.GetRequiredService<IDebtService>().RecordPaymentAsync(
                r.CustomerId, r.Amount, r.Notes, Caller.Id(appServices), r.PaymentMethod, r.AffectsCashDrawer, r.InvoiceIds);
            return Results.Ok();
        });

        group.MapPost("/pay-out-credit", async (PayOutCreditRequest r) =>
        {
            // Paying out to the customer is bound to a shift. If a session is named, only its owner may pay
            // against it, unless the drawer is shared or the user may view history or manage settings.
            // Without a session no gate applies.
            if (r.CashDrawerSessionId is > 0)
            {
                // Reached only for a positive id, because the `is > 0` pattern fails on null.
                var auth = appServices.GetRequiredService<IAuthService>();
                var me = auth.CurrentUser;
                if (me == null)
                    return Results.Json(new { error = "Not signed in." }, statusCode: StatusCodes.Status403Forbidden);
                var settings = appServices.GetRequiredService<ISettingsService>();
                // A missing setting reads as false, so the owner check applies unless sharing is
                // switched on.
                var shared = await settings.GetSettingAsync<bool>("CashDrawer.IsShared", false);
                // The checks short-circuit: permissions are tested only for an unshared drawer,
                // and the database lookup runs only if both permissions are denied.
                if (!shared
                    && !Can("CashDrawer.ViewHistory", ref auth, ref me)
                    && !Can("CashDrawer.ManageSettings", ref auth, ref me))
                {
                    // Look up the owner of the named session.
                    await using var ctx = await appServices.GetRequiredService<IDbContextFactory<JalneVik.Infrastructure.Data.JalneVikDbContext>>().CreateDbContextAsync();
                    // The int? projection makes an unknown session id yield null, which never
                    // equals me.Id, so it is refused with 403.
                    var owner = await ctx.CashDrawerSessions.Where(s => s.Id == r.CashDrawerSessionId).Select(s => (int?)s.UserId).FirstOrDefaultAsync();
                    // Example: session 12 belongs to user 4 and user 7 calls, so 4 != 7 returns
                    // 403.
                    if (owner != me.Id)
                        return Results.Json(new { error = appServices.GetRequiredService<IStringLocalizer>().Get("CashErr_NotYourShiftPayOut") }, statusCode: StatusCodes.Status403Forbidden);
                }
            }
            // Reached with no session named, a shared drawer, either permission, or a matching
            // owner.
            await appServices.GetRequiredService<IDebtService>().PayOutCreditAsync(r.CustomerId, r.Amount, r.CashDrawerSessionId);
            return Results.Ok();
        });

        group.MapPost("/add-manual", async (AddManualDebtRequest r) =>
        {
            // The acting user for the new adjustment comes from Caller.Id.
            await appServices.GetRequiredService<IDebtService>().AddManualDebtAsync(r.CustomerId, r.Amount, r.Reason, Caller.Id(appServices));
            return Results.Ok();
        });

        group.MapPost("/void-manual", async (VoidManualDebtRequest r) =>
        {
            await appServices.GetRequiredService<IDebtService>().VoidManualDebtAsync(r.AdjustmentId, r.VoidReason, Caller.Id(appServices));
            return Results.Ok();
        });

        // The :int constraint makes a non-numeric segment match no route here.
        group.MapGet("/{customerId:int}/manual", async (int customerId) =>
        {
            var res = await appServices.GetRequiredService<IDebtService>().GetManualDebtsAsync(customerId);
            return Results.Ok(res);
        });

        group.MapGet("/{customerId:int}/history", async (int customerId) =>
        {
            var res = await appServices.GetRequiredService<IDebtService>().GetDebtHistoryAsync(customerId);
            return Results.Ok(res);
        });

        group.MapGet("/{customerId:int}/statement-ledger", async (int customerId) =>
        {
            var res = await appServices.GetRequiredService<IDebtService>().GetDebtStatementLedgerAsync(customerId);
            return Results.Ok(res);
        });

        group.MapPost("/{customerId:int}/recalculate", async (int customerId) =>
        {
            await appServices.GetRequiredService<IDebtService>().RecalculateDebtAsync(customerId);
            return Results.Ok();
        });

        group.MapGet("/{customerId:int}/balance", async (int customerId) =>
        {
            var res = await appServices.GetRequiredService<IDebtService>().GetCurrentBalanceAsync(customerId);
            return Results.Ok(res);
        });
    }
    /// <summary>
    /// Admins pass every key; anyone else needs the named permission. Neither ref argument is
    /// reassigned.
    /// </summary>
    private static bool Can(string key, ref IAuthService auth, ref User me) => me.IsAdmin || auth.HasPermission(me, key);
}
