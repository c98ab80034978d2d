/*
 * Groups one cash drawer session's records for display: a totals summary plus lists of invoices,
 * debt payments, activities and raw CashDrawerTransaction entities. Every list starts empty and
 * Summary starts as a zero-filled object.
 */
using System.Collections.Generic;
using JalneVik.Core.Entities;

namespace JalneVik.Application.DTOs;

public class CashDrawerSessionDetailsDto
{
    public CashDrawerSessionSummaryDto Summary { get; set; } = new();
    public IEnumerable<SalesReportDto> Invoices { get; set; } = new List<SalesReportDto>();
    public IEnumerable<DebtPaymentDto> DebtPayments { get; set; } = new List<DebtPaymentDto>();
    public IEnumerable<SessionActivityDto> Activities { get; set; } = new List<SessionActivityDto>();
    
    /// <summary>
    /// These four lists expose the entity type itself rather than a DTO, so changes to that entity
    /// reach every consumer.
    /// </summary>
    public IEnumerable<CashDrawerTransaction> Expenses { get; set; } = new List<CashDrawerTransaction>();
    public IEnumerable<CashDrawerTransaction> SupplierPayments { get; set; } = new List<CashDrawerTransaction>();
    public IEnumerable<CashDrawerTransaction> Returns { get; set; } = new List<CashDrawerTransaction>();
    public IEnumerable<CashDrawerTransaction> Transactions { get; set; } = new List<CashDrawerTransaction>();
    public decimal TotalProductsSold { get; set; }
}

public class CashDrawerSessionSummaryDto
{
    public int SessionId { get; set; }
    public decimal OpeningBalance { get; set; }
    public decimal CashSales { get; set; }
    public decimal DebtPayments { get; set; }
    public decimal ManualIn { get; set; }
    public decimal ManualOut { get; set; }
    public decimal Expenses { get; set; }
    public decimal SupplierPayments { get; set; }
    public decimal Returns { get; set; }
    /// <summary>
    /// Stored as its own value; nothing here derives it from the other totals, so whoever fills the
    /// summary must set it too.
    /// </summary>
    public decimal ExpectedBalance { get; set; }
}
