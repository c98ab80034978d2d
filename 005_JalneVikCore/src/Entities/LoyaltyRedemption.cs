/*
 * Records a loyalty discount given to a customer on one invoice, with the eligible invoice count
 * and redemption time.
 */
using System;

namespace JalneVik.Core.Entities;

public class LoyaltyRedemption
{
    public int Id { get; set; }
    public int CustomerId { get; set; }
    public int InvoiceId { get; set; }
    public decimal DiscountApplied { get; set; }
    public int EligibleInvoiceCount { get; set; }
    public DateTime RedeemedAt { get; set; } = DateTime.UtcNow;

    public Customer? Customer { get; set; }
    public Invoice? Invoice { get; set; }
}
