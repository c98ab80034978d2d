namespace JalneVik.Core.Enums;

/// <summary>
/// Completed = 0 is the default, so a new invoice starts as Completed unless set otherwise.
/// </summary>
public enum InvoiceStatus
{
    Completed = 0, // مكتملة (نهائية)
    Suspended = 1, // معلقة (غير مسجلة في الصندوق)
    Cancelled = 2, // ملغاة (مرتجعة)
    Proforma = 3,
    Active = Completed,
    Draft = Completed,
    Open = Completed,
    Issued = Completed
}
