/*
 * Ties one barcode string to a product and optionally to one of its units; IsDefault decides which
 * barcode Product.DefaultBarcode returns first.
 */
namespace JalneVik.Core.Entities;

public class ProductBarcode
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public string Barcode { get; set; } = string.Empty;
    public bool IsGenerated { get; set; }
    public bool IsDefault { get; set; }
    public int? ProductUnitId { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    // Navigation
    public Product Product { get; set; } = null!;
    public ProductUnit? ProductUnit { get; set; }
}
