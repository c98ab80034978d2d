/*
 * Contract for a customer's debt: payments, manual debts and their voiding, history, statement
 * ledger, recalculation, credit payout and balance.
 */
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Interfaces;

public interface IDebtService
{
    /// <summary>
    /// Defaults to cash and to affecting the cash drawer; invoiceIds is optional and null by
    /// default.
    /// </summary>
    Task RecordPaymentAsync(int customerId, decimal amount, string notes, int userId,
        PaymentMethod paymentMethod = PaymentMethod.Cash, bool affectsCashDrawer = true,
        IReadOnlyList<int>? invoiceIds = null);
    Task AddManualDebtAsync(int customerId, decimal amount, string reason, int userId);
    Task VoidManualDebtAsync(int adjustmentId, string voidReason, int userId);
    Task<IEnumerable<DebtAdjustment>> GetManualDebtsAsync(int customerId);
    Task<IEnumerable<DebtHistoryItemDto>> GetDebtHistoryAsync(int customerId);
    Task<List<DebtHistoryItemDto>> GetDebtStatementLedgerAsync(int customerId);
    Task RecalculateDebtAsync(int customerId);
    /// <summary>
    /// The drawer session id is optional.
    /// </summary>
    Task PayOutCreditAsync(int customerId, decimal amount, int? cashDrawerSessionId);
    Task<decimal> GetCurrentBalanceAsync(int customerId);
}
