/*
 * Purchase order placed with a supplier and recorded by a user. It carries the order lines, extra
 * expenses and payment details, and derives the unpaid balance from the stored Total and
 * PaidAmount.
 */
using System.ComponentModel.DataAnnotations.Schema;
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

public class PurchaseOrder
{
    public int Id { get; set; }
    public int SupplierId { get; set; }
    public int UserId { get; set; }
    public string OrderNumber { get; set; } = string.Empty;
    public DateTime OrderDate { get; set; } = DateTime.UtcNow;
    public DateTime? ReceivedDate { get; set; }
    public decimal Total { get; set; }
    public decimal PaidAmount { get; set; }
    public PaymentMethod PaymentMethod { get; set; }
    public bool AffectsCashDrawer { get; set; } = true;
    /// <summary>
    /// Computed on every read and has no setter; a total of 500 with 200 paid gives 300, and
    /// overpaying by 50 gives -50.
    /// </summary>
    public decimal RemainingAmount => Total - PaidAmount;
    public PurchaseOrderStatus Status { get; set; }
    public string? Notes { get; set; }

    // Navigation
    public Supplier Supplier { get; set; } = null!;
    public User User { get; set; } = null!;
    public ICollection<PurchaseOrderItem> Items { get; set; } = new List<PurchaseOrderItem>();
    public ICollection<PurchaseOrderExpense> Expenses { get; set; } = new List<PurchaseOrderExpense>();
}
