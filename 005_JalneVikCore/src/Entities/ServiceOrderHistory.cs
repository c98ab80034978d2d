using System;

namespace JalneVik.Core.Entities;

/// <summary>
/// One status change of a service order. StatusName is a snapshot, so the entry keeps its label
/// when the status is renamed or deleted.
/// </summary>
public class ServiceOrderHistory
{
    public int Id { get; set; }
    public int ServiceOrderId { get; set; }
    public int? StatusId { get; set; }
    public string StatusName { get; set; } = string.Empty;
    public int? UserId { get; set; }
    public string? UserName { get; set; }
    public string? Note { get; set; }
    public DateTime ChangedAt { get; set; } = DateTime.UtcNow;
}
