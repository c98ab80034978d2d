/*
 * Promotion price targets. All is an alias of Both, and both equal 2.
 */
namespace JalneVik.Core.Enums;

public enum PromotionTarget
{
    Retail = 0,
    Wholesale = 1,
    Both = 2,
    All = Both
}
