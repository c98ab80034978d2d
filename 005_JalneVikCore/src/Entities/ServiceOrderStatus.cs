using System;

namespace JalneVik.Core.Entities;

/// <summary>
/// A step of the service workflow. IsClosed ends the order; DeductsStock takes the parts out of
/// stock when an order reaches it.
/// </summary>
public class ServiceOrderStatus
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Color { get; set; } = "#64748B";
    public int SortOrder { get; set; }
    public bool IsClosed { get; set; }
    public bool DeductsStock { get; set; }
    public bool IsActive { get; set; } = true;
    public bool IsDeleted { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
