using System.Collections.Generic;

namespace JalneVik.Core.Entities;

/// <summary>
/// One line of a service order: a catalog service (ServiceItemId), a product sold as a part
/// (ProductId), or a free text line. A service line may carry the materials it uses.
/// </summary>
public class ServiceOrderLine
{
    public int Id { get; set; }
    public int ServiceOrderId { get; set; }
    public int? ServiceItemId { get; set; }
    public int? ProductId { get; set; }
    public int? WorkerId { get; set; }
    public string Name { get; set; } = string.Empty;
    public decimal Quantity { get; set; } = 1;
    public decimal UnitPrice { get; set; }
    public decimal UnitCost { get; set; }
    public decimal LineTotal { get; set; }
    public decimal CommissionAmount { get; set; }
    public int? CommissionWorkerId { get; set; }
    /// <summary>True once the line's materials were chosen; false leaves them as they are.</summary>
    public bool MaterialsSet { get; set; }

    public ICollection<ServiceOrderMaterial> Materials { get; set; } = new List<ServiceOrderMaterial>();
}
