using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace JalneVik.Core.Entities;

/// <summary>
/// Stock and optional price overrides for one size and colour combination of a Product.
/// </summary>
public class ProductVariant
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public int? SizeId { get; set; }
    public int? Size2Id { get; set; }
    public int? Size3Id { get; set; }

    // Backing field for Quantity. Stock can never go below zero: the setter
    // is a defensive backstop against ever persisting a negative value.
    private decimal _quantity;

    public int? ColorId { get; set; }
    public decimal Quantity
    {
        get => _quantity;
        set
        {
            // Set on every assignment, so a later non-negative write clears it. Read it right
            // after the assignment you care about.
            QuantityWasNegative = value < 0;
            _quantity = value < 0 ? 0 : value;
        }
    }

    /// <summary>
    /// Transient flag (not persisted): set by the quantity setter when a negative value
    /// was assigned and clamped to zero. Callers can read this to diagnose incidents
    /// where a variant's stock would have gone below zero.
    /// </summary>
    [NotMapped]
    public bool QuantityWasNegative { get; set; }
    public decimal MinStockLevel { get; set; }
    public decimal? RetailPrice { get; set; }   // null = use product's retail price
    public decimal? WholesalePrice { get; set; }  // null = use product's wholesale price
    public decimal? PurchasePrice { get; set; }   // null = use product's purchase price
    public string Barcode { get; set; } = string.Empty;
    public bool IsActive { get; set; } = true;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public bool IsDeleted { get; set; }
    public DateTime? UpdatedAt { get; set; }

    public Product Product { get; set; } = null!;
    public ProductSize? Size { get; set; }
    public ProductSize? Size2 { get; set; }
    public ProductSize? Size3 { get; set; }
    public ProductColor? Color { get; set; }

    /// <summary>
    /// Sizes that are unset, unloaded or blank are skipped. With only Size2 set, just its name is
    /// shown.
    /// </summary>
    [NotMapped]
    public string SizeName => VariantText.JoinSizes(Size?.Name, Size2?.Name, Size3?.Name);
    /// <summary>Stable identity for the size COMBINATION — sorted IDs, so
    /// Blue/Red/XXL counts as the same combination as XXL/Red/Blue.</summary>
    [NotMapped]
    public string SizeKey => VariantText.SizeKey(SizeId, Size2Id, Size3Id);
    /// <summary>
    /// Empty when ColorId is null or Color isn't loaded.
    /// </summary>
    [NotMapped]
    public string ColorName => Color?.Name ?? string.Empty;
    [NotMapped]
    public string ColorHex => Color?.HexValue ?? string.Empty;
    /// <summary>
    /// Sizes "M" and "L" with colour "Red" give "M - L / Red".
    /// </summary>
    [NotMapped]
    public string DisplayName => VariantText.Join(SizeName, ColorName);
}

/// <summary>
/// Shared helpers so variant labels are built one way everywhere.
/// </summary>
public static class VariantText
{
    /// <summary>Joins up to three size NAMES for display ("Blue - Red - XXL"),
    /// trimming blanks.</summary>
    public static string JoinSizes(params string?[] sizes) =>
        string.Join(" - ", sizes
            .Select(s => (s ?? string.Empty).Trim())
            .Where(s => s.Length > 0));

    /// <summary>"Size / Colour" when both exist, otherwise whichever half does.</summary>
    public static string Join(string size, string color)
    {
        // Tolerates null even though the parameters are declared non-nullable.
        var s = (size ?? string.Empty).Trim();
        var c = (color ?? string.Empty).Trim();
        // "M" with "Red" gives "M / Red", and an empty colour gives just "M".
        if (s.Length > 0 && c.Length > 0) return s + " / " + c;
        return s.Length > 0 ? s : c;
    }

    /// <summary>
    /// Stable identity for a size COMBINATION — the sorted set of size IDs,
    /// so "Blue + Red + XXL" and "XXL + Red + Blue" give the same key,
    /// while a genuinely different combination gets a different key.
    /// </summary>
    public static string SizeKey(params int?[] sizeIds) =>
        string.Join(",", sizeIds.Where(i => i.HasValue).Select(i => i!.Value).OrderBy(i => i));
}
