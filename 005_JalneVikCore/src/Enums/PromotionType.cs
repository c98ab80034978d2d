namespace JalneVik.Core.Enums;

/// <summary>
/// The numbers differ from DiscountType: here Percentage is 0, while there it is 1.
/// </summary>
public enum PromotionType
{
    Percentage = 0,   // نسبة مئوية
    FixedAmount = 1,  // مبلغ خصم ثابت
    Amount = FixedAmount
}
