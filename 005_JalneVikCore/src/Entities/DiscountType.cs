/*
 * Discount kinds. Amount is an alias of FixedAmount, and both equal 2.
 */
namespace JalneVik.Core.Entities;

public enum DiscountType
{
    None = 0,
    Percentage = 1,
    FixedAmount = 2,
    Amount = FixedAmount
}
