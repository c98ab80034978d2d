using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface ILoyaltyService
{
    Task<LoyaltySettings> GetSettingsAsync();
    Task<LoyaltySettings> SaveSettingsAsync(LoyaltySettings settings);
    Task<bool> IsCustomerEligibleAsync(int customerId);
    Task<int> GetEligibleInvoiceCountAsync(int customerId);

    /// <summary>
    /// Calculates the discount % and amount that would apply if the customer redeems now.
    /// </summary>
    Task<(decimal DiscountPct, decimal DiscountAmount)> GetApplicableDiscountAsync(int customerId);

    /// <summary>Current step index and total steps in the tier schedule.</summary>
    Task<(int CurrentStep, int TotalSteps)> GetLoyaltyStatusAsync(int customerId);

    /// <summary>
    /// Records a loyalty redemption.
    /// </summary>
    Task<LoyaltyRedemption> RecordRedemptionAsync(int customerId, int invoiceId, decimal discountApplied);

    Task<List<LoyaltyRedemption>> GetRedemptionHistoryAsync(int customerId);
}
