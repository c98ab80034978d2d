using System;

namespace JalneVik.Core.Entities;

/// <summary>
/// A returned quantity of one invoice line. ExchangeVariantId is set when the item was exchanged
/// for another variant instead of refunded. ProfitEffect is what the return adds to the profit
/// (negative when it takes profit off; ReturnProfit computes it).
/// </summary>
public class InvoiceReturn
{
    public int Id { get; set; }
    public int InvoiceId { get; set; }
    public int InvoiceItemId { get; set; }
    public decimal Quantity { get; set; }
    public decimal Amount { get; set; }
    public decimal ProfitEffect { get; set; }
    public string? Reason { get; set; }
    public int UserId { get; set; }
    public DateTime ReturnDate { get; set; } = DateTime.UtcNow;
    /// <summary>Whether the returned quantity went back into stock; null when not known.</summary>
    public bool? Restocked { get; set; }
    public int? ExchangeVariantId { get; set; }
    /// <summary>Value of the replacement given in an exchange.</summary>
    public decimal ExchangeAmount { get; set; }
    /// <summary>Set when the return was undone; a voided return no longer counts.</summary>
    public bool IsVoided { get; set; }
    public DateTime? VoidedAt { get; set; }
    public int? VoidedByUserId { get; set; }

    // Navigation
    public Invoice Invoice { get; set; } = null!;
}
