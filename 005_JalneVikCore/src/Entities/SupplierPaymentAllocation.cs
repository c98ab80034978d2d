using System;

namespace JalneVik.Core.Entities;

/// <summary>
/// The supplier ledger's counterpart of PaymentAllocation: part of a payment (or of a credit
/// adjustment) set against a purchase order (or a debit adjustment).
/// </summary>
public class SupplierPaymentAllocation
{
    public int Id { get; set; }
    public int SupplierId { get; set; }
    public int? SupplierPaymentId { get; set; }
    public int? CreditAdjustmentId { get; set; }
    public int? PurchaseOrderId { get; set; }
    public int? DebtAdjustmentId { get; set; }
    public decimal Amount { get; set; }
    public bool IsChosen { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
