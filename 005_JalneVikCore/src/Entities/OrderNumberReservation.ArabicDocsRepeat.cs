using System;

namespace JalneVik.Core.Entities
{
    /// <summary>
    /// رقم أوردر محجوز لعميل الدور على الجهاز كله — مقيم الدرج على اللابتوب
    /// وباقي الكاشيرين على حجزوا طلب فوراً (يحجزه السيرفر من SQL Server فيختفي
    /// عند الباقين) قبل ما ياخدوا رقم أوردرهم. الرقم يتحرر لو مالحقش طبع
    /// (انقطع النت) أو الدرج تقفل من غير دفع (الكاشير يتنازل).
    /// </summary>
    public class OrderNumberReservation
    {
        /// <summary>
        /// Number is the reserved order number itself. Id is only the row key.
        /// </summary>
        public int Id { get; set; }
        public int Number { get; set; }
        /// <summary>
        /// Stored in UTC, so any comparison of reservation age must use UtcNow.
        /// </summary>
        public DateTime ReservedAt { get; set; } = DateTime.UtcNow;

        public OrderNumberReservation() { }
    }
}
