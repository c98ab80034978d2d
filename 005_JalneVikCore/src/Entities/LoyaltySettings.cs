/*
 * Holds the loyalty program settings: an enabled flag, the required invoice count and minimum
 * amount, and percentage and fixed discounts with a flag for percentage.
 */
using System;

namespace JalneVik.Core.Entities;

public class LoyaltySettings
{
    public int Id { get; set; }
    public bool IsEnabled { get; set; }
    public int RequiredInvoiceCount { get; set; }
    public decimal MinimumInvoiceAmount { get; set; }
    public decimal DiscountPercentage { get; set; }
    public decimal DiscountAmount { get; set; }
    public bool IsPercentageDiscount { get; set; }
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
}
