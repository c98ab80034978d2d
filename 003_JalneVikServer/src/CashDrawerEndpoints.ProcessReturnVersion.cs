/*
 * Maps the /api/cash-drawer routes for shifts, manual cash-in/cash-out, product returns and
 * transaction details. Each handler reads the caller from IAuthService and refuses with a 403
 * whose message comes from IStringLocalizer; only then does it call the service. The private
 * helpers at the bottom hold the rules. HasPermission lets admins through and HasDrawerAccess is
 * the entry gate. CanViewHistory is the view-others gate, and the two ownership checks read owners
 * from a fresh database context. Those checks also apply a shared-drawer setting that opens other
 * users' still-open shifts.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Server;

/// <summary>
/// Minimal-API endpoints for cash-drawer sessions, mapped as a group under
/// /api/cash-drawer. Every endpoint checks the caller's rights first, then is a
/// pass-through to <see cref="ICashDrawerService"/>, resolved from the
/// application's service provider on each call.
/// </summary>
internal static class CashDrawerEndpoints
{
    /// <summary>
    /// Refusals are a 403 with a JSON body {error: message}, while a malformed manual transaction
    /// throws instead.
    /// </summary>
    private static IResult Denied(string message) => Results.Json(new { error = message }, statusCode: StatusCodes.Status403Forbidden);
    /// <summary>
    /// The key is turned into text through IStringLocalizer on each refusal, and that text is what
    /// the client receives.
    /// </summary>
    private static IResult DeniedText(IServiceProvider appServices, string key) => Denied(appServices.GetRequiredService<IStringLocalizer>().Get(key));

    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var g = app.MapGroup("/api/cash-drawer");

        g.MapPost("/start-session", async (StartSessionRequest r) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meS = auth.CurrentUser;
            // A missing caller and a caller without any drawer permission share one message key.
            if (meS is null || !HasDrawerAccess(auth, meS))
                return DeniedText(appServices, "CashErr_NoOpenPermission");
            // Only an admin may open a drawer for another user.
            if (r.UserId != meS.Id && !meS.IsAdmin)
                return DeniedText(appServices, "CashErr_OpenForSelfOnly");
            // By this point UserId is the caller's own id unless the caller is an admin.
            var session = await service.StartSessionAsync(r.OpeningBalance, r.UserId, r.Notes);
            return Results.Ok(session);
        });

        g.MapPost("/end-session", async (EndSessionRequest r) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meE = auth.CurrentUser;
            if (meE is null || !HasDrawerAccess(auth, meE))
                return DeniedText(appServices, "CashErr_NoClosePermission");
            // Besides owners, this check lets ViewHistory, ManageSettings and admin callers
            // through. It also admits anyone to another user's still-open shift when
            // CashDrawer.IsShared is true.
            if (!await IsOwnSessionOrHistoryAsync(appServices, meE, r.SessionId))
                return DeniedText(appServices, "CashErr_NotYourShiftClose");
            await service.EndSessionAsync(r.SessionId, r.ActualBalance, r.Notes);
            return Results.Ok();
        });

        // Only manual cash-in/cash-out is accepted here, so every optional
        // link of the service's signature is passed as null.
        g.MapPost("/record-transaction", async (RecordTransactionRequest r) =>
        {
            // Validation comes before the permission check, so a wrong type or an amount of zero
            // or less throws ArgumentException for every caller, signed in or not.
            if (r.Type != CashDrawerTransactionType.CashIn &&
                r.Type != CashDrawerTransactionType.CashOut)
                throw new ArgumentException("Only manual cash-in/cash-out transactions may be recorded directly; other transaction types are created automatically by their real originating action.");
            // Example: Amount 0 throws, while 0.01 passes on to the checks below.
            if (r.Amount <= 0) throw new ArgumentException("Amount must be greater than zero.");
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meT = auth.CurrentUser;
            // The right needed is Pos.ManualTransaction rather than drawer access, so a user
            // holding only CashDrawer.Access is refused.
            if (meT is null || !HasPermission(auth, meT, "Pos.ManualTransaction"))
                return DeniedText(appServices, "CashErr_NoManualPermission");
            // In shared-drawer mode this lets a cashier record into a colleague's open shift, but
            // never into that colleague's closed shift.
            if (!await IsOwnSessionOrHistoryAsync(appServices, meT, r.SessionId))
                return DeniedText(appServices, "CashErr_NotYourShiftManual");
            var service = appServices.GetRequiredService<ICashDrawerService>();
            await service.RecordTransactionAsync(
                r.SessionId, r.Amount, r.Type, r.Reason,
                null, null, null, null, null);
            return Results.Ok();
        });

        g.MapGet("/current-session/{userId:int}", async (int userId) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meC = auth.CurrentUser;
            // Own session always readable; someone else's requires the HISTORY
            // permission (or admin).
            if (meC is null || (userId != meC.Id && !CanViewHistory(auth, meC)))
                return DeniedText(appServices, "CashErr_NotYourShiftRead");
            // A user with no current shift gets 404.
            var session = await service.GetCurrentSessionAsync(userId);
            return session is null ? Results.NotFound() : Results.Ok(session);
        });

        // Cheap existence check only.
        g.MapGet("/has-open-session/{userId:int}", async (int userId) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meH = auth.CurrentUser;
            if (meH is null || (userId != meH.Id && !CanViewHistory(auth, meH)))
                return DeniedText(appServices, "CashErr_NotYourShiftRead");
            // Unlike current-session, the answer is always 200 with a boolean, even when the user
            // has no shift.
            var hasOpen = await service.HasOpenSessionAsync(userId);
            return Results.Ok(hasOpen);
        });

        g.MapGet("/{sessionId:int}/summary", async (int sessionId) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meU = auth.CurrentUser;
            // The summary and details routes skip the drawer-access gate and rely only on the
            // ownership rule, which admins and history viewers pass at once.
            if (meU is null || !await IsOwnSessionOrHistoryAsync(appServices, meU, sessionId))
                return DeniedText(appServices, "CashErr_NotYourShiftRead");
            var summary = await service.GetSessionSummaryAsync(sessionId);
            return Results.Ok(summary);
        });

        g.MapGet("/{sessionId:int}/details", async (int sessionId) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meD = auth.CurrentUser;
            if (meD is null || !await IsOwnSessionOrHistoryAsync(appServices, meD, sessionId))
                return DeniedText(appServices, "CashErr_NotYourShiftRead");
            var details = await service.GetSessionDetailsAsync(sessionId);
            return Results.Ok(details);
        });

        g.MapGet("/history", async (int? userId) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meH = auth.CurrentUser;
            // userId may be null; a caller holding CashDrawer.ViewHistory has it passed on as
            // given.
            if (meH is null || !HasDrawerAccess(auth, meH))
                return DeniedText(appServices, "CashErr_NoHistoryPermission");
            // Callers without the HISTORY permission only ever get their own history.
            if (!HasPermission(auth, meH, "CashDrawer.ViewHistory"))
                userId = meH.Id;
            var history = await service.GetSessionHistoryAsync(userId);
            return Results.Ok(history);
        });

        g.MapPost("/process-return", async (ProcessReturnRequest r) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            // Example: a SessionId of 0 or less skips the shift check, so only Pos.Return is
            // needed. A SessionId of 7 also needs shift 7 to pass the ownership rule.
            User? meR = auth.CurrentUser;
            // A return takes the return right and goes to the caller's own shift (none
            // when the drawer is off).
            if (meR is null || !HasPermission(auth, meR, "Pos.Return")
                || (r.SessionId > 0 && !await IsOwnSessionOrHistoryAsync(appServices, meR, r.SessionId)))
                return DeniedText(appServices, "Permission_Denied");
            // Product, quantity, amount and reason are passed on without checks here; any
            // validation of them happens inside the service.
            await service.ProcessReturnAsync(r.SessionId, r.ProductId, r.Quantity, r.ReturnAmount, r.Reason);
            return Results.Ok();
        });

        g.MapGet("/transaction-details/{id:int}", async (int id, string type) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var auth = appServices.GetRequiredService<IAuthService>();
            User? meT = auth.CurrentUser;
            if (meT is null || !HasDrawerAccess(auth, meT))
                return DeniedText(appServices, "CashErr_NoTransactionsPermission");
            // The type string chooses the ownership lookup and is then passed unchanged to the
            // service.
            if (!await IsOwnTransactionOrHistoryAsync(appServices, meT, id, type))
                return DeniedText(appServices, "CashErr_NotYourShiftRead");
            var details = await service.GetTransactionDetailsAsync(id, type);
            return details is null ? Results.NotFound() : Results.Ok(details);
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
    /// This is the view-others gate used by both ownership checks. It gives the same outcome as
    /// HasPermission over ViewHistory or ManageSettings, but calls IAuthService directly.
    /// </summary>
    private static bool CanViewHistory(IAuthService auth, User u)
        => u.IsAdmin
           || auth.HasPermission(u, "CashDrawer.ViewHistory")
           || auth.HasPermission(u, "CashDrawer.ManageSettings");
    /// <summary>
    /// Decides whether me may act on sessionId. View-others callers pass at once, then the shift's
    /// owner, then anyone when the shift belongs to someone else, is still open and shared mode is
    /// on. Example: shift 7 is owned by user 3 and still open, the caller is user 5, and IsShared
    /// is true, which gives true. The same shift once ClosedAt is set gives false.
    /// </summary>
    private static async Task<bool> IsOwnSessionOrHistoryAsync(IServiceProvider sp, User me, int sessionId)
    {
        if (CanViewHistory(sp.GetRequiredService<IAuthService>(), me)) return true;
        // The context is created only after the permission check fails, and it is disposed when
        // the method returns.
        await using var db = await sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync();
        var owner = await db.CashDrawerSessions
            .Where(s => s.Id == sessionId)
            .Select(s => new { s.UserId, s.ClosedAt })
            .FirstOrDefaultAsync();
        // No shift has that id, so the caller is refused whatever the settings say.
        if (owner is null) return false;
        if (owner.UserId == me.Id) return true; // own (open OR closed) shift
        // Someone ELSE's session: only when the shared-drawer mode is on AND
        // the session is still OPEN.
        if (owner.ClosedAt is not null) return false;
        var settings = sp.GetRequiredService<ISettingsService>();
        // false is passed as the default value for the CashDrawer.IsShared key.
        return await settings.GetSettingAsync<bool>("CashDrawer.IsShared", false);
    }
    // A drawer row is read as its shift is; an invoice or payment by the user who made it.
    private static async Task<bool> IsOwnTransactionOrHistoryAsync(IServiceProvider sp, User me, int id, string type)
    {
        // Admins and history viewers may read any record of any type.
        if (CanViewHistory(sp.GetRequiredService<IAuthService>(), me)) return true;
        await using var db = await sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync();
        if (type == "CashDrawerTransaction")
        {
            var sessionId = await db.CashDrawerTransactions.Where(t => t.Id == id).Select(t => t.CashDrawerSessionId).FirstOrDefaultAsync();
            // A drawer row follows its shift's rule, shared mode included.
            return sessionId is int s && await IsOwnSessionOrHistoryAsync(sp, me, s);
        }
        // Invoices and payments have no shared-mode exception, so only their creator passes. Any
        // other type string gives null.
        var userId = type switch
        {
            "Invoice" => await db.Invoices.Where(i => i.Id == id).Select(i => (int?)i.UserId).FirstOrDefaultAsync(),
            "DebtPayment" => await db.DebtPayments.Where(p => p.Id == id).Select(p => (int?)p.UserId).FirstOrDefaultAsync(),
            "SupplierPayment" => await db.SupplierPayments.Where(p => p.Id == id).Select(p => (int?)p.UserId).FirstOrDefaultAsync(),
            _ => null
        };
        // A null userId never equals me.Id, so unknown types and missing records return false.
        return userId == me.Id;
    }
}

// Request bodies.

/// <summary>Body for POST /api/cash-drawer/start-session.</summary>
file record StartSessionRequest(decimal OpeningBalance, int UserId, string? Notes);

/// <summary>Body for POST /api/cash-drawer/end-session.</summary>
file record EndSessionRequest(int SessionId, decimal ActualBalance, string? Notes);

/// <summary>
/// Body for POST /api/cash-drawer/record-transaction. Every optional link
/// defaults to null.
/// </summary>
file record RecordTransactionRequest(
    int SessionId,
    decimal Amount,
    CashDrawerTransactionType Type,
    string? Reason,
    int? PurchaseOrderId = null,
    int? SupplierPaymentId = null,
    int? InvoiceId = null,
    int? DebtPaymentId = null,
    int? InvoiceReturnId = null);
