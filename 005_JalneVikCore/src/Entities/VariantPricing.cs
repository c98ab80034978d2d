using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

/// <summary>
/// Prices of a product variant: the variant's own price when it has one, otherwise the product's;
/// "Effective" applies the active promotion (the variant's own first, then the product-wide one).
/// </summary>
public static class VariantPricing
{
    public static decimal ListRetail(Product product, ProductVariant variant) => variant.RetailPrice ?? product.RetailPrice;

    public static decimal ListWholesale(Product product, ProductVariant variant) => variant.WholesalePrice ?? product.WholesalePrice ?? 0m;

    public static decimal Cost(Product product, ProductVariant variant) => variant.PurchasePrice ?? product.PurchasePrice;

    public static decimal EffectiveRetail(Product product, ProductVariant variant)
    {
        var promotion = ActivePromotion(product, variant, PromotionTarget.Retail);
        return promotion == null ? ListRetail(product, variant) : Apply(ListRetail(product, variant), promotion);
    }

    public static decimal EffectiveWholesale(Product product, ProductVariant variant)
    {
        var promotion = ActivePromotion(product, variant, PromotionTarget.Wholesale);
        return promotion == null ? ListWholesale(product, variant) : Apply(ListWholesale(product, variant), promotion);
    }

    /// <summary>The price a promotion starts from: its variant's (or the product's) price for its target.</summary>
    public static decimal PromotionBasePrice(Product product, Promotion promotion)
    {
        var variant = VariantOf(product, promotion);
        if (variant == null) return product.GetPromotionBasePrice(promotion);
        return promotion.AppliesTo == PromotionTarget.Wholesale ? ListWholesale(product, variant) : ListRetail(product, variant);
    }

    public static decimal PromotionalPrice(Product product, Promotion promotion) => Apply(PromotionBasePrice(product, promotion), promotion);

    /// <summary>The product's name, with the variant's when the promotion is for one variant.</summary>
    public static string PromotionName(Product product, Promotion promotion)
    {
        var variant = VariantOf(product, promotion);
        return variant == null || string.IsNullOrEmpty(variant.DisplayName) ? product.Name : product.Name + " (" + variant.DisplayName + ")";
    }

    private static ProductVariant? VariantOf(Product product, Promotion promotion) =>
        promotion.ProductVariantId == null ? null : product.Variants?.FirstOrDefault(v => v.Id == promotion.ProductVariantId);

    private static Promotion? ActivePromotion(Product product, ProductVariant variant, PromotionTarget target)
    {
        var now = DateTime.UtcNow;
        bool Active(Promotion p) => p.IsActive && (p.AppliesTo == target || p.AppliesTo == PromotionTarget.Both)
            && p.StartDate <= now && (p.EndDate == null || p.EndDate >= now);
        return product.Promotions?.FirstOrDefault(p => p.ProductVariantId == variant.Id && Active(p))
            ?? product.Promotions?.FirstOrDefault(p => p.ProductVariantId == null && Active(p));
    }

    /// <summary>Same rule as Product's own promotions: percentage or fixed amount, rounded to a whole unit.</summary>
    private static decimal Apply(decimal price, Promotion promotion)
    {
        var newPrice = promotion.DiscountType == PromotionType.Percentage
            ? price - price * (promotion.DiscountValue / 100m)
            : Math.Max(0m, price - promotion.DiscountValue);
        return Math.Round(newPrice, 0);
    }
}
