using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

public class SupplierPayment
{
    public int Id { get; set; }
    public int SupplierId { get; set; }
    /// <summary>The purchase order this payment was made for, if any; the supplier ledger spends it there first.</summary>
    public int? PurchaseOrderId { get; set; }
    public decimal Amount { get; set; }
    public DateTime PaymentDate { get; set; } = DateTime.UtcNow;
    public PaymentMethod PaymentMethod { get; set; }
    public bool AffectsCashDrawer { get; set; } = true;
    public int UserId { get; set; }
    public string? Notes { get; set; }
    public bool IsVoided { get; set; }

    // Navigation
    public Supplier Supplier { get; set; } = null!;
    public User User { get; set; } = null!;
}
