/*
 * Request body for voiding a supplier payment; session id is optional.
 */
namespace JalneVik.Server
{
    internal record VoidSupplierPaymentRequest(
        int PaymentId,
        int UserId,
        string Reason,
        int? CurrentSessionId);
}
