namespace JalneVik.Core.Enums;

/// <summary>
/// The implicit values make Permanent = 0 the default of an unset mode.
/// </summary>
public enum ProductDeletionMode
{
    Permanent, // حذف نهائي (للأصناف الجديدة)
    Archive    // أرشفة (إخفاء للأصناف المستخدمة)
}
