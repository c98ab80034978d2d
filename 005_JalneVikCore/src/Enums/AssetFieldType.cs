namespace JalneVik.Core.Enums;

/// <summary>
/// Text = 0 is the default value of an unset field type.
/// </summary>
public enum AssetFieldType
{
    Text = 0,           // نص
    Number = 1,         // رقم
    Date = 2,           // تاريخ
    Choice = 3          // اختيار من قائمة منسدلة
}
