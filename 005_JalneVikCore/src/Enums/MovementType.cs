namespace JalneVik.Core.Enums;

/// <summary>
/// The values are explicit. Return (4) is a sales return, not a purchase return.
/// </summary>
public enum MovementType
{
    In = 0,           // وارد شراء أو إضافة
    Out = 1,          // صادر بيع
    Adjustment = 2,   // تسوية جرد
    WriteOff = 3,     // إتلاف
    Return = 4,       // مرتجع مبيعات
    Set = 5,          // a stock count: sets the quantity
    Purchase = In,
    StockIn = In,
    Sale = Out,
    Damage = WriteOff,
    Exit = Out,
    Entry = In
}
