namespace JalneVik.Core.Entities
{
    /// <summary>ماذا تكون محاسبياً — يحدد أين تظهر في تقرير الربح.</summary>
    public enum ChargeProfitEffect
    {
        /// <summary>إيراد إضافي — يدخل في هامش الربح (خدمة، توصيل…).</summary>
        Income = 0,
        /// <summary>تكلفة إضافية تدفعها المحل — تخصم من الربح (رسوم بطاقة…).</summary>
        Expense = 1,
        /// <summary>لا يؤثر على الربح — زائد على الربح، أجور الأصناف…</summary>
        Excluded = 2,
        Positive = Income,
        Adds = Income,
        Negative = Expense,
        Reduces = Expense,
        Neutral = Excluded
    }

    /// <summary>
    /// A charge attached to one invoice; Label is kept on the row itself, so the invoice still
    /// shows its own text after the charge type list changes.
    /// </summary>
    public class InvoiceCharge
    {
        public int Id { get; set; }

        public int InvoiceId { get; set; }

        /// <summary>مصدر التكلفة إن كانت من قائمة (مؤجرة) — تعرف الشركة لمن تدفعها.</summary>
        public int? ChargeTypeId { get; set; }

        /// <summary>الاسم المختصر مسجّلاً على الفاتورة (مثل: تكلفة الطلب، أجور التوصيل).</summary>
        public string Label { get; set; } = string.Empty;

        public decimal Amount { get; set; }

        /// <summary>
        /// Holds a decimal here, although ChargeProfitEffect is an int-backed enum with values 0, 1
        /// and 2.
        /// </summary>
        public decimal ProfitEffect { get; set; }
    }
}
