using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface ILoyaltyService
{
    Task<LoyaltySettings?> GetSettingsAsync();
    Task<LoyaltySettings> SaveSettingsAsync(LoyaltySettings settings);
    Task<bool> IsCustomerEligibleAsync(int customerId);
    Task<int> GetEligibleInvoiceCountAsync(int customerId);
    /// <summary>
    /// Only one of the two is set: Percentage when the program discounts by percent, Amount when
    /// it discounts a fixed sum.
    /// </summary>
    Task<(decimal Percentage, decimal Amount)> GetApplicableDiscountAsync(int customerId);
    Task<(int CurrentCount, int RequiredCount)> GetLoyaltyStatusAsync(int customerId);
    Task<LoyaltyRedemption> RecordRedemptionAsync(int customerId, int invoiceId, decimal discountApplied);
    Task<List<LoyaltyRedemption>> GetRedemptionHistoryAsync(int customerId);
}
