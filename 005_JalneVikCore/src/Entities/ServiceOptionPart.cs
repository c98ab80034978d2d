using System.ComponentModel.DataAnnotations.Schema;

namespace JalneVik.Core.Entities;

public class ServiceOptionPart
{
    public int Id { get; set; }
    public int ServiceOptionId { get; set; }
    public int ProductId { get; set; }
    public string? ProductName { get; set; }
    public decimal Quantity { get; set; } = 1;

    /// <summary>The product's retail price, filled when the catalog is read (not stored).</summary>
    [NotMapped]
    public decimal? RetailPrice { get; set; }
}
