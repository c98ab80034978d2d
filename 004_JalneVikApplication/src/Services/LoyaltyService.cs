/*
 * Every public method opens its own short-lived context from the factory, so no tracked entities
 * are shared between calls. When one method calls another, as eligibility does with the count,
 * settings are read more than once in separate contexts. Settings are read as the first row found,
 * so the store is treated as holding at most one settings row. The latest redemption's timestamp
 * acts as a reset point: recording a redemption moves it forward, and only invoices after it are
 * counted. Only the settings save runs in an explicit transaction; a redemption is stored with a
 * single SaveChanges.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Application.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// Implements the loyalty-program service.
/// All reads use IDbContextFactory to open short-lived contexts.
/// Settings saves are wrapped in an explicit transaction and audited with before/after values.
/// </summary>
public class LoyaltyService : ILoyaltyService
{
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;
    private readonly IAuthService _authService;
    private readonly IStringLocalizer _localizer;

    public LoyaltyService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        IAuditService auditService,
        IAuthService authService,
        IStringLocalizer localizer)
    {
        _localizer = localizer;
        _contextFactory = contextFactory;
        _auditService = auditService;
        _authService = authService;
    }

    /// <inheritdoc/>
    public async Task<LoyaltySettings?> GetSettingsAsync()
    {
        using var ctx = await _contextFactory.CreateDbContextAsync();
        // No ordering is applied, so if there are several rows, whichever the database yields
        // first is returned. Null means no settings exist, and every caller below treats that as a
        // disabled program.
        return await ctx.LoyaltySettings.AsNoTracking().FirstOrDefaultAsync();
    }

    /// <inheritdoc/>
    public async Task<LoyaltySettings> SaveSettingsAsync(LoyaltySettings settings)
    {
        // Validate before persisting
        if (settings.DiscountPercentage < 0 || settings.DiscountPercentage > 100)
            throw UserErrors.WithText(new ArgumentException("Discount percentage must be between 0 and 100."), "LOYALTY_INVALID_PERCENTAGE");
        // Both discount fields are checked whatever IsPercentageDiscount says, so a negative value
        // in the inactive field still blocks the save. The percentage bounds above are inclusive,
        // so 0 and 100 pass.
        if (settings.DiscountAmount < 0)
            throw UserErrors.WithText(new ArgumentException("Discount amount cannot be negative."), "LOYALTY_INVALID_AMOUNT");
        // A count of 0 is allowed. With it, IsCustomerEligibleAsync returns true for every
        // customer while the program is enabled, since any count is at least 0.
        if (settings.RequiredInvoiceCount < 0)
            throw UserErrors.WithText(new ArgumentException("Required invoice count cannot be negative."), "LOYALTY_INVALID_COUNT");
        if (settings.MinimumInvoiceAmount < 0)
            throw UserErrors.WithText(new ArgumentException("Minimum invoice amount cannot be negative."), "LOYALTY_INVALID_MINIMUM");

        // Throws before any database work when no user is signed in.
        var user = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get("AUTH_NOT_AUTHENTICATED"));

        using var ctx = await _contextFactory.CreateDbContextAsync();
        // The read of the current row, the update and SaveChanges share one transaction, so the
        // before-snapshot describes the row that gets overwritten.
        using var tx = await ctx.Database.BeginTransactionAsync();

        var committed = false;
        try
        {
            // Load before-state
            var previous = await ctx.LoyaltySettings.FirstOrDefaultAsync();

            string? beforeJson = null;
            if (previous is not null)
            {
                // The snapshot must be taken before the fields are copied onto previous, or it
                // would show the new values. Only the active discount appears: a percentage of 10
                // gives "10%", while an amount is formatted as currency in the current culture.
                beforeJson = JsonSerializer.Serialize(new
                {
                    Enabled = previous.IsEnabled,
                    RequiredCount = previous.RequiredInvoiceCount,
                    MinAmount = previous.MinimumInvoiceAmount,
                    Discount = previous.IsPercentageDiscount
                        ? $"{previous.DiscountPercentage}%"
                        : $"{previous.DiscountAmount:C}"
                });
            }

            var afterJson = JsonSerializer.Serialize(new
            {
                Enabled = settings.IsEnabled,
                RequiredCount = settings.RequiredInvoiceCount,
                MinAmount = settings.MinimumInvoiceAmount,
                Discount = settings.IsPercentageDiscount
                    ? $"{settings.DiscountPercentage}%"
                    : $"{settings.DiscountAmount:C}"
            });

            // Apply update
            if (previous is null)
            {
                // With no existing row, the caller's own object is added and tracked, and its
                // UpdatedAt is set.
                settings.UpdatedAt = DateTime.UtcNow;
                ctx.LoyaltySettings.Add(settings);
            }
            else
            {
                // Otherwise the tracked row is updated field by field. The caller's object is
                // returned either way, so in this branch its UpdatedAt stays as the caller left
                // it.
                previous.IsEnabled = settings.IsEnabled;
                previous.RequiredInvoiceCount = settings.RequiredInvoiceCount;
                previous.MinimumInvoiceAmount = settings.MinimumInvoiceAmount;
                previous.DiscountPercentage = settings.DiscountPercentage;
                previous.DiscountAmount = settings.DiscountAmount;
                previous.IsPercentageDiscount = settings.IsPercentageDiscount;
                previous.UpdatedAt = DateTime.UtcNow;
            }

            await ctx.SaveChangesAsync();
            await tx.CommitAsync();
            committed = true;

            if (previous is null)
            {
                // The audit entry is written only after commit. A first save has no before state,
                // so only the after snapshot is passed.
                await _auditService.LogAsync(
                    AuditActionType.UpdatedInvoice, "Loyalty", "Loyalty",
                    _localizer.Get("SET_LOYALTY", "Loyalty discount redemption recorded"),
                    newValues: afterJson);
            }
            else
            {
                await _auditService.LogAsync(
                    AuditActionType.UpdatedInvoice, "Loyalty", "Loyalty",
                    _localizer.Get("UPD_LOYALTY", "Loyalty discount redemption recorded"),
                    oldValues: beforeJson, newValues: afterJson);
            }

            return settings;
        }
        catch (Exception ex)
        {
            // Rolls back and rethrows the original exception unchanged.
            if (!committed) await tx.RollbackAsync();
            throw;
        }
    }

    /// <inheritdoc/>
    public async Task<bool> IsCustomerEligibleAsync(int customerId)
    {
        var settings = await GetSettingsAsync();
        if (settings is null || !settings.IsEnabled)
            return false;

        // Example: with RequiredInvoiceCount 5 and four qualifying invoices since the last
        // redemption this returns false; a fifth invoice makes it true.
        var count = await GetEligibleInvoiceCountAsync(customerId);
        return count >= settings.RequiredInvoiceCount;
    }

    /// <inheritdoc/>
    public async Task<int> GetEligibleInvoiceCountAsync(int customerId)
    {
        var settings = await GetSettingsAsync();
        if (settings is null || !settings.IsEnabled)
            return 0;

        using var ctx = await _contextFactory.CreateDbContextAsync();

        // Find the most recent redemption for this customer — only invoices AFTER it count
        var lastRedemption = await ctx.LoyaltyRedemptions
            .AsNoTracking()
            .Where(r => r.CustomerId == customerId)
            .OrderByDescending(r => r.RedeemedAt)
            .FirstOrDefaultAsync();

        // With no redemption yet, DateTime.MinValue lets every invoice date pass. The comparison
        // below is strict, so an invoice dated exactly at RedeemedAt is not counted. Example: with
        // minimum 50, completed invoices not on account of 60, 40 and 70 after the cutoff give 2.
        var cutoff = lastRedemption?.RedeemedAt ?? DateTime.MinValue;

        // Count invoices that qualify under current settings
        return await ctx.Invoices
            .AsNoTracking()
            .Where(i =>
                i.CustomerId == customerId &&
                i.Total >= settings.MinimumInvoiceAmount &&
                i.Date > cutoff &&
                i.Status == InvoiceStatus.Completed &&
                i.PaymentType != PaymentType.Debt)
            .CountAsync();
    }

    /// <inheritdoc/>
    public async Task<(int CurrentCount, int RequiredCount)> GetLoyaltyStatusAsync(int customerId)
    {
        var settings = await GetSettingsAsync();
        if (settings is null || !settings.IsEnabled)
            return (0, 0);

        // A disabled or missing program returns (0, 0), which callers cannot tell apart from
        // enabled settings that require 0.
        var current = await GetEligibleInvoiceCountAsync(customerId);
        return (current, settings.RequiredInvoiceCount);
    }

    /// <inheritdoc/>
    public async Task<(decimal Percentage, decimal Amount)> GetApplicableDiscountAsync(int customerId)
    {
        var eligible = await IsCustomerEligibleAsync(customerId);
        if (!eligible)
            return (0m, 0m);

        // Settings are read again after the eligibility check, and the null check returns no
        // discount if the row is gone by then. The element for the inactive discount type is
        // always 0.
        var settings = await GetSettingsAsync();
        if (settings is null)
            return (0m, 0m);

        return settings.IsPercentageDiscount
            ? (settings.DiscountPercentage, 0m)
            : (0m, settings.DiscountAmount);
    }

    /// <inheritdoc/>
    public async Task<LoyaltyRedemption> RecordRedemptionAsync(int customerId, int invoiceId, decimal discountApplied)
    {
        var user = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get("AUTH_NOT_AUTHENTICATED"));

        using var ctx = await _contextFactory.CreateDbContextAsync();

        // RedeemedAt becomes the new cutoff for GetEligibleInvoiceCountAsync, so only invoices
        // after this moment count toward the next reward. discountApplied is stored as given and
        // not compared with the settings.
        var redemption = new LoyaltyRedemption
        {
            CustomerId = customerId,
            InvoiceId = invoiceId,
            DiscountApplied = discountApplied,
            RedeemedAt = DateTime.UtcNow
        };

        ctx.LoyaltyRedemptions.Add(redemption);
        await ctx.SaveChangesAsync();

        // Logged after the save, so if logging throws, the redemption is already stored.
        await _auditService.LogAsync(
            AuditActionType.CreatedInvoice, "Loyalty", customerId.ToString(),
            _localizer.Get("REDEMPTION_RECORDED", "Loyalty discount redemption recorded"),
            newValues: $"Invoice #{invoiceId}, Discount: {discountApplied:C}");
        return redemption;
    }

    /// <inheritdoc/>
    public async Task<List<LoyaltyRedemption>> GetRedemptionHistoryAsync(int customerId)
    {
        using var ctx = await _contextFactory.CreateDbContextAsync();
        // Newest first, with each redemption's Invoice loaded alongside. A customer with no
        // redemptions yields an empty list.
        return await ctx.LoyaltyRedemptions
            .AsNoTracking()
            .Include(r => r.Invoice)
            .Where(r => r.CustomerId == customerId)
            .OrderByDescending(r => r.RedeemedAt)
            .ToListAsync();
    }
}
