namespace JalneVik.Core.Entities;

/// <summary>
/// With Percent, a 5% charge on an invoice total of 200 adds 10.
/// </summary>
public enum ChargeAmountMode
{
    Fixed = 0,      // مبلغ ثابت
    Percent = 1,    // نسبة من إجمالي الفاتورة
    Ask = 2         // يطلب المبلغ يدوياً
}

/// <summary>
/// كيف يُعامل الشارج المالي في التقرير: إيراد أو مصروف زيادة على التكلفة أو مستبعد من الربح.
/// </summary>
public enum ChargeProfitEffect
{
    /// <summary>يُضاف إلى المبيعات (دخل إضافي مثل الخدمة 5٪ وخدمة التوصيل).</summary>
    Income = 0,
    /// <summary>يُضاف إلى مصاريف الفاتورة مع التكلفة (مثل رسوم الوساطة 2٪ للمورد).</summary>
    Expense = 1,
    /// <summary>لا يؤثر على صافي الربح (مثل الضريبة إذا أردت إبقاءها خارج الربح).</summary>
    Excluded = 2
}
