/*
 * Declares the invoice contract. It covers creating, processing and fetching invoices, numbering,
 * and suspending invoices and reading or deleting suspended ones. It also covers stock updates
 * after a sale, voiding, soft deletion, per-item returns and exchanges with undo, and
 * unpaid-invoice lookup by customer. Every operation is asynchronous, and the return, exchange and
 * undo calls each take a nullable cash drawer session id.
 */
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IInvoiceService
{
    Task<Invoice> CreateInvoiceAsync(Invoice invoice);
    Task<Invoice?> GetByIdAsync(int id);
    Task<List<Invoice>> GetTodayInvoicesAsync();
    Task<List<Invoice>> GetByDateRangeAsync(DateTime from, DateTime to);
    Task<string> GenerateInvoiceNumberAsync();

    Task<int> ReserveOrderNumberAsync();

    Task<SuspendedInvoice> SuspendInvoiceAsync(SuspendedInvoice suspended);
    Task<List<SuspendedInvoice>> GetSuspendedInvoicesAsync();
    Task<SuspendedInvoice?> GetSuspendedInvoiceByIdAsync(int id);
    Task<bool> DeleteSuspendedInvoiceAsync(int id);

    Task UpdateStockAfterSaleAsync(List<InvoiceItem> items, int userId);
    /// <summary>
    /// The reason may be null, and currentSessionId may be left out; it then defaults to null.
    /// </summary>
    Task VoidInvoiceAsync(int invoiceId, int userId, string? reason,
        int? currentSessionId = null);
    Task SoftDeleteInvoiceAsync(int invoiceId, int userId, string? reason,
        int? currentSessionId = null);

    Task<Invoice> ProcessInvoiceAsync(Invoice invoice, int? sessionId = null);

    // Full/partial return and exchange.
    Task<ReturnableInfo?> GetReturnableInfoAsync(int invoiceItemId);
    /// <summary>
    /// Quantity is a decimal, so a part of a line's quantity can be passed, and restock is a
    /// separate flag.
    /// </summary>
    Task<ReturnItemResult> ReturnItemAsync(
        int invoiceItemId,
        decimal quantity,
        bool restock,
        string reason,
        int? cashDrawerSessionId);
    Task<ExchangeItemResult> ExchangeItemAsync(
        int invoiceItemId,
        int newVariantId,
        decimal quantity,
        int? cashDrawerSessionId);
    /// <summary>
    /// Undoes one return or exchange (stock, drawer money, the invoice's returned amount).
    /// </summary>
    Task<UndoReturnResult> UndoReturnAsync(int invoiceReturnId, int? cashDrawerSessionId);
    Task<InvoiceReturnsInfo> GetInvoiceReturnsAsync(int invoiceId);

    Task<IEnumerable<Invoice>> GetUnpaidByCustomerIdAsync(int customerId);
}
