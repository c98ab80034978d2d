/*
 * Extra cost attached to one purchase order through PurchaseOrderId, with flags for cash payment
 * and for effect on the cash drawer.
 */
namespace JalneVik.Core.Entities;

public class PurchaseOrderExpense
{
    public int Id { get; set; }
    public decimal Amount { get; set; }
    public bool IsCashPayment { get; set; }
    public string Description { get; set; } = string.Empty;
    public bool AffectsCashDrawer { get; set; } = true;

    public int PurchaseOrderId { get; set; }
    public PurchaseOrder PurchaseOrder { get; set; } = null!;
}
