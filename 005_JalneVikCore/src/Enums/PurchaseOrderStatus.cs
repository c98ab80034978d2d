namespace JalneVik.Core.Enums;

/// <summary>
/// The values are implicit: Pending 0, Received 1, Cancelled 2, Deleted 3. Append new ones last.
/// </summary>
public enum PurchaseOrderStatus
{
    Pending,    // قيد الانتظار (طلب أولي)
    Received,   // تم الاستلام (تحويل لفاتورة مشتريات)
    Cancelled,   // تم الإلغاء
    Deleted,     // تم الحذف
    Completed = Received
}
