/*
 * Product entity holding stock, pricing and sale flags, plus computed read-only values that are
 * not stored by the data mapping. The default barcode, the active retail and wholesale promotions
 * and the effective prices are all derived from the in-memory Barcodes and Promotions collections.
 * Each effective price passes the base price and the matching promotion through CalculateNewPrice.
 * When those collections are empty, the derived values fall back to the base prices and to an
 * empty barcode.
 */
using System.ComponentModel.DataAnnotations.Schema;
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

public class Product
{
    /// <summary>
    /// Backing field for Quantity; the property setter below keeps it from going negative.
    /// </summary>
    private decimal _quantity;

    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? ImagePath { get; set; }
    public string? Reference { get; set; }
    public int? CategoryId { get; set; }
    public string BaseUnitName { get; set; } = "Piece";
    public decimal PurchasePrice { get; set; }
    public decimal RetailPrice { get; set; }
    public decimal? WholesalePrice { get; set; }
    public decimal Quantity
    {
        get => _quantity;
        // Negative input is clamped rather than rejected, so setting -2.5 stores 0 and the setter
        // never throws.
        set => _quantity = value < 0 ? 0 : value;
    }
    public decimal MinStockLevel { get; set; }
    public bool IsSoldByWeight { get; set; }
    
    public bool IsBreakableBulk { get; set; }
    public decimal? WeightInGrams { get; set; }
    public decimal? PricePerGram { get; set; }
    public decimal? WholesalePricePerGram { get; set; }
    
    public bool IsRetailActive { get; set; } = true;
    public bool IsWholesaleActive { get; set; } = true;
    public bool IsActive { get; set; } = true;
    public bool IsDeleted { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? UpdatedAt { get; set; }

    /// <summary>
    /// Prefers a barcode flagged IsDefault, then the first barcode in collection order, then an
    /// empty string; if several are flagged, the first one enumerated wins.
    /// </summary>
    [NotMapped]
    public string DefaultBarcode => Barcodes?.FirstOrDefault(b => b.IsDefault)?.Barcode
        ?? Barcodes?.FirstOrDefault()?.Barcode
        ?? "";

    /// <summary>
    /// Picks the first promotion that is active, targets Retail or Both, has started, and has not
    /// ended; a null EndDate means open-ended, and the end bound is inclusive. Both bounds are
    /// checked against UtcNow on every read, so the result can change between reads.
    /// </summary>
    [NotMapped]
    public Promotion? ActiveRetailPromotion => 
        Promotions?.FirstOrDefault(p => p.IsActive && 
            (p.AppliesTo == PromotionTarget.Retail || p.AppliesTo == PromotionTarget.Both) && 
            p.StartDate <= DateTime.UtcNow && 
            (!p.EndDate.HasValue || p.EndDate.Value >= DateTime.UtcNow));

    /// <summary>
    /// Same rules with Wholesale instead of Retail, so a promotion targeting Both can be returned
    /// here and by ActiveRetailPromotion at the same time.
    /// </summary>
    [NotMapped]
    public Promotion? ActiveWholesalePromotion => 
        Promotions?.FirstOrDefault(p => p.IsActive && 
            (p.AppliesTo == PromotionTarget.Wholesale || p.AppliesTo == PromotionTarget.Both) && 
            p.StartDate <= DateTime.UtcNow && 
            (!p.EndDate.HasValue || p.EndDate.Value >= DateTime.UtcNow));

    [NotMapped]
    public bool HasActiveRetailPromotion => ActiveRetailPromotion != null;

    [NotMapped]
    public bool HasActiveWholesalePromotion => ActiveWholesalePromotion != null;

    [NotMapped]
    public bool HasAnyActivePromotion => HasActiveRetailPromotion || HasActiveWholesalePromotion;

    /// <summary>
    /// Permanent here means the active promotion has no EndDate.
    /// </summary>
    [NotMapped]
    public bool IsRetailDiscountPermanent => ActiveRetailPromotion != null && !ActiveRetailPromotion.EndDate.HasValue;

    [NotMapped]
    public bool IsWholesaleDiscountPermanent => ActiveWholesalePromotion != null && !ActiveWholesalePromotion.EndDate.HasValue;

    [NotMapped]
    public decimal EffectiveRetailPrice => ActiveRetailPromotion == null ? RetailPrice : CalculateNewPrice(RetailPrice, ActiveRetailPromotion);

    /// <summary>
    /// A missing WholesalePrice counts as 0, so the result is 0 whether or not a promotion applies.
    /// </summary>
    [NotMapped]
    public decimal EffectiveWholesalePrice => ActiveWholesalePromotion == null ? (WholesalePrice ?? 0) : CalculateNewPrice(WholesalePrice ?? 0, ActiveWholesalePromotion);

    /// <summary>
    /// Per-gram retail pricing reuses the retail promotion, so one retail discount lowers both the
    /// unit price and the gram price.
    /// </summary>
    [NotMapped]
    public decimal EffectivePricePerGram => ActiveRetailPromotion == null ? (PricePerGram ?? 0) : CalculateNewPrice(PricePerGram ?? 0, ActiveRetailPromotion);

    [NotMapped]
    public decimal EffectiveWholesalePricePerGram => ActiveWholesalePromotion == null ? (WholesalePricePerGram ?? 0) : CalculateNewPrice(WholesalePricePerGram ?? 0, ActiveWholesalePromotion);

    /// <summary>
    /// Percentage example: 200 at 15 gives 200 - 30 = 170. Fixed example: 200 minus 250 is clamped
    /// to 0. Only the fixed branch is clamped at zero.
    /// </summary>
    private decimal CalculateNewPrice(decimal originalPrice, Promotion promotion)
    {
        decimal newPrice;
        if (promotion.DiscountType == DiscountType.Percentage)
            newPrice = originalPrice - (originalPrice * (promotion.DiscountValue / 100m));
        else
            newPrice = Math.Max(0, originalPrice - promotion.DiscountValue);
        
        // Math.Round on a decimal defaults to banker's rounding, so 170.5 becomes 170 and 171.5
        // becomes 172.
        return Math.Round(newPrice, 0); // Round to whole number
    }

    // Navigation
    public Category? Category { get; set; }
    /// <summary>
    /// Barcodes feeds DefaultBarcode and Promotions feeds every promotion-derived property above.
    /// </summary>
    public ICollection<ProductBarcode> Barcodes { get; set; } = new List<ProductBarcode>();
    public ICollection<ProductUnit> Units { get; set; } = new List<ProductUnit>();
    public ICollection<Promotion> Promotions { get; set; } = new List<Promotion>();
    public ICollection<InvoiceItem> InvoiceItems { get; set; } = new List<InvoiceItem>();
    public ICollection<StockMovement> StockMovements { get; set; } = new List<StockMovement>();
    public ICollection<OpenedProductItem> OpenedItems { get; set; } = new List<OpenedProductItem>();
}
