using System;

namespace JalneVik.Core.Entities;

/// <summary>
/// Links a payment (DebtPaymentId or CreditAdjustmentId) to what it settles (InvoiceId or
/// DebtAdjustmentId). All four are nullable, so a row can leave unused links empty.
/// </summary>
public class PaymentAllocation
{
    public int Id { get; set; }
    public int CustomerId { get; set; }
    /// <summary>A customer payment (CustomerPayment) — cash in.</summary>
    public int? DebtPaymentId { get; set; }
    /// <summary>A supplier payment (CustomerCreditAdjustment) — cash out.</summary>
    public int? CreditAdjustmentId { get; set; }
    /// <summary>An invoice being settled by this allocation.</summary>
    public int? InvoiceId { get; set; }
    /// <summary>An opening debt row being settled by this allocation.</summary>
    public int? DebtAdjustmentId { get; set; }
    public decimal Amount { get; set; }
    public bool IsChosen { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
