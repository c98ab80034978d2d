using System;
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

/// <summary>
/// Money a customer paid against their debt. InvoiceId, when set, names the invoice the payment
/// was taken for; the customer ledger spends it there first.
/// </summary>
public class DebtPayment
{
    public int Id { get; set; }
    public int CustomerId { get; set; }
    public decimal Amount { get; set; }
    public DateTime PaymentDate { get; set; } = DateTime.UtcNow;
    public PaymentMethod PaymentMethod { get; set; }
    public bool AffectsCashDrawer { get; set; } = true;
    public int? InvoiceId { get; set; }
    public int? CashDrawerSessionId { get; set; }
    public int UserId { get; set; }
    public string? Notes { get; set; }
    public bool IsVoided { get; set; }

    // Navigation
    public Customer Customer { get; set; } = null!;
    public Invoice? Invoice { get; set; }
    public User User { get; set; } = null!;
}
