using System.ComponentModel.DataAnnotations.Schema;

namespace JalneVik.Core.Entities;

/// <summary>
/// A product used up by a service line; its stock is deducted with the order's.
/// </summary>
public class ServiceOrderMaterial
{
    public int Id { get; set; }
    public int ServiceOrderLineId { get; set; }
    public int ProductId { get; set; }
    public decimal Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal UnitCost { get; set; }

    /// <summary>The product's name, filled when the order is loaded (not stored).</summary>
    [NotMapped]
    public string? ProductName { get; set; }
}
