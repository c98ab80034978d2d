/*
 * Declares supplier debt handling: recording payments, adding and voiding manual debts, reading
 * history and statement ledgers, recalculating and reading the current balance, and voiding
 * payments.
 */
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalneVik.Application.Interfaces
{
    public interface ISupplierDebtService
    {
        /// <summary>
        /// Payment defaults to cash that affects the cash drawer; orderIds is an optional read-only
        /// list of order ids.
        /// </summary>
        Task<SupplierPayment> RecordPaymentAsync(int supplierId, decimal amount, string notes, int userId,
            PaymentMethod paymentMethod = PaymentMethod.Cash, bool affectsCashDrawer = true,
            System.Collections.Generic.IReadOnlyList<int>? orderIds = null);
            
        Task AddManualDebtAsync(int supplierId, decimal amount, string reason, int userId);

        /// <summary>Voids a prior manual debt adjustment
        /// with a recorded reason.</summary>
        Task VoidManualDebtAsync(int adjustmentId, string voidReason, int userId);

        Task<IEnumerable<SupplierDebtAdjustment>> GetManualDebtsAsync(int supplierId);

        Task<IEnumerable<DebtHistoryItemDto>> GetDebtHistoryAsync(int supplierId);

        Task<List<DebtHistoryItemDto>> GetDebtStatementLedgerAsync(int supplierId);
            
        Task RecalculateDebtAsync(int supplierId);

        Task<decimal> GetCurrentBalanceAsync(int supplierId);

        /// <summary>
        /// Takes the acting user id and a reason; currentSessionId is optional and defaults to
        /// null.
        /// </summary>
        Task VoidPaymentAsync(int paymentId, int userId, string reason, int? currentSessionId = null);
    }
}
