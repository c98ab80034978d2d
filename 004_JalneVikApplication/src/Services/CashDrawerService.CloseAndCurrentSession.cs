/*
 * Each public method opens its own short-lived database context, so no tracked state is shared
 * between calls. Closing loads the session with its transactions, rejects a missing or already
 * closed one, and takes the expected balance from the session summary. It then stamps the closure
 * figures and adds a zero-amount closure transaction, saves both in one call, and writes the audit
 * entry only after that save. The lookup method picks either any open session or the given user's
 * open one, depending on a stored setting.
 */
using System;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Services;

public partial class CashDrawerService : ICashDrawerService
{
    // Closing
    public async Task CloseSessionAsync(int sessionId, decimal actualBalance, string? notes = null)
    {
        using var context = await dbContextFactory.CreateDbContextAsync();
        var session = await context.CashDrawerSessions
            .Include(s => s.Transactions)
            .FirstOrDefaultAsync(s => s.Id == sessionId);
        // A missing id and an already closed session both stop the method before anything is
        // changed.
        if (session == null)
            throw UserErrors.WithText<ArgumentException>(new ArgumentException("Session not found", nameof(sessionId)), "CashDrawer.ErrorNoActiveSessionFound");
        if (session.ClosedAt != null)
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException("Session is already closed"), "CashDrawer.ErrorSessionAlreadyClosed");

        var summary = await BuildSessionSummaryAsync(context, session);

        // Update session as closed
        session.ClosedAt = DateTime.UtcNow;
        session.ActualBalance = actualBalance;
        session.ExpectedBalance = summary.ExpectedBalance;
        // Negative means cash is short: counting 95.00 against an expected 100.00 gives -5.00.
        session.Variance = actualBalance - summary.ExpectedBalance;

        if (!string.IsNullOrEmpty(notes))
        {
            // New notes are appended after any earlier ones; with no earlier notes the leading
            // space is trimmed, so "recount" is stored as "recount".
            session.Notes = (session.Notes + " " + notes).Trim();
        }

        // Create closing transaction to link with history
        var user = authService.CurrentUser
            ?? throw new UnauthorizedAccessException(stringLocalizer.Get("CashDrawer.ErrorUserNotAuthenticated"));
        var closingTransaction = new CashDrawerTransaction
        {
            CashDrawerSessionId = session.Id,
            Amount = 0, // Closure itself doesn't move money, but it captures the state
            Type = CashDrawerTransactionType.SessionClosure,
            Reason = "CashDrawer.SessionClosed",
            Date = DateTime.UtcNow,
            UserId = user.Id.ToString(),
            UserName = user.FullName
        };
        context.CashDrawerTransactions.Add(closingTransaction);

        // The session update and the closure transaction are saved together, and a missing
        // signed-in user throws before this, so nothing is written.
        await context.SaveChangesAsync();
        
        var details = $"Expected: {session.ExpectedBalance:N2}, Actual: {actualBalance:N2}, Variance: {session.Variance:N2}";
        await auditService.LogAsync(AuditActionType.CashDrawerClosed, 
            "Cash Drawer Session Closed", 
            session.Id.ToString(),
            user.FullName,
            null,
            details + (string.IsNullOrEmpty(notes)
                ? ""
                : ", Notes: " + notes),
            null);
    }

    public async Task<CashDrawerSession?> GetCurrentSessionAsync(int userId)
    {
        using var context = await dbContextFactory.CreateDbContextAsync();

        // If the setting is absent, it defaults to false, so each user gets a separate drawer.
        var sharedDrawer = await settingsService.GetSettingAsync<bool>("SharedCashDrawer", false);

        if (sharedDrawer)
        {
            // In shared mode the user id is ignored and the first open session found is returned.
            return await context.CashDrawerSessions
                .Include(s => s.Transactions)
                .FirstOrDefaultAsync(s => s.ClosedAt == null);
        }

        return await context.CashDrawerSessions
            .Include(s => s.Transactions)
            .FirstOrDefaultAsync(s => s.UserId == userId && s.ClosedAt == null);
    }
}
