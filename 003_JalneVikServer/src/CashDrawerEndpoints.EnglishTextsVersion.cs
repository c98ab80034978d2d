/*
 * Maps the /api/cash-drawer routes for opening, closing and reading shifts and for manual
 * cash-in/cash-out. Every handler first reads the caller through IAuthService and answers 403 when
 * there is no caller or they lack rights. Only after that does it call ICashDrawerService; both
 * services are resolved afresh on each use through the local functions. Ownership checks read the
 * owner id of a shift or record from a new database context. A caller without a view-others
 * permission may then act only on rows whose owner equals their own id. The records at the end are
 * the request bodies.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Server;

/// <summary>
/// Cash-drawer/shift endpoints. Each is authorized against the <c>CashDrawer.*</c>
/// permissions, resolved from the request's <see cref="IAuthService"/> (i.e. the caller's
/// own token). A low-privileged user can act on their own shift; touching someone else's
/// requires the matching "view others" permission (or being an admin).
/// </summary>
internal static class CashDrawerEndpoints
{
    /// <summary>
    /// Every refusal in these routes is a 403 with a JSON body of the form {error: message}, unlike
    /// the exceptions thrown for a malformed manual transaction.
    /// </summary>
    private static IResult Denied(string message) => Results.Json(new { error = message }, statusCode: StatusCodes.Status403Forbidden);

    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        // Services are resolved from the application provider on each use, so Me() reads the
        // current user at the moment a check runs.
        ICashDrawerService Svc() => appServices.GetRequiredService<ICashDrawerService>();
        IAuthService Auth() => appServices.GetRequiredService<IAuthService>();
        User? Me() => Auth().CurrentUser;
        // Admins pass every permission key; for anyone else the answer is
        // IAuthService.HasPermission's. Example: a non-admin holding only CashDrawer.ViewHistory
        // passes CanUseDrawer and CanViewOthersSession but fails Has(u, "Pos.ManualTransaction").
        bool Has(User u, string key) => u.IsAdmin || Auth().HasPermission(u, key);
        // Entry gate: any of these.
        bool CanUseDrawer(User u) => Has(u, "CashDrawer.Access") || Has(u, "CashDrawer.ManageSettings") || Has(u, "CashDrawer.ViewHistory");
        // The "view others" abilities.
        bool CanViewOthersSession(User u) => Has(u, "CashDrawer.ViewHistory") || Has(u, "CashDrawer.ManageSettings");
        // Returns the shift's user id, or null when no shift has that id. A null never equals the
        // caller's id, so for a caller without view-others rights a missing shift is refused
        // before the service is reached.
        async Task<int?> SessionOwnerAsync(int sessionId)
        {
            await using var ctx = await appServices.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync();
            return await ctx.CashDrawerSessions.Where(s => s.Id == sessionId).Select(s => (int?)s.UserId).FirstOrDefaultAsync();
        }
        // A drawer row belongs to its shift's owner; an invoice or payment to the user who made it.
        async Task<int?> TransactionOwnerAsync(int id, string type)
        {
            // Each lookup opens its own context and disposes it before the service call. The type
            // string must match exactly; any other value yields null and so a refusal for callers
            // without view-others rights.
            await using var ctx = await appServices.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync();
            return type switch
            {
                "CashDrawerTransaction" => await ctx.CashDrawerTransactions.Where(t => t.Id == id).Select(t => (int?)t.CashDrawerSession!.UserId).FirstOrDefaultAsync(),
                "Invoice" => await ctx.Invoices.Where(i => i.Id == id).Select(i => (int?)i.UserId).FirstOrDefaultAsync(),
                "DebtPayment" => await ctx.DebtPayments.Where(p => p.Id == id).Select(p => (int?)p.UserId).FirstOrDefaultAsync(),
                "SupplierPayment" => await ctx.SupplierPayments.Where(p => p.Id == id).Select(p => (int?)p.UserId).FirstOrDefaultAsync(),
                _ => null
            };
        }

        var group = app.MapGroup("/api/cash-drawer");

        group.MapPost("/start-session", async (StartSessionRequest r) =>
        {
            var me = Me();
            // A missing caller and a caller with no drawer permission get the same 403.
            if (me is null || !CanUseDrawer(me)) return Denied("Not allowed to open a cash drawer shift.");
            // A shift can only be opened for the caller themselves (an admin may open one
            // for anyone) - never for someone else.
            if (r.UserId != me.Id && !me.IsAdmin) return Denied("A shift can only be opened for yourself.");
            var session = await Svc().StartSessionAsync(r.OpeningBalance, r.UserId, r.Notes);
            return Results.Ok(session);
        });

        group.MapPost("/end-session", async (EndSessionRequest r) =>
        {
            var me = Me();
            if (me is null || !CanUseDrawer(me)) return Denied("Not allowed to close a cash drawer shift.");
            // Callers with ViewHistory, ManageSettings or admin may close any shift. Because &&
            // short-circuits, the owner query runs only for the other callers, and they may close
            // only their own shift.
            if (!CanViewOthersSession(me) && await SessionOwnerAsync(r.SessionId) != me.Id)
                return Denied("A shift can only be closed by its owner.");
            await Svc().EndSessionAsync(r.SessionId, r.ActualBalance, r.Notes);
            return Results.Ok();
        });

        // The body is validated before permissions. A type other than CashIn or CashOut, or a
        // non-positive amount, throws before the caller is looked up, so such requests fail the
        // same way for every caller.
        group.MapPost("/record-transaction", async (RecordTransactionRequest r) =>
        {
            // Only manual cash-in/cash-out go through this path - the other
            // CashDrawerTransactionType values are created automatically as a side effect
            // of their real originating action.
            if (r.Type is not (CashDrawerTransactionType.CashIn or CashDrawerTransactionType.CashOut))
                throw JalneVik.Application.Services.UserErrors.WithText(new ArgumentException("Only manual cash-in/cash-out transactions may be recorded directly; other transaction types are created automatically by their real originating action."), "CashErr_ManualOnly");
            // Example: Amount 0 or -5 throws with the key CashErr_Amount, while 0.01 passes on to
            // the permission checks.
            if (r.Amount <= 0) throw JalneVik.Application.Services.UserErrors.WithText(new ArgumentException("Amount must be greater than zero."), "CashErr_Amount");
            var me = Me();
            // The right needed here is Pos.ManualTransaction, not the drawer entry gate, so a user
            // holding only CashDrawer.Access is refused.
            if (me is null || !Has(me, "Pos.ManualTransaction")) return Denied("Not allowed to record manual cash drawer transactions.");
            // These writes go to the caller's own shift - never another user's.
            if (!CanViewOthersSession(me) && await SessionOwnerAsync(r.SessionId) != me.Id)
                return Denied("A manual transaction can only be recorded in your own shift.");
            // Only the session, amount, type and reason reach the service; the body's optional
            // link ids are not passed on.
            await Svc().RecordTransactionAsync(r.SessionId, r.Amount, r.Type, r.Reason);
            return Results.Ok();
        });

        group.MapGet("/current-session/{userId:int}", async (int userId) =>
        {
            var me = Me();
            // Reading one's own user id needs no drawer permission at all. Reading another id
            // needs ViewHistory, ManageSettings or admin.
            if (me is null || (userId != me.Id && !CanViewOthersSession(me))) return Denied("Not allowed to read another user's shift.");
            var s = await Svc().GetCurrentSessionAsync(userId);
            return s is null ? Results.NotFound() : Results.Ok(s);
        });

        group.MapGet("/has-open-session/{userId:int}", async (int userId) =>
        {
            var me = Me();
            // The same rule applies as for current-session, but the answer is a plain boolean and
            // never a 404.
            if (me is null || (userId != me.Id && !CanViewOthersSession(me))) return Denied("Not allowed to read another user's shift.");
            return Results.Ok(await Svc().HasOpenSessionAsync(userId));
        });

        group.MapGet("/{sessionId:int}/summary", async (int sessionId) =>
        {
            var me = Me();
            // The owner query runs only for a non-null caller without view-others rights; for a
            // missing shift it yields null, which leads to the refusal.
            if (me is null || (!CanViewOthersSession(me) && await SessionOwnerAsync(sessionId) != me.Id)) return Denied("Not allowed to read this shift.");
            var summary = await Svc().GetSessionSummaryAsync(sessionId);
            return Results.Ok(summary);
        });

        group.MapGet("/{sessionId:int}/details", async (int sessionId) =>
        {
            var me = Me();
            if (me is null || (!CanViewOthersSession(me) && await SessionOwnerAsync(sessionId) != me.Id)) return Denied("Not allowed to read this shift.");
            var details = await Svc().GetSessionDetailsAsync(sessionId);
            return Results.Ok(details);
        });

        group.MapGet("/history", async (int? userId) =>
        {
            var me = Me();
            if (me is null || !CanUseDrawer(me)) return Denied("Not allowed to read the cash drawer history.");
            // Without the history permission, only the caller's own shifts are visible,
            // regardless of which userId the request asked for.
            if (!Has(me, "CashDrawer.ViewHistory")) userId = me.Id;
            // userId may be null here. A caller with ViewHistory has the query's value passed on
            // as given, null included.
            var sessions = await Svc().GetSessionHistoryAsync(userId);
            return Results.Ok(sessions);
        });

        group.MapGet("/transaction-details/{id:int}", async (int id, string type) =>
        {
            var me = Me();
            if (me is null || !CanUseDrawer(me)) return Denied("Not allowed to read cash drawer transactions.");
            // The same type string is later handed to the service, so the ownership lookup and the
            // returned details come from the same kind of record.
            if (!CanViewOthersSession(me) && await TransactionOwnerAsync(id, type) != me.Id) return Denied("Not allowed to read another user's shift.");
            // A record the service cannot find answers 404, and only after the owner check has
            // passed.
            var details = await Svc().GetTransactionDetailsAsync(id, type);
            return details is null ? Results.NotFound() : Results.Ok(details);
        });
    }
}

/// <summary>
/// UserId names whose shift is opened; it must equal the caller's id unless the caller is an admin.
/// </summary>
internal record StartSessionRequest(decimal OpeningBalance, int UserId, string? Notes);
internal record EndSessionRequest(int SessionId, decimal ActualBalance, string? Notes);
/// <summary>
/// The record-transaction route reads only SessionId, Amount, Type and Reason from this body.
/// </summary>
internal record RecordTransactionRequest(int SessionId, decimal Amount, CashDrawerTransactionType Type, string? Reason,
    int? PurchaseOrderId = null, int? SupplierPaymentId = null, int? InvoiceId = null,
    int? DebtPaymentId = null, int? InvoiceReturnId = null);
