namespace JalneVik.Core.Enums;

/// <summary>
/// This is separate from PaymentMethod: it records whether the amount is paid now or owed, not the
/// means of payment.
/// </summary>
public enum PaymentType
{
    Cash = 0, // نقداً (صافي الدفع)
    Debt = 1, // دين (آجل على العميل أو المورد)
    Credit = Debt,
    OnAccount = Debt
}
