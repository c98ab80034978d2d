using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

/// <summary>
/// Stock, prices and promotion lookups for one product. The NotMapped properties read the
/// navigation collections, so a collection that isn't loaded reads as empty.
/// </summary>
public class Product
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;
    public string? ImagePath { get; set; }
    public string? Reference { get; set; }   // alphanumeric product code
    public int? CategoryId { get; set; }
    public int? BrandId { get; set; }        // which brand/supplier manufactured this product

    public decimal PurchasePrice { get; set; }
    public decimal RetailPrice { get; set; }
    /// <summary>
    /// Null counts as 0 in the wholesale price properties and in GetPromotionBasePrice.
    /// </summary>
    public decimal? WholesalePrice { get; set; }
    private decimal _quantity;
    public decimal Quantity
    {
        get => _quantity;
        // Negative assignments are stored as 0. Unlike ProductVariant.Quantity, nothing records
        // that a clamp happened.
        set => _quantity = value < 0 ? 0 : value;
    }
    public decimal MinStockLevel { get; set; }
    /// <summary>
    /// ProductUnit.DisplayName falls back to this name for blank, "Base" or default-piece unit
    /// names.
    /// </summary>
    public string BaseUnitName { get; set; } = "Piece";
    public bool IsSoldByWeight { get; set; }
    public bool IsBreakableBulk { get; set; }
    public decimal? WeightInGrams { get; set; }
    public decimal? PricePerGram { get; set; }
    public decimal? WholesalePricePerGram { get; set; }
    public string? ScaleCode { get; set; }
    public bool IsRetailActive { get; set; } = true;     // gets into the POS
    public bool IsWholesaleActive { get; set; } = true;  // gets into wholesale
    public bool IsActive { get; set; } = true;
    /// <summary>When false, sales do not decrement stock (no inventory tracking).</summary>
    public bool TrackStock { get; set; } = true;
    /// <summary>Manual "no longer available today" flag, set by cashier.</summary>
    public bool IsUnavailable { get; set; }

    /// <summary>When <see cref="IsUnavailable"/> was flagged on. Used to
    /// determine "today" — if the server was off at local midnight, a stale
    /// flag from yesterday is treated as cleared on next read.</summary>
    public DateTime? UnavailableSince { get; set; }

    /// <summary>True only while the flag belongs to today's date.</summary>
    [NotMapped]
    public bool IsSoldOutToday =>
        IsUnavailable && UnavailableSince.HasValue &&
        UnavailableSince.Value.ToLocalTime().Date == DateTime.Now.Date;

    /// <summary>
    /// Stored on its own. Nothing here keeps it in step with Variants.
    /// </summary>
    public bool HasVariants { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public bool IsDeleted { get; set; }
    public DateTime? UpdatedAt { get; set; }

    public Category? Category { get; set; }
    /// <summary>
    /// Prefers the barcode flagged IsDefault, then the first one in collection order, else an empty
    /// string.
    /// </summary>
    [NotMapped]
    public string DefaultBarcode => Barcodes?.FirstOrDefault(b => b.IsDefault)?.Barcode ?? Barcodes?.FirstOrDefault()?.Barcode ?? "";
    
    /// <summary>
    /// Retrieves the first active promotion targeting RegularRetail (or Both).
    /// </summary>
    [NotMapped]
    public Promotion? ActiveRetailPromotion => 
        Promotions?.FirstOrDefault(p => p.IsActive && p.ProductVariantId == null && (p.AppliesTo == Enums.PromotionTarget.Retail || p.AppliesTo == Enums.PromotionTarget.Both) && p.StartDate <= DateTime.UtcNow && (p.EndDate == null || p.EndDate >= DateTime.UtcNow));
    
    /// <summary>
    /// Retrieves the first active promotion targeting Wholesale (or Both).
    /// </summary>
    [NotMapped]
    public Promotion? ActiveWholesalePromotion => 
        Promotions?.FirstOrDefault(p => p.IsActive && p.ProductVariantId == null && (p.AppliesTo == Enums.PromotionTarget.Wholesale || p.AppliesTo == Enums.PromotionTarget.Both) && p.StartDate <= DateTime.UtcNow && (p.EndDate == null || p.EndDate >= DateTime.UtcNow));

    /// <summary>
    /// True if there's an active discount specifically for retail.
    /// </summary>
    [NotMapped]
    public bool HasActiveRetailPromotion => ActiveRetailPromotion != null;

    /// <summary>
    /// True if there's an active discount specifically for wholesale.
    /// </summary>
    [NotMapped]
    public bool HasActiveWholesalePromotion => ActiveWholesalePromotion != null;
    
    /// <summary>
    /// True if there's any active discount.
    /// </summary>
    [NotMapped]
    public bool HasAnyActivePromotion => HasActiveRetailPromotion || HasActiveWholesalePromotion;
    
    /// <summary>
    /// True if there's an active retail discount that never expires.
    /// </summary>
    [NotMapped]
    public bool IsRetailDiscountPermanent => ActiveRetailPromotion != null && ActiveRetailPromotion.EndDate == null;

    /// <summary>
    /// True if there's an active wholesale discount that never expires.
    /// </summary>
    [NotMapped]
    public bool IsWholesaleDiscountPermanent => ActiveWholesalePromotion != null && ActiveWholesalePromotion.EndDate == null;

    /// <summary>
    /// Retail price with retail promotion discount applied.
    /// </summary>
    [NotMapped]
    public decimal EffectiveRetailPrice => ActiveRetailPromotion == null ? RetailPrice : CalculateNewPrice(RetailPrice, ActiveRetailPromotion);

    /// <summary>
    /// Wholesale price with wholesale promotion discount applied.
    /// </summary>
    [NotMapped]
    public decimal EffectiveWholesalePrice => ActiveWholesalePromotion == null ? (WholesalePrice ?? 0m) : CalculateNewPrice(WholesalePrice ?? 0m, ActiveWholesalePromotion);

    /// <summary>
    /// Per-gram price with retail promotion discount applied.
    /// </summary>
    [NotMapped]
    public decimal EffectivePricePerGram => ActiveRetailPromotion == null ? (PricePerGram ?? 0m) : CalculateNewPrice(PricePerGram ?? 0m, ActiveRetailPromotion, roundToWhole: false);

    /// <summary>
    /// Per-gram wholesale price with wholesale promotion discount applied.
    /// </summary>
    [NotMapped]
    public decimal EffectiveWholesalePricePerGram => ActiveWholesalePromotion == null ? (WholesalePricePerGram ?? 0m) : CalculateNewPrice(WholesalePricePerGram ?? 0m, ActiveWholesalePromotion, roundToWhole: false);

    /// <summary>
    /// Only a Wholesale promotion prices off WholesalePrice, with null as 0. RegularRetail and Both
    /// use RetailPrice.
    /// </summary>
    public decimal GetPromotionBasePrice(Promotion promotion)
    {
        return promotion.AppliesTo == PromotionTarget.Wholesale
            ? WholesalePrice ?? 0m
            : RetailPrice;
    }

    /// <summary>
    /// Applies the given promotion as is. Unlike the Active* properties, it does not check
    /// IsActive, dates, target or ProductVariantId.
    /// </summary>
    public decimal GetPromotionalPrice(Promotion promotion)
    {
        return CalculateNewPrice(GetPromotionBasePrice(promotion), promotion);
    }

    private decimal CalculateNewPrice(decimal originalPrice, Promotion promotion, bool roundToWhole = true)
    {
        // Only the fixed-amount branch is floored at 0.
        decimal newPrice = promotion.DiscountType == Enums.PromotionType.Percentage
            ? originalPrice - (originalPrice * (promotion.DiscountValue / 100m))
            : Math.Max(0m, originalPrice - promotion.DiscountValue);

        // Rounds to a whole unit with banker's rounding: 1250 less 15% is 1062.5, which becomes
        // 1062. A price per gram is a fraction of a unit and is kept as it is.
        return roundToWhole ? Math.Round(newPrice, 0) : newPrice;
    }

    // ─── Navigation Properties ───
    public ICollection<ProductBarcode> Barcodes { get; set; } = new List<ProductBarcode>();
    public ICollection<ProductUnit> Units { get; set; } = new List<ProductUnit>();
    public ICollection<ProductVariant> Variants { get; set; } = new List<ProductVariant>();
    /// <summary>
    /// The Active* properties take the first promotion in collection order that is active, has no
    /// ProductVariantId, and whose StartDate to EndDate range holds DateTime.UtcNow. A null EndDate
    /// never expires. Dates are compared as UTC.
    /// </summary>
    public ICollection<Promotion> Promotions { get; set; } = new List<Promotion>();
    public ICollection<InvoiceItem> InvoiceItems { get; set; } = new List<InvoiceItem>();
    public ICollection<StockMovement> StockMovements { get; set; } = new List<StockMovement>();
    public ICollection<OpenedProductItem> OpenedItems { get; set; } = new List<OpenedProductItem>();
}
