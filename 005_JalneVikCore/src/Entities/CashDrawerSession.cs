using System;
using System.Collections.Generic;

namespace JalneVik.Core.Entities;

/// <summary>
/// One shift of the cash drawer. ClosedAt null means the shift is still open.
/// </summary>
public class CashDrawerSession
{
    public int Id { get; set; }
    public int UserId { get; set; }
    public DateTime OpenedAt { get; set; } = DateTime.UtcNow;
    public DateTime? ClosedAt { get; set; }
    public decimal OpeningBalance { get; set; }
    /// <summary>Set when the shift closes: what the drawer should hold, and what was counted.</summary>
    public decimal? ExpectedBalance { get; set; }
    public decimal? ActualBalance { get; set; }
    public decimal? Variance { get; set; }
    public string? Notes { get; set; }

    // Navigation
    public User User { get; set; } = null!;
    public ICollection<CashDrawerTransaction> Transactions { get; set; } = new List<CashDrawerTransaction>();
}
