using System;

namespace JalneVik.Core.Entities;

/// <summary>
/// One movement of cash in or out of the drawer. The optional ids tie it to the document that
/// caused it.
/// </summary>
public class CashDrawerTransaction
{
    public int Id { get; set; }
    public int? CashDrawerSessionId { get; set; }
    public DateTime Date { get; set; } = DateTime.UtcNow;
    public CashDrawerTransactionType Type { get; set; }
    public decimal Amount { get; set; }
    public string? Reason { get; set; }
    public string? UserId { get; set; }
    public string? UserName { get; set; }

    public int? InvoiceId { get; set; }
    public int? InvoiceReturnId { get; set; }
    public int? PurchaseOrderId { get; set; }
    public int? SupplierPaymentId { get; set; }
    public int? DebtPaymentId { get; set; }

    // Navigation
    public CashDrawerSession? CashDrawerSession { get; set; }
    public Invoice? Invoice { get; set; }
    public InvoiceReturn? InvoiceReturn { get; set; }
    public PurchaseOrder? PurchaseOrder { get; set; }
    public SupplierPayment? SupplierPayment { get; set; }
    public DebtPayment? DebtPayment { get; set; }
}
