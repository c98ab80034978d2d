namespace JalneVik.Core.Entities;

/// <summary>
/// أنواع قيود سجل تعديلات الدين (AdjustmentType في جدول DebtAdjustments).
/// </summary>
public static class DebtAdjustmentKind
{
    /// <summary>
    /// These are stored as text, so renaming a value stops it matching rows already saved.
    /// </summary>
    public const string Opening = "Opening";
    public const string UpdateOpening = "UpdateOpening";
    public const string CreditPaidOut = "CreditPaidOut";
}
