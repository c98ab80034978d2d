namespace JalneVik.Core.Enums;

/// <summary>
/// There are only two methods, and Cash = 0 is the default for an unset method.
/// </summary>
public enum PaymentMethod
{
    Cash = 0,
    Check = 1 // شيك
}
