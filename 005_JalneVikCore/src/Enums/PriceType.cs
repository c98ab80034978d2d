namespace JalneVik.Core.Enums;

/// <summary>
/// The values are implicit: Retail is 0 and Wholesale is 1. Keep this order.
/// </summary>
public enum PriceType
{
    Retail,     // قطاعي
    Wholesale   // جملة
}
