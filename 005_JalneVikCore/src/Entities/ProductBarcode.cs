using System;

namespace JalneVik.Core.Entities;

public class ProductBarcode
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public string Barcode { get; set; } = string.Empty;
    public bool IsGenerated { get; set; }
    /// <summary>
    /// Product.DefaultBarcode takes the first row with this set, falling back to the first barcode.
    /// Nothing here stops several rows from being flagged.
    /// </summary>
    public bool IsDefault { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    /// <summary>
    /// The packaging unit this code is bound to, or null when it identifies
    /// the base unit. Optional second identification system: a 250-piece
    /// carton can carry its own code that is recognised as the carton,
    /// while the base-unit code keeps selling the single piece.
    /// </summary>
    public int? ProductUnitId { get; set; }

    public Product Product { get; set; } = null!;
    public ProductUnit? ProductUnit { get; set; }
}
