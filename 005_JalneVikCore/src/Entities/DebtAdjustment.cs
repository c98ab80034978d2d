using System;

namespace JalneVik.Core.Entities;

/// <summary>
/// A manual line on a customer's account: a positive Amount is a debt, a negative one a credit.
/// PaidAmount is how much of it the customer ledger has settled (or, for a credit, used).
/// </summary>
public class DebtAdjustment
{
    /// <summary>The kind of the opening lines that the ledger bridge writes and rewrites.</summary>
    public const string ManualKind = "LedgerOpening";

    public int Id { get; set; }
    public int CustomerId { get; set; }
    public decimal Amount { get; set; }
    public decimal PaidAmount { get; set; }
    public string? Kind { get; set; }
    public string Reason { get; set; } = string.Empty;
    public DateTime Date { get; set; } = DateTime.UtcNow;
    public int UserId { get; set; }
    public bool IsVoided { get; set; }

    // Navigation
    public Customer Customer { get; set; } = null!;
}
