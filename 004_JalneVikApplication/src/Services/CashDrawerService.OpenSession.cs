/*
 * Opens a cash drawer session. It refuses when the drawer feature is switched off or when a
 * conflicting session is still open (ClosedAt null), then saves the new session and writes an
 * audit entry.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Errors;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Text;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class CashDrawerService : ICashDrawerService
{
    public async Task<CashDrawerSession> OpenSessionAsync(int userId, decimal openingBalance, string? notes)
    {
        // The default passed is true, so the feature counts as enabled when the setting is absent.
        var isEnabled = await _settingsService.GetSettingAsync<bool>(SettingKeys.CashDrawerEnabled, true);
        if (!isEnabled)
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException(ErrorMessages.CashDrawerFeatureDisabled), ErrorCodes.CashDrawerFeatureDisabled);

        using var context = await _contextFactory.CreateDbContextAsync();

        var isStrict = await _settingsService.GetSettingAsync<bool>(SettingKeys.CashDrawerUserAssigned, false);
        CashDrawerSession? existingForUser;
        // With the setting on, an open session by any user blocks opening. With it off, which is
        // the default, only the same user's open session blocks it.
        if (isStrict)
            existingForUser = await context.CashDrawerSessions
                .FirstOrDefaultAsync(d => d.ClosedAt == null);
        else
            existingForUser = await context.CashDrawerSessions
                .FirstOrDefaultAsync(d => d.UserId == userId && d.ClosedAt == null);

        if (existingForUser != null)
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException(ErrorMessages.CashDrawerAlreadyOpen), ErrorCodes.CashDrawerAlreadyOpen);

        var session = new CashDrawerSession
        {
            UserId = userId,
            OpenedAt = DateTime.UtcNow,
            OpeningBalance = openingBalance,
            Notes = notes
        };

        context.CashDrawerSessions.Add(session);
        await context.SaveChangesAsync();

        // Logging comes after the save so the entry uses the stored session's Id. The notes part
        // is appended only when notes is neither null nor empty.
        await _auditService.LogAsync(
            AuditActionType.CashDrawerOpen,
            EntityNames.CashDrawerSession,
            session.Id.ToString(),
            _currentUser.Get(UserFields.Username, UserFields.Anonymous),
            null,
            LogReportStrings.OpeningBalancePrefix + openingBalance.ToString(LogFormatStrings.AmountFormat)
                + (string.IsNullOrEmpty(notes) ? "" : LogReportStrings.NotesPrefix + notes));

        return session;
    }
}
