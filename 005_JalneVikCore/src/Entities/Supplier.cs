using System;
using System.Collections.Generic;

namespace JalneVik.Core.Entities;

/// <summary>
/// TotalDebt is what the shop owes the supplier, as the supplier ledger keeps it.
/// </summary>
public class Supplier
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? Address { get; set; }
    public decimal TotalDebt { get; set; }
    public bool IsActive { get; set; } = true;

    // Fiscal identifiers
    public string? Rc { get; set; }
    public string? Nif { get; set; }
    public string? Nis { get; set; }

    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    // Navigation
    public ICollection<PurchaseOrder> PurchaseOrders { get; set; } = new List<PurchaseOrder>();
}
