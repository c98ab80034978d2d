/*
 * Exposes the cash-drawer HTTP API under /api/cash-drawer, gating each call on the current user
 * before handing the work to ICashDrawerService. Each handler resolves its services from the
 * provider passed to Map, reads auth.CurrentUser, and answers with a localized 403 JSON body when
 * a check fails. The permission helpers build on each other: HasPermission lets admins through,
 * HasDrawerAccess and CanViewHistory combine permission keys, and the ownership helpers fall back
 * to database lookups of who owns a session or transaction when the caller cannot view history.
 * The request records at the end carry the POST bodies.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Server;

internal static class CashDrawerEndpoints
{
    /// <summary>
    /// Returns the message as a JSON object with an error field and status 403, so clients receive
    /// readable text instead of an empty forbidden response.
    /// </summary>
    private static IResult Denied(string message) => Results.Json(new { error = message }, statusCode: StatusCodes.Status403Forbidden);
    /// <summary>
    /// The key is turned into display text through IStringLocalizer, which is resolved on every
    /// call.
    /// </summary>
    private static IResult DeniedText(IServiceProvider appServices, string key) => Denied(appServices.GetRequiredService<IStringLocalizer>().Get(key));

    /// <summary>
    /// Handlers take their services from appServices on each call rather than as handler
    /// parameters, so only route, query or body values are bound from the request.
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/cash-drawer");

        // POST /api/cash-drawer/start-session
        group.MapPost("/start-session", async (StartSessionRequest r) => {
            var cashDrawerService = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meS = auth.CurrentUser;
            // A caller with no current user, or with none of the three drawer capabilities, is
            // rejected before ownership is considered.
            if (meS is null || !HasDrawerAccess(auth, meS))
                return DeniedText(appServices, "CashErr_NoOpenPermission");
            // Only an admin may open a drawer for another user.
            if (r.UserId != meS.Id && !meS.IsAdmin)
                return DeniedText(appServices, "CashErr_OpenForSelfOnly");
            // The body's UserId picks whose session is opened; for a non-admin it is the caller's
            // own Id once the check above has passed.
            var session = await cashDrawerService.StartSessionAsync(r.OpeningBalance, r.UserId, r.Notes);
            return Results.Ok(session);
        });

        // POST /api/cash-drawer/end-session
        group.MapPost("/end-session", async (EndSessionRequest r) => {
            var cashDrawerService = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meE = auth.CurrentUser;
            if (meE is null || !HasDrawerAccess(auth, meE))
                return DeniedText(appServices, "CashErr_NoClosePermission");
            // Closing needs drawer access plus ownership, history rights or the shared-drawer
            // case, so a non-owner can close another user's session only while it is open and
            // sharing is on.
            if (!await IsOwnSessionOrHistoryAsync(appServices, meE, r.SessionId))
                return DeniedText(appServices, "CashErr_NotYourShiftClose");
            await cashDrawerService.EndSessionAsync(r.SessionId, r.ActualBalance, r.Notes);
            return Results.Ok();
        });

        // POST /api/cash-drawer/record-transaction
        group.MapPost("/record-transaction", async (RecordTransactionRequest r) => {
            var cashDrawerService = appServices.GetRequiredService<ICashDrawerService>();
            // Only the two manual movements go through here; other transaction
            // types are recorded by their own flows.
            if (r.Type is not (CashDrawerTransactionType.ManualIn or CashDrawerTransactionType.ManualOut))
                throw Application.Services.UserErrors.WithText<ArgumentException>(new ArgumentException("Only manual cash-in/cash-out transactions may be recorded directly; other transaction types are created automatically by their real originating action."), "CashErr_ManualOnly");
            // Zero and negative amounts are refused; the direction of the movement comes from
            // Type, ManualIn or ManualOut, not from the sign.
            if (r.Amount <= 0)
                throw Application.Services.UserErrors.WithText<ArgumentException>(new ArgumentException("Amount must be greater than zero."), "CashErr_Amount");
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meT = auth.CurrentUser;
            // Manual movements are gated by Pos.ManualTransaction rather than by drawer access;
            // admins still pass through HasPermission.
            if (meT is null || !HasPermission(auth, meT, "Pos.ManualTransaction"))
                return DeniedText(appServices, "CashErr_NoManualPermission");
            if (!await IsOwnSessionOrHistoryAsync(appServices, meT, r.SessionId))
                return DeniedText(appServices, "CashErr_NotYourShiftManual");
            await cashDrawerService.RecordTransactionAsync(r.SessionId, r.Amount, r.Type, r.Reason);
            return Results.Ok();
        });

        // GET /api/cash-drawer/current-session/{userId}
        group.MapGet("/current-session/{userId:int}", async (int userId) => {
            var cashDrawerService = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meC = auth.CurrentUser;
            // Own session always readable; someone else's requires the HISTORY
            // permission (or admin).
            if (meC is null || (userId != meC.Id && !CanViewHistory(auth, meC)))
                return DeniedText(appServices, "CashErr_NotYourShiftRead");
            var session = await cashDrawerService.GetCurrentSessionAsync(userId);
            // A user with no open session gets 404 rather than an empty 200.
            return session == null ? Results.NotFound() : Results.Ok(session);
        });

        // GET /api/cash-drawer/has-open-session/{userId}
        group.MapGet("/has-open-session/{userId:int}", async (int userId) => {
            var cashDrawerService = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meH = auth.CurrentUser;
            if (meH is null || (userId != meH.Id && !CanViewHistory(auth, meH)))
                return DeniedText(appServices, "CashErr_NotYourShiftRead");
            // The answer is a bare boolean, so a missing session shows up as false instead of 404.
            var hasSession = await cashDrawerService.HasOpenSessionAsync(userId);
            return Results.Ok(hasSession);
        });

        // GET /api/cash-drawer/{sessionId}/summary
        group.MapGet("/{sessionId:int}/summary", async (int sessionId) => {
            var cashDrawerService = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meU = auth.CurrentUser;
            // The null check comes first so IsOwnSessionOrHistoryAsync never receives a null user.
            if (meU is null || !await IsOwnSessionOrHistoryAsync(appServices, meU, sessionId))
                return DeniedText(appServices, "CashErr_NotYourShiftRead");
            var summary = await cashDrawerService.GetSessionSummaryAsync(sessionId);
            return Results.Ok(summary);
        });

        // GET /api/cash-drawer/{sessionId}/details
        group.MapGet("/{sessionId:int}/details", async (int sessionId) => {
            var cashDrawerService = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meD = auth.CurrentUser;
            if (meD is null || !await IsOwnSessionOrHistoryAsync(appServices, meD, sessionId))
                return DeniedText(appServices, "CashErr_NotYourShiftRead");
            var details = await cashDrawerService.GetSessionDetailsAsync(sessionId);
            return Results.Ok(details);
        });

        // GET /api/cash-drawer/history
        // Callers without the HISTORY permission only ever get their own history.
        group.MapGet("/history", async (int? userId) => {
            var cashDrawerService = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meH = auth.CurrentUser;
            if (meH is null || !HasDrawerAccess(auth, meH))
                return DeniedText(appServices, "CashErr_NoHistoryPermission");
            // Only ViewHistory is tested here, so a caller holding just ManageSettings is narrowed
            // to their own history even though CanViewHistory would let them through elsewhere; a
            // privileged caller's null userId is passed on unchanged.
            if (!HasPermission(auth, meH, "CashDrawer.ViewHistory"))
                userId = meH.Id;
            var history = await cashDrawerService.GetSessionHistoryAsync(userId);
            return Results.Ok(history);
        });

        // GET /api/cash-drawer/transaction-details/{id}
        group.MapGet("/transaction-details/{id:int}", async (int id, string type) => {
            var cashDrawerService = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meT = auth.CurrentUser;
            if (meT is null || !HasDrawerAccess(auth, meT))
                return DeniedText(appServices, "CashErr_NoTransactionsPermission");
            // The type string from the query decides which table the owner is looked up in.
            if (!await IsOwnTransactionOrHistoryAsync(appServices, meT, id, type))
                return DeniedText(appServices, "CashErr_NotYourShiftRead");
            var details = await cashDrawerService.GetTransactionDetailsAsync(id, type);
            return details == null ? Results.NotFound() : Results.Ok(details);
        });
    }

    // Admins pass every permission check.
    private static bool HasPermission(IAuthService auth, User u, string key)
        => u.IsAdmin || auth.HasPermission(u, key);
    /// <summary>Drawer access = any of the cash drawer capabilities.</summary>
    private static bool HasDrawerAccess(IAuthService auth, User u)
        => HasPermission(auth, u, "CashDrawer.Access")
           || HasPermission(auth, u, "CashDrawer.ManageSettings")
           || HasPermission(auth, u, "CashDrawer.ViewHistory");
    /// <summary>
    /// CashDrawer.Access is not part of this check, so a user holding only Access can read only
    /// their own data.
    /// </summary>
    private static bool CanViewHistory(IAuthService auth, User u)
        => u.IsAdmin
           || auth.HasPermission(u, "CashDrawer.ViewHistory")
           || auth.HasPermission(u, "CashDrawer.ManageSettings");
    /// <summary>
    /// History rights short-circuit before any database work; otherwise a fresh context from the
    /// factory reads just the session's UserId and ClosedAt and is disposed when the method
    /// returns.
    /// </summary>
    private static async Task<bool> IsOwnSessionOrHistoryAsync(IServiceProvider sp, User me, int sessionId)
    {
        if (CanViewHistory(sp.GetRequiredService<IAuthService>(), me)) return true;
        await using var db = await sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync();
        var owner = await db.CashDrawerSessions
            .Where(s => s.Id == sessionId)
            .Select(s => new { s.UserId, s.ClosedAt })
            .FirstOrDefaultAsync();
        // An unknown session id counts as not owned, so callers answer 403 rather than 404.
        if (owner is null) return false;
        if (owner.UserId == me.Id) return true; // own (open OR closed) shift
        // Someone ELSE's session: only when the shared-drawer mode is on AND
        // the session is still OPEN.
        if (owner.ClosedAt is not null) return false;
        var settings = sp.GetRequiredService<ISettingsService>();
        // The setting defaults to false, so another user's open shift is reachable only when
        // CashDrawer.IsShared is set true. Example: user 7 owns open session 12; user 9 without
        // history rights may use it only with sharing on, and once ClosedAt is set, user 9 is
        // refused either way.
        return await settings.GetSettingAsync<bool>("CashDrawer.IsShared", false);
    }
    // A drawer row is read as its shift is; an invoice or payment by the user who made it.
    private static async Task<bool> IsOwnTransactionOrHistoryAsync(IServiceProvider sp, User me, int id, string type)
    {
        if (CanViewHistory(sp.GetRequiredService<IAuthService>(), me)) return true;
        await using var db = await sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync();
        if (type == "CashDrawerTransaction")
        {
            // The row's session is then judged by the same shift rules, so a drawer transaction is
            // readable exactly when its session is.
            var sessionId = await db.CashDrawerTransactions.Where(t => t.Id == id).Select(t => t.CashDrawerSessionId).FirstOrDefaultAsync();
            return sessionId is int s && await IsOwnSessionOrHistoryAsync(sp, me, s);
        }
        // The int? projection gives null for a missing row, and any other type string also yields
        // null; null never equals me.Id, so both end up denied.
        var userId = type switch
        {
            "Invoice" => await db.Invoices.Where(i => i.Id == id).Select(i => (int?)i.UserId).FirstOrDefaultAsync(),
            "DebtPayment" => await db.DebtPayments.Where(p => p.Id == id).Select(p => (int?)p.UserId).FirstOrDefaultAsync(),
            "SupplierPayment" => await db.SupplierPayments.Where(p => p.Id == id).Select(p => (int?)p.UserId).FirstOrDefaultAsync(),
            _ => null
        };
        return userId == me.Id;
    }
}

/// <summary>
/// These records bind from the JSON request body of the POST endpoints.
/// </summary>
internal record StartSessionRequest(decimal OpeningBalance, int UserId, string? Notes);
internal record EndSessionRequest(int SessionId, decimal ActualBalance, string? Notes);
/// <summary>
/// The trailing link ids default to null, so a body may leave them out.
/// </summary>
internal record RecordTransactionRequest(int SessionId, decimal Amount, CashDrawerTransactionType Type, string? Reason,
    int? PurchaseOrderId = null, int? SupplierPaymentId = null, int? InvoiceId = null,
    int? DebtPaymentId = null, int? InvoiceReturnId = null);
