namespace JalneVik.Core.Constants
{
    /// <summary>
    /// أنواع الفاتورة (الأوردر). DineIn/Takeaway/Delivery متوافقة مع
    /// الطبق/الشاشة/البورد ومصدر الديليفري — Mixed تظهر تلقائياً فقط لما تكون
    /// فواتير في الشيفت مختلطة (مثلاً ديليفري وتيك أواي) ومش بتتختار.
    /// اتفق عليها جميع نقاط الدخول في الأوردر والفاتورة.
    /// </summary>
    public static class OrderTypes
    {
        /// <summary>
        /// These string values are stored and compared as they are, so renaming one breaks records
        /// that already hold the old text.
        /// </summary>
        public const string DineIn = "DineIn";
        public const string Takeaway = "Takeaway";
        public const string Delivery = "Delivery";
        public const string Mixed = "Mixed";

        /// <summary>التالي في دورة الزرار: داخل (تيك) ← تيك أواي ← ديليفري ← داخل.</summary>
        public static string Next(string? current) => current switch
        {
            DineIn => Takeaway,
            Takeaway => Delivery,
            _ => DineIn
        };

        /// <summary>
        /// ترتيب العرض — التعتيم اللي على الشاشة/الطباعة يخيّم على الأقل خطورة
        /// (داخل بيخيّم) حتى لو طلب فيه عناصر ديليفري جنب العناصر الداخلية.
        /// Mixed آخر خط دفاع لو النوع اتحدد من قسم أكثر خطورة من القسم اللي فواتيره.
        /// </summary>
        public static int Rank(string type) => type switch
        {
            DineIn => 0,
            Takeaway => 1,
            Delivery => 2,
            _ => 3
        };
    }
}
