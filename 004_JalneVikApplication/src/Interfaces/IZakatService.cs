/*
 * Declares three queries: inventory market value, customer receivables and total payables.
 */
using JalneVik.Application.DTOs;

namespace JalneVik.Application.Interfaces
{
    public interface IZakatService
    {
        Task<decimal> GetInventoryMarketValueAsync();
        Task<List<CustomerDebtDto>> GetReceivablesAsync();
        Task<decimal> GetTotalPayablesAsync();
    }
}
