using System.Collections.Generic;
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

/// <summary>
/// One line of an invoice. ProductName, unit and variant names are snapshots, so the line reads
/// the same after the product changes or goes. ProductId is null for a line without a product
/// (a service line or a free item).
/// </summary>
public class InvoiceItem
{
    public int Id { get; set; }
    public int InvoiceId { get; set; }
    public int? ProductId { get; set; }
    public int? ProductVariantId { get; set; }
    public int? ProductUnitId { get; set; }
    public string ProductName { get; set; } = string.Empty;

    public decimal Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal OriginalPrice { get; set; }
    public decimal CostPrice { get; set; }
    public decimal Total { get; set; }
    public decimal DiscountValue { get; set; }
    public decimal DiscountPercentage { get; set; }
    public bool IsPercentageDiscount { get; set; }
    public bool IsPriceOverridden { get; set; }
    public PriceType PriceType { get; set; }

    public UnitType UnitType { get; set; }
    public string? UnitName { get; set; }
    public string? BaseUnitName { get; set; }
    /// <summary>How many base units one sold unit holds.</summary>
    public decimal ConversionFactor { get; set; } = 1;

    public string? VariantSizeName { get; set; }
    public string? VariantColorName { get; set; }

    /// <summary>Where a report line came from when it is not the product itself.</summary>
    public int? SourceProductId { get; set; }
    public int? SourceServiceItemId { get; set; }

    public string? Notes { get; set; }
    public decimal NotesExtra { get; set; }
    public decimal NotesCost { get; set; }
    public string? NoteDetailsJson { get; set; }
    public string? OrderType { get; set; }

    // Navigation
    public Invoice Invoice { get; set; } = null!;
    public Product? Product { get; set; }
    public ProductUnit? ProductUnit { get; set; }
    public ProductVariant? ProductVariant { get; set; }
}
