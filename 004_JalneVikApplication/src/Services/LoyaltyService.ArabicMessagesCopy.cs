/*
 * Implements a loyalty discount whose eligibility depends on how many qualifying invoices a
 * customer has had since their last redemption. One settings row holds the rules, and it is read
 * fresh on every check. The eligibility methods build on one another: the discount lookup calls
 * the eligibility check, which calls the invoice count, and each of them reloads the settings.
 * Recording a redemption restarts the customer's counting window. Settings saves and redemptions
 * both write an audit entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// Service for managing the loyalty system
/// </summary>
public class LoyaltyService : ILoyaltyService
{
    /// <summary>
    /// Each method opens and disposes its own context from this factory, so no tracked entities are
    /// shared between calls.
    /// </summary>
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
        _contextFactory = contextFactory;
        _auditService = auditService;
        _authService = authService;
        _localizer = localizer;
    }

    /// <summary>
    /// Gets the loyalty system settings
    /// </summary>
    public async Task<LoyaltySettings> GetSettingsAsync()
    {
        // Returns the first settings row, or null if none exists; every caller treats null as
        // "program disabled". The row is loaded untracked, so changing it does nothing until it is
        // passed to SaveSettingsAsync.
        using var context = await _contextFactory.CreateDbContextAsync();
        var settings = await context.LoyaltySettings
            .AsNoTracking()
            .FirstOrDefaultAsync();
        return settings;
    }

    /// <summary>
    /// Saves the loyalty system settings
    /// </summary>
    public async Task<LoyaltySettings> SaveSettingsAsync(LoyaltySettings settings)
    {
        // Validation runs before any database work, so invalid input never opens a transaction.
        // Zero is allowed everywhere; with RequiredInvoiceCount = 0, every customer is eligible
        // while the program is enabled.
        if (settings.DiscountPercentage < 0 || settings.DiscountPercentage > 100)
            throw new ArgumentException("نسبة الخصم يجب أن تكون بين 0 و 100");
        if (settings.DiscountAmount < 0)
            throw new ArgumentException("مبلغ الخصم يجب أن يكون موجب");
        if (settings.RequiredInvoiceCount < 0)
            throw new ArgumentException("عدد الفواتير يجب أن يكون موجب");
        if (settings.MinimumInvoiceAmount < 0)
            throw new ArgumentException("الحد الأدنى للفاتورة يجب أن يكون موجب");

        // Only a logged-in user may save; the user object itself is not used further here.
        var user = _authService.CurrentUser;
        if (user == null)
            throw new UnauthorizedAccessException(_localizer.Get("user_not_logged_in"));

        using var context = await _contextFactory.CreateDbContextAsync();
        using var transaction = await context.Database.BeginTransactionAsync();
        try
        {
            // Loaded with tracking, so the assignments below are written by SaveChangesAsync. Only
            // the first row is ever read or updated.
            var existing = await context.LoyaltySettings.FirstOrDefaultAsync();
            // The old snapshot is captured before the row is overwritten. Its discount shows as a
            // percentage such as "10%", or as the amount in "N" format, e.g. 25 becomes "25.00" in
            // a culture that uses dots.
            var oldValueJson = existing != null ? JsonSerializer.Serialize(new
            {
                existing.IsEnabled,
                existing.RequiredInvoiceCount,
                existing.MinimumInvoiceAmount,
                DiscountType = existing.IsPercentageDiscount ? $"{existing.DiscountPercentage}%" : $"{existing.DiscountAmount:N}"
            }) : null;

            var newDiscountType = settings.IsPercentageDiscount ? $"{settings.DiscountPercentage}%" : $"{settings.DiscountAmount:N}";
            var newValueJson = JsonSerializer.Serialize(new
            {
                settings.IsEnabled,
                settings.RequiredInvoiceCount,
                settings.MinimumInvoiceAmount,
                DiscountType = newDiscountType
            });

            // With no existing row the incoming object is inserted. Otherwise each field is copied
            // onto the tracked row, which keeps its key.
            if (existing == null)
            {
                settings.UpdatedAt = DateTime.UtcNow;
                context.LoyaltySettings.Add(settings);
            }
            else
            {
                existing.IsEnabled = settings.IsEnabled;
                existing.RequiredInvoiceCount = settings.RequiredInvoiceCount;
                existing.MinimumInvoiceAmount = settings.MinimumInvoiceAmount;
                existing.DiscountPercentage = settings.DiscountPercentage;
                existing.DiscountAmount = settings.DiscountAmount;
                existing.IsPercentageDiscount = settings.IsPercentageDiscount;
                existing.UpdatedAt = DateTime.UtcNow;
            }
            
            await context.SaveChangesAsync();

            // The audit entries below are written only after the commit succeeds, so they describe
            // changes that were saved.
            await transaction.CommitAsync();

            // A first-time save has no previous state, so the old value is logged as null.
            if (existing == null)
            {
                await _auditService.LogAsync(
                    AuditActionType.SettingsChanged,
                    "نظام الولاء",
                    "نظام الولاء",
                    _localizer.Get("loyalty_settings", "إعدادات نظام الولاء"),
                    null,
                    newValueJson);
            }
            else
            {
                await _auditService.LogAsync(
                    AuditActionType.SettingsChanged,
                    "نظام الولاء",
                    "نظام الولاء",
                    _localizer.Get("loyalty_settings", "إعدادات نظام الولاء"),
                    oldValueJson,
                    newValueJson);
            }

            // Returns the caller's object; on the update path this is not the tracked row, and its
            // UpdatedAt is not set.
            return settings;
        }
        catch (Exception)
        {
            // Any failure before or after the commit is rethrown to the caller after the rollback
            // call.
            await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Checks if a customer is eligible for a loyalty discount
    /// </summary>
    public async Task<bool> IsCustomerEligibleAsync(int customerId)
    {
        var settings = await GetSettingsAsync();
        // A missing or disabled settings row means nobody is eligible, whatever their invoice
        // history.
        if (settings == null || !settings.IsEnabled) return false;

        var eligibleCount = await GetEligibleInvoiceCountAsync(customerId);
        // Example: RequiredInvoiceCount 5 with 4 qualifying invoices gives false; a fifth
        // qualifying invoice makes it true.
        return eligibleCount >= settings.RequiredInvoiceCount;
    }

    /// <summary>
    /// Gets the number of eligible invoices for a customer
    /// </summary>
    public async Task<int> GetEligibleInvoiceCountAsync(int customerId)
    {
        var settings = await GetSettingsAsync();
        if (settings == null || !settings.IsEnabled) return 0;

        using var context = await _contextFactory.CreateDbContextAsync();

        // Find the last redemption
        var lastRedemption = await context.LoyaltyRedemptions
            .AsNoTracking()
            .Where(r => r.CustomerId == customerId)
            .OrderByDescending(r => r.RedeemedAt)
            .FirstOrDefaultAsync();

        // With no redemption, DateTime.MinValue lets the customer's whole invoice history count.
        var lastRedemptionDate = lastRedemption?.RedeemedAt ?? DateTime.MinValue;

        // Paid invoices that are not on credit
        var eligibleCount = await context.Invoices
            .AsNoTracking()
            .Where(i => i.CustomerId == customerId
                && i.Total >= settings.MinimumInvoiceAmount
                && i.Date > lastRedemptionDate
                && i.Status == JalneVik.Core.Enums.InvoiceStatus.Paid
                && i.PaymentType != JalneVik.Core.Enums.PaymentMethod.Credit)
            .CountAsync();

        return eligibleCount;
    }

    /// <summary>
    /// Gets the customer's loyalty status
    /// </summary>
    public async Task<(int eligibleInvoices, int requiredInvoices)> GetLoyaltyStatusAsync(int customerId)
    {
        var settings = await GetSettingsAsync();
        // (0, 0) signals a missing or disabled program rather than a customer with no progress.
        if (settings == null || !settings.IsEnabled) return (0, 0);

        var eligibleCount = await GetEligibleInvoiceCountAsync(customerId);
        return (eligibleCount, settings.RequiredInvoiceCount);
    }

    /// <summary>
    /// Returns the discount applicable for a specific customer (percentage and/or amount)
    /// </summary>
    public async Task<(decimal percentage, decimal amount)> GetApplicableDiscountAsync(int customerId)
    {
        // The settings are reloaded here after the eligibility check, so a row removed in between
        // still yields no discount.
        var eligible = await IsCustomerEligibleAsync(customerId);
        if (!eligible) return (0m, 0m);

        var settings = await GetSettingsAsync();
        if (settings == null) return (0m, 0m);

        // Exactly one component is nonzero, chosen by IsPercentageDiscount; the caller applies it
        // to the invoice.
        if (settings.IsPercentageDiscount)
            return (settings.DiscountPercentage, 0m);
        else
            return (0m, settings.DiscountAmount);
    }

    /// <summary>
    /// Records a discount redemption
    /// </summary>
    public async Task<LoyaltyRedemption> RecordRedemptionAsync(int customerId, int invoiceId, decimal discountApplied)
    {
        var user = _authService.CurrentUser;
        if (user == null)
            throw new UnauthorizedAccessException(_localizer.Get("user_not_logged_in"));

        using var context = await _contextFactory.CreateDbContextAsync();
        // RedeemedAt becomes the new lower bound in GetEligibleInvoiceCountAsync, so the
        // customer's count starts again from zero.
        var redemption = new LoyaltyRedemption
        {
            CustomerId = customerId,
            InvoiceId = invoiceId,
            DiscountApplied = discountApplied,
            RedeemedAt = DateTime.UtcNow
        };

        context.LoyaltyRedemptions.Add(redemption);
        await context.SaveChangesAsync();

        // The customer id is logged as the entity identifier, and the invoice and discount are
        // logged as free text in the new-value field.
        await _auditService.LogAsync(
            AuditActionType.LoyaltyRedemptionUsed,
            "إستخدام الولاء",
            customerId.ToString(),
            _localizer.Get("loyalty_redemption", "استهلاك ولاء"),
            null,
            $"Invoice #{invoiceId}, Discount: {discountApplied:N}");

        return redemption;
    }

    /// <summary>
    /// Gets a customer's redemption history
    /// </summary>
    public async Task<List<LoyaltyRedemption>> GetRedemptionHistoryAsync(int customerId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // Includes each redemption's invoice and lists redemptions newest first, the same order
        // used to find the last redemption.
        return await context.LoyaltyRedemptions
            .AsNoTracking()
            .Include(r => r.Invoice)
            .Where(r => r.CustomerId == customerId)
            .OrderByDescending(r => r.RedeemedAt)
            .ToListAsync();
    }
}
