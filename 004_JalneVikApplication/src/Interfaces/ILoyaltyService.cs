using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface ILoyaltyService
{
    Task<LoyaltySettings?> GetSettingsAsync();
    Task<LoyaltySettings> SaveSettingsAsync(LoyaltySettings settings);
    Task<bool> IsCustomerEligibleAsync(int customerId);
    Task<int> GetEligibleInvoiceCountAsync(int customerId);
    /// <summary>
    /// Two separate amounts: insteadDiscount replaces the usual discount, and extraDiscount is
    /// added on top of it.
    /// </summary>
    Task<(decimal insteadDiscount, decimal extraDiscount)> GetApplicableDiscountAsync(int customerId);
    Task<(int eligibleCount, int unredeemedCount)> GetLoyaltyStatusAsync(int customerId);
    Task<LoyaltyRedemption> RecordRedemptionAsync(int customerId, int invoiceId, decimal discountApplied);
    Task<List<LoyaltyRedemption>> GetRedemptionHistoryAsync(int customerId);
}
