/*
 * Holds one session's cash figures: the opening balance, a total for each kind of money movement,
 * including cancelled and voided ones, and the expected balance.
 */
namespace JalneVik.Application.DTOs;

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
    public decimal CancelledSales { get; set; }
    public decimal VoidedSupplierPayments { get; set; }
    public decimal VoidedCustomerPayments { get; set; }
    public decimal CancelledPurchaseOrders { get; set; }
    /// <summary>
    /// Stored as given; nothing here computes it from the fields above.
    /// </summary>
    public decimal ExpectedBalance { get; set; }
}
