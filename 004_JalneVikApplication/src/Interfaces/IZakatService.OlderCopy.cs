/*
 * Declares asynchronous totals for inventory market value and payables, plus a receivables list.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IZakatService
{
    Task<decimal> GetInventoryMarketValueAsync();
    Task<List<CustomerDebtDto>> GetReceivablesAsync();
    Task<decimal> GetTotalPayablesAsync();
}
