/*
 * Runs a loyalty scheme in which a customer earns a discount after enough qualifying invoices
 * since their last redemption, with the rules read from the first LoyaltySettings row. Each method
 * opens its own short-lived context from the factory, and reads use no tracking. Eligibility is
 * built up in layers: GetSettingsAsync feeds GetEligibleInvoiceCountAsync, which feeds
 * IsCustomerEligibleAsync, which feeds GetApplicableDiscountAsync. Recording a redemption restarts
 * the count, because only invoices dated after the newest redemption are counted. Both writes need
 * a current user and are sent to the audit service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Application.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public class LoyaltyService : ILoyaltyService
    {
        private readonly IStringLocalizer _localizer;
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService _auditService;
        private readonly IAuthService _authService;

        public LoyaltyService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService, IAuthService authService, IStringLocalizer localizer)
        {
            _localizer = localizer;
            _contextFactory = contextFactory;
            _auditService = auditService;
            _authService = authService;
        }

        /// <summary>
        /// Returns null when no settings row exists, and every caller in this class treats that the
        /// same as a disabled scheme.
        /// </summary>
        public async Task<LoyaltySettings?> GetSettingsAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.LoyaltySettings.AsNoTracking().FirstOrDefaultAsync();
        }

        /// <summary>
        /// Inserts the passed object when no row exists, else copies its fields onto the tracked
        /// row. In the update case the returned argument is not the tracked entity, and its
        /// UpdatedAt is left as the caller set it.
        /// </summary>
        public async Task<LoyaltySettings> SaveSettingsAsync(LoyaltySettings settings)
        {
            if (_authService.CurrentUser == null)
                throw new UnauthorizedAccessException(_localizer.Get("Loyalty_Legacy_201"));

            using var context = await _contextFactory.CreateDbContextAsync();

            // Transaction to keep settings and audit alignment
            using var transaction = await context.Database.BeginTransactionAsync();
            try
            {
                var existing = await context.LoyaltySettings.FirstOrDefaultAsync();

                string? oldValuesJson = null;
                if (existing != null)
                {
                    // The old snapshot must be taken before the fields below are overwritten.
                    // Discount shows one of two forms: a percentage of 10 becomes "10%", and an
                    // amount of 5 becomes "5.00" with N2 in an English culture.
                    oldValuesJson = JsonSerializer.Serialize(new
                    {
                        existing.IsEnabled,
                        existing.RequiredInvoiceCount,
                        existing.MinimumInvoiceAmount,
                        Discount = existing.IsPercentageDiscount ? $"{existing.DiscountPercentage}%" : $"{existing.DiscountAmount:N2}"
                    });
                }

                string newValuesJson = JsonSerializer.Serialize(new
                {
                    settings.IsEnabled,
                    settings.RequiredInvoiceCount,
                    settings.MinimumInvoiceAmount,
                    Discount = settings.IsPercentageDiscount ? $"{settings.DiscountPercentage}%" : $"{settings.DiscountAmount:N2}"
                });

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

                // Changes are saved inside the transaction and then committed, so settings are
                // written only when the save succeeds.
                await context.SaveChangesAsync();
                await transaction.CommitAsync();

                // The audit entry is written after the commit, so it describes a change that has
                // already persisted. A null old value marks a first-time creation.
                if (existing == null)
                    await _auditService.LogAsync(AuditActionType.LoyaltySettingsUpdate, "LoyaltySettings", "Global", _localizer.Get("Loyalty_Legacy_202", "en"), null, newValuesJson);
                else
                    await _auditService.LogAsync(AuditActionType.LoyaltySettingsUpdate, "LoyaltySettings", "Global", _localizer.Get("Loyalty_Legacy_203", "en"), oldValuesJson, newValuesJson);

                return settings;
            }
            catch (Exception)
            {
                await transaction.RollbackAsync();
                throw;
            }
        }

        public async Task<bool> IsCustomerEligibleAsync(int customerId)
        {
            var settings = await GetSettingsAsync();
            // Returns false without counting when the scheme is off or has no settings.
            if (settings == null || !settings.IsEnabled) return false;

            var eligibleCount = await GetEligibleInvoiceCountAsync(customerId);
            return eligibleCount >= settings.RequiredInvoiceCount;
        }

        /// <summary>
        /// Counts invoices since the last redemption that meet the minimum total and pass the
        /// status and payment-type filters. For example, with a minimum of 100 and invoices of 120,
        /// 80 and 150, the count is 2.
        /// </summary>
        public async Task<int> GetEligibleInvoiceCountAsync(int customerId)
        {
            var settings = await GetSettingsAsync();
            if (settings == null || !settings.IsEnabled) return 0;

            using var context = await _contextFactory.CreateDbContextAsync();

            // Find last redemption
            var lastRedemption = await context.LoyaltyRedemptions
                .AsNoTracking()
                .Where(r => r.CustomerId == customerId)
                .OrderByDescending(r => r.RedeemedAt)
                .FirstOrDefaultAsync();

            // With no redemption, MinValue lets every invoice pass the date test. The strict
            // greater-than excludes an invoice dated exactly at the redemption time.
            var lastRedemptionDate = lastRedemption?.RedeemedAt ?? DateTime.MinValue;

            // Count invoices after last redemption at or above the minimum amount
            return await context.Invoices
                .AsNoTracking()
                .Where(i => i.CustomerId == customerId &&
                            i.Total >= settings.MinimumInvoiceAmount &&
                            i.Date > lastRedemptionDate &&
                            (int)i.Status == 0 &&
                            (int)i.PaymentType != 1)
                .CountAsync();
        }

        public async Task<(int Current, int Required)> GetLoyaltyStatusAsync(int customerId)
        {
            var settings = await GetSettingsAsync();
            // A disabled scheme reports (0, 0), so callers cannot tell it apart from a zero
            // requirement.
            if (settings == null || !settings.IsEnabled) return (0, 0);

            var current = await GetEligibleInvoiceCountAsync(customerId);
            return (current, settings.RequiredInvoiceCount);
        }

        public async Task<(decimal Percentage, decimal FixedAmount)> GetApplicableDiscountAsync(int customerId)
        {
            // Settings are read a second time here, so a row deleted between the two reads is
            // handled by the null check below.
            if (!await IsCustomerEligibleAsync(customerId)) return (0, 0);

            var settings = await GetSettingsAsync();
            if (settings == null) return (0, 0);

            // Only one element of the tuple is ever non-zero, chosen by IsPercentageDiscount.
            if (settings.IsPercentageDiscount)
                return (settings.DiscountPercentage, 0);
            else
                return (0, settings.DiscountAmount);
        }

        /// <summary>
        /// Stores whatever discount the caller passes, without checking eligibility or the
        /// settings. Its UtcNow timestamp becomes the new lower bound for future invoice counts.
        /// </summary>
        public async Task<LoyaltyRedemption> RecordRedemptionAsync(int customerId, int invoiceId, decimal discountApplied)
        {
            if (_authService.CurrentUser == null) throw new UnauthorizedAccessException(_localizer.Get("Loyalty_Legacy_204"));

            using var context = await _contextFactory.CreateDbContextAsync();
            var redemption = new LoyaltyRedemption
            {
                CustomerId = customerId,
                InvoiceId = invoiceId,
                DiscountApplied = discountApplied,
                RedeemedAt = DateTime.UtcNow
            };

            context.LoyaltyRedemptions.Add(redemption);
            await context.SaveChangesAsync();

            // Logged as a customer update keyed by customer id, with the invoice and discount
            // amount as the new value.
            await _auditService.LogAsync(
                AuditActionType.CustomerUpdate,
                "Customer",
                customerId.ToString(),
                _localizer.Get("Loyalty_Legacy_205", "en"),
                null,
                $"Invoice #{invoiceId}, Discount: {discountApplied:N2}"
            );

            return redemption;
        }

        /// <summary>
        /// Returns every redemption for the customer, newest first, with its invoice loaded.
        /// </summary>
        public async Task<List<LoyaltyRedemption>> GetRedemptionHistoryAsync(int customerId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.LoyaltyRedemptions
                .AsNoTracking()
                .Include(r => r.Invoice)
                .Where(r => r.CustomerId == customerId)
                .OrderByDescending(r => r.RedeemedAt)
                .ToListAsync();
        }
    }
}
