using System.ComponentModel.DataAnnotations.Schema;

namespace JalneVik.Core.Entities;

/// <summary>
/// A product a service consumes each time it is done.
/// </summary>
public class ServiceResource
{
    public int Id { get; set; }
    public int ServiceItemId { get; set; }
    public int ProductId { get; set; }
    public string? ProductName { get; set; }
    public decimal Quantity { get; set; } = 1;

    /// <summary>The product's retail price, filled when the catalog is read (not stored).</summary>
    [NotMapped]
    public decimal? RetailPrice { get; set; }

    public Product? Product { get; set; }
}
