/*
 * Contract for opening and closing a user's drawer session, recording movements in it, and reading
 * its summary, details and history.
 */
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface ICashDrawerService
{
    Task<CashDrawerSession> StartSessionAsync(decimal openingBalance, int userId, string? notes = null);
    Task EndSessionAsync(int sessionId, decimal actualBalance, string? notes = null);
    /// <summary>
    /// The optional ids tie the movement to a purchase order, supplier payment, invoice, debt
    /// payment or invoice return.
    /// </summary>
    Task RecordTransactionAsync(int sessionId, decimal amount, CashDrawerTransactionType type, string reason,
        int? purchaseOrderId = null, int? supplierPaymentId = null, int? invoiceId = null, int? debtPaymentId = null,
        int? invoiceReturnId = null);
    Task<CashDrawerSession?> GetCurrentSessionAsync(int userId);
    Task<bool> HasOpenSessionAsync(int userId);
    Task<CashDrawerSessionSummaryDto?> GetSessionSummaryAsync(int sessionId);
    Task<CashDrawerSessionDetailsDto?> GetSessionDetailsAsync(int sessionId);
    Task<IEnumerable<CashDrawerSession>> GetSessionHistoryAsync(int? userId = null);
    /// <summary>
    /// Details are looked up by id together with a type string.
    /// </summary>
    Task<TransactionDetailsDto?> GetTransactionDetailsAsync(int id, string type);
}
