/*
 * Immutable records carrying the data to add or void manual debt adjustments.
 */
namespace JalneVik.Server;

internal record AddManualDebtRequest(
    int CustomerId,
    decimal Amount,
    string Reason,
    int UserId);

internal record VoidManualDebtRequest(
    int AdjustmentId,
    string VoidReason,
    int UserId);
