namespace JalneVik.Application.DTOs;

/// <summary>Where a discount is spread across an invoice's line items when applied to the subtotal/total.</summary>
public enum DiscountScope
{
    /// <summary>
    /// Reordering these members changes their integer values, so anything stored as a number would
    /// shift.
    /// </summary>
    PartsFirst,
    ServiceOnly,
    Proportional
}
