namespace JalneVik.Core.Enums;

/// <summary>
/// Cash = 0 is the default for an unset method.
/// </summary>
public enum PaymentMethod
{
    Cash = 0,
    Check = 1, // شيك
    Card = 2,
    BankTransfer = 3
}
