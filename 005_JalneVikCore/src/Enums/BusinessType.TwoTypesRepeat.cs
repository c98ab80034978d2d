namespace JalneVik.Core.Enums
{
    /// <summary>
    /// نمط عملانية النشاط: تجزئة (سوبرماركت/بورصة/دواجن) فواتير فورية بدون تحضير،
    /// أو مطعم/كافيه بطلبات وتحضير ومحطات مطبخ. بيتحدد قبل فتح قاعدة البيانات
    /// (DatabaseWorkspace) بحيث بياناتهم ما تتخالطش خالص.
    /// </summary>
    public enum BusinessType
    {
        /// <summary>سوبرماركت / بورصة / دواجن — أصناف مباشرة بدون تحضير.</summary>
        Supermarket = 0,
        /// <summary>مطعم / كافيه — طلبات وتحضير ومحطات مطبخ ورقم أوردر.</summary>
        Restaurant = 1
    }
}
