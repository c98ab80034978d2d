namespace JalneVik.Core.Entities
{
    /// <summary>
    /// نوع كمية الرسوم — قابل للتوسع (مثلاً Product لاحقاً في باكشيش).
    /// مخزّن كـ int في قاعدة البيانات، فأي قيمة جديدة لازم تتضاف في الآخر بس
    /// عشان الأرقام اللي موجودة ما تتغيرش.
    /// </summary>
    public enum ChargeAmountMode
    {
        /// <summary>مبلغ ثابت ينضاف للفاتورة مرة واحدة.</summary>
        Fixed = 0,

        /// <summary>نسبة من قيمة الفاتورة قبل احتساب هذه الرسوم.</summary>
        Percent = 1,

        /// <summary>يُسأل الموظف عن المبلغ وقت الفاتورة (كل مرة ممكن يختلف).</summary>
        Ask = 2,

        Percentage = Percent,
        FixedPerInvoice = Fixed,
        Waived = Ask,

        GrossProfit = 3
    }
}
