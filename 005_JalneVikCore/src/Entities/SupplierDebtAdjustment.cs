namespace JalneVik.Core.Entities;

/// <summary>
/// Manual adjustment to a supplier's balance, with the amount, the part already paid, a reason, the
/// recording user and a void flag.
/// </summary>
public class SupplierDebtAdjustment
{
    public int Id { get; set; }
    public int SupplierId { get; set; }
    public decimal Amount { get; set; }
    public decimal PaidAmount { get; set; }
    public string? Kind { get; set; }
    public string Reason { get; set; } = "";
    public DateTime Date { get; set; } = DateTime.UtcNow;
    public int UserId { get; set; }
    public bool IsVoided { get; set; }

    public Supplier Supplier { get; set; } = null!;
    public User User { get; set; } = null!;

    // Values stored in Kind.
    public const string KindCredit = "Credit";
    public const string KindDebit = "Debit";

    /// <summary>
    /// Nested constant kept separate from the two Kind values above.
    /// </summary>
    public static class AdjustmentKind
    {
        public const string ExistingDebt = "ExistingDebt";
    }
}
