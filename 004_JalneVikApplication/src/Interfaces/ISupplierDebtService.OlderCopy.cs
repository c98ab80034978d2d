/*
 * Declares asynchronous supplier-debt operations: recording and voiding payments, adding and
 * voiding manual debt adjustments, reading history and statement ledgers, recalculating debt and
 * getting the current balance.
 */
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Interfaces;

public interface ISupplierDebtService
{
    /// <summary>
    /// paymentMethod defaults to Cash and affectsCashDrawer to true when omitted, the same defaults
    /// purchase-order receiving uses.
    /// </summary>
    Task<SupplierPayment> RecordPaymentAsync(int supplierId, decimal amount, string? notes, int userId, PaymentMethod paymentMethod = PaymentMethod.Cash, bool affectsCashDrawer = true);
    Task AddManualDebtAsync(int supplierId, decimal amount, string? reason, int userId);
    Task VoidManualDebtAsync(int adjustmentId, string? voidReason, int userId);
    Task<IEnumerable<SupplierDebtAdjustment>> GetManualDebtsAsync(int supplierId);
    Task<IEnumerable<DebtHistoryItemDto>> GetDebtHistoryAsync(int supplierId);
    Task<List<DebtHistoryItemDto>> GetDebtStatementLedgerAsync(int supplierId);
    Task RecalculateDebtAsync(int supplierId);
    Task<decimal> GetCurrentBalanceAsync(int supplierId);
    Task VoidPaymentAsync(int paymentId, int userId, string reason, int? currentSessionId = null);
}
