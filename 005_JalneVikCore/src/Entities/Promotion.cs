using System;
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

/// <summary>
/// A discount on one product, or on one of its variants when ProductVariantId is set. A null
/// EndDate never expires.
/// </summary>
public class Promotion
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public int? ProductVariantId { get; set; }
    public PromotionType DiscountType { get; set; }
    public decimal DiscountValue { get; set; }
    public PromotionTarget AppliesTo { get; set; }
    public DateTime StartDate { get; set; } = DateTime.UtcNow;
    public DateTime? EndDate { get; set; }
    public bool IsActive { get; set; } = true;
    /// <summary>Still applied at the till, but not listed on the offers display.</summary>
    public bool IsHiddenFromDisplay { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    // Navigation
    public Product Product { get; set; } = null!;
}
