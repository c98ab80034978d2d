/*
 * Opens a cash drawer session for a user. It reads a feature switch, refuses if an open session
 * already exists, inserts the new session and then writes an audit entry. Each call works in its
 * own context created from the factory and disposed when the method ends.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

public partial class CashDrawerService : ICashDrawerService
{
    public async Task<CashDrawerSession> OpenDrawerAsync(int userId, decimal openingBalance, string? notes)
    {
        var settings = await settingsService.GetSettingAsync<bool>("Features.Enabled", true);
        if (!settings) 
            throw UserErrors.WithText(new InvalidOperationException("Feature disabled"), "This feature is currently disabled.");
        using var context = await dbContextFactory.CreateDbContextAsync();

        CashDrawerSession? activeSession;
        var mockEnabled = await settingsService.GetSettingAsync<bool>("System.EnableMockData", false);
        // With mock data enabled, any user's open session blocks opening. Otherwise only this
        // user's own open session does.
        if (mockEnabled)
        {
            activeSession = await context.CashDrawerSessions
                .FirstOrDefaultAsync(s => s.ClosedAt == null);
        }
        else
        {
            activeSession = await context.CashDrawerSessions
                .FirstOrDefaultAsync(s => s.UserId == userId && s.ClosedAt == null);
        }
        if (activeSession != null)
            throw UserErrors.WithText(new InvalidOperationException("Active drawer exists"), 
                "You already have an active drawer session. Please close it first.");

        var session = new CashDrawerSession
        {
            UserId = userId,
            OpenedAt = DateTime.UtcNow,
            OpeningBalance = openingBalance,
            Notes = notes
        };

        context.CashDrawerSessions.Add(session);
        await context.SaveChangesAsync();

        // The audit entry is written only after the save and carries the saved session's Id. Its
        // message embeds the opening balance with two decimals and appends the notes only when
        // they are non-empty.
        await auditService.LogAsync(AuditActionType.DrawerOpened, "نظام الصندوق", session.Id.ToString(), authService.CurrentUser?.FullName ?? "Unknown", null, 
            $"فتح وردية جديدة برصيد افتتاحي {openingBalance:F2}" + (string.IsNullOrEmpty(notes) ? "" : " - ملاحظات: " + notes));
        return session;
    }
}
