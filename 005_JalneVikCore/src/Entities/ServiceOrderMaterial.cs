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
}
