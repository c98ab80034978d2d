/*
 * Two service order payment kinds: Deposit is 0 and Refund is 1.
 */
namespace JalneVik.Core.Enums;

public enum ServiceOrderPaymentKind
{
    Deposit = 0,
    Refund = 1
}
