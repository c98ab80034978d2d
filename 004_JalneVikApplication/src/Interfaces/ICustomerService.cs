/*
 * Contract for customer records, search, paging, purchase totals and customer payments.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface ICustomerService
{
    Task<IEnumerable<Customer>> GetAllAsync();
    Task<IEnumerable<Customer>> GetAllWithStatsAsync();
    Task<IEnumerable<Customer>> SearchAsync(string query);
    /// <summary>
    /// Sorts are (column, descending) pairs; the tuple returns one page plus the total row count
    /// used for paging.
    /// </summary>
    Task<(IEnumerable<Customer> Items, int TotalCount)> GetPagedCustomersAsync(string? search, string? statusFilter,
        string? debtFilter, List<(string Column, bool Descending)>? sorts, int page, int pageSize);
    Task<Customer?> GetByIdAsync(int id);
    Task<Customer> CreateAsync(Customer customer);
    Task<Customer> UpdateAsync(Customer customer);
    Task DeleteAsync(int id);
    Task<decimal> GetTotalPurchasesAsync(int customerId);
    /// <summary>
    /// userId defaults to 1 when the caller leaves it out.
    /// </summary>
    Task RecordPaymentAsync(int customerId, decimal amount, string? notes = null, int userId = 1);
    Task VoidPaymentAsync(int paymentId, int userId, string reason, int? currentSessionId = null);
}
