/*
 * Flat data for one printed variant; its text members default to empty or stay null, and nothing
 * is computed here.
 */
namespace JalneVik.Application.DTOs;

/// <summary>
/// One variant as a label or price-tag line.
/// </summary>
public class VariantLabelLine
{
    public int ProductId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public int VariantId { get; set; }
    public string? Barcode { get; set; }
    public string? SizeText { get; set; }
    public string? ColorName { get; set; }
    public string? ColorHex { get; set; }
    public string BrandName { get; set; } = string.Empty;
    public decimal Stock { get; set; }
    public decimal LastReceived { get; set; }
    public decimal RetailPrice { get; set; }
    /// <summary>
    /// Unlike RetailPrice this is nullable, so a line may carry no wholesale price.
    /// </summary>
    public decimal? WholesalePrice { get; set; }
}
