using JalneVik.Core.Entities;

namespace JalneVik.Application.Helpers;

/// <summary>
/// Rules every sale-return flow shares, so the different return paths cannot
/// drift apart.
/// </summary>
public static class ReturnRules
{
    /// <summary>
    /// The name of a price-adjustment line. Such a line has no product, no
    /// service item and no cost of its own, and is not returnable.
    /// </summary>
    public const string PriceAdjustmentName = "Price adjustment";

    /// <summary>
    /// A null item is never returnable.
    /// </summary>
    public static bool IsReturnable(InvoiceItem? item)
        => item != null && !IsPriceAdjustment(item);

    /// <summary>
    /// All four conditions must hold. A line with this name that has a product, a service item or a
    /// cost counts as an ordinary item and can be returned.
    /// </summary>
    public static bool IsPriceAdjustment(InvoiceItem item)
        => item.ProductName == PriceAdjustmentName
            && item.SourceProductId == null
            && item.SourceServiceItemId == null
            && item.CostPrice == 0;

    public static bool ByWeight(InvoiceItem item) => item.UnitType == Core.Enums.UnitType.Weight;

    /// <summary>
    /// Whether a quantity is valid for an item's own unit: whole for a counted
    /// item, three decimal places for a weighed one.
    /// </summary>
    public static bool IsValidQuantity(InvoiceItem item, decimal quantity)
    {
        // Zero and negative quantities are always invalid.
        if (quantity <= 0) return false;
        // A weighed quantity may have up to three decimals, so 1.25 passes and 1.2505 fails. A
        // counted quantity must be within 0.0001 of a whole number.
        return ByWeight(item)
            ? quantity == decimal.Round(quantity, 3)
            : Math.Abs(quantity - decimal.Round(quantity)) <= 0.0001m;
    }
}
