/*
 * Record of one stock change for a product. It stores the movement type, the quantity, the balance
 * before and after, optional variant, unit and opened-item links, and a nullable user, with the
 * date defaulting to UTC now.
 */
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

public class StockMovement
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public int? ProductVariantId { get; set; }
    public int? UserId { get; set; }
    public int? ProductUnitId { get; set; }
    public int? OpenedProductItemId { get; set; }
    public DateTime Date { get; set; } = DateTime.UtcNow;
    public MovementType Type { get; set; }
    public decimal Quantity { get; set; }
    public decimal BalanceBefore { get; set; }
    public decimal BalanceAfter { get; set; }
    public string? Reason { get; set; }
    public string? Reference { get; set; }

    // Navigation
    public Product Product { get; set; } = null!;
    public User? User { get; set; }
}
