/*
 * Declares the asynchronous contract for invoices: creating, processing and numbering them,
 * reading them by id, day or date range, parking suspended invoices, voiding or soft-deleting,
 * adjusting stock after a sale and listing a customer's unpaid ones.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IInvoiceService
{
    Task<Invoice?> CreateInvoiceAsync(Invoice invoice);
    Task<Invoice?> GetByIdAsync(int id);
    Task<List<Invoice>> GetTodayInvoicesAsync();
    Task<List<Invoice>> GetByDateRangeAsync(DateTime from, DateTime to);
    Task<string> GenerateInvoiceNumberAsync();
    Task<SuspendedInvoice> SuspendInvoiceAsync(SuspendedInvoice suspended);
    Task<List<SuspendedInvoice>> GetSuspendedInvoicesAsync();
    Task<SuspendedInvoice?> GetSuspendedInvoiceByIdAsync(int id);
    Task<bool> DeleteSuspendedInvoiceAsync(int id);
    Task UpdateStockAfterSaleAsync(List<InvoiceItem> items, int userId);
    /// <summary>
    /// currentSessionId may be omitted and is then null; SoftDeleteInvoiceAsync takes the same four
    /// arguments with the same default.
    /// </summary>
    Task VoidInvoiceAsync(int invoiceId, int userId, string reason, int? currentSessionId = null);
    Task SoftDeleteInvoiceAsync(int invoiceId, int userId, string reason, int? currentSessionId = null);
    Task<Invoice?> ProcessInvoiceAsync(Invoice invoice, int? sessionId = null);
    Task<IEnumerable<Invoice>> GetUnpaidByCustomerIdAsync(int customerId);
}
