using System;
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

/// <summary>
/// One audited action. OldValues and NewValues hold JSON snapshots where the action has them.
/// </summary>
public class AuditLog
{
    public int Id { get; set; }
    public int? UserId { get; set; }
    public string UserName { get; set; } = string.Empty;
    public AuditActionType ActionType { get; set; }
    public string EntityName { get; set; } = string.Empty;
    public string? EntityId { get; set; }
    public string? Details { get; set; }
    public string? OldValues { get; set; }
    public string? NewValues { get; set; }
    public string? Notes { get; set; }
    public DateTime Timestamp { get; set; } = DateTime.UtcNow;
    public string? MachineName { get; set; }
}
