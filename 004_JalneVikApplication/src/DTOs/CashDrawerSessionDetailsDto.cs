/*
 * Bundles one cash drawer session for display: a totals summary plus its invoices, debt payments,
 * activities and drawer transactions, with expenses, supplier payments and returns kept in lists
 * separate from the general Transactions list.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.DTOs;

public class CashDrawerSessionDetailsDto
{
    public CashDrawerSessionSummaryDto Summary { get; set; } = new();
    /// <summary>
    /// Every collection starts empty, so an unfilled section enumerates as nothing rather than
    /// null.
    /// </summary>
    public IEnumerable<SalesReportDto> Invoices { get; set; } = new List<SalesReportDto>();
    public IEnumerable<DebtPaymentDto> DebtPayments { get; set; } = new List<DebtPaymentDto>();
    public IEnumerable<SessionActivityDto> Activities { get; set; } = new List<SessionActivityDto>();
    public IEnumerable<CashDrawerTransaction> Expenses { get; set; } = new List<CashDrawerTransaction>();
    public IEnumerable<CashDrawerTransaction> SupplierPayments { get; set; } = new List<CashDrawerTransaction>();
    public IEnumerable<CashDrawerTransaction> Returns { get; set; } = new List<CashDrawerTransaction>();
    public IEnumerable<CashDrawerTransaction> Transactions { get; set; } = new List<CashDrawerTransaction>();
    public decimal TotalProductsSold { get; set; }
}
