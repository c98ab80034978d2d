using System;
using JalneVik.Core.Enums;
using JalneVik.Application.Interfaces;

namespace JalneVik.Application.DTOs;

/// <summary>
/// Projection for the activity log view/components.
/// Implements IActivityLogEntry so that audit entries can be displayed
/// alongside other activity log entries.
/// </summary>
public class AuditLogListItemDto : IActivityLogEntry
{
    public int Id { get; set; }
    public DateTime Timestamp { get; set; }
    public string UserFullName { get; set; } = string.Empty;

    public string ActionDescription { get; set; } = string.Empty;

    public AuditActionType ActionType { get; set; }

    public string EntityName { get; set; } = string.Empty;
    public string EntityId { get; set; } = string.Empty;
    public string? DetailsSnapshot { get; set; }
    public string? Notes { get; set; }

    // Computed properties for UI Styling
    public string IconKey { get; set; } = "Information";
    public string ColorKey { get; set; } = "Primary";
    public bool HasDetails { get; set; } = true;

    // --- IActivityLogEntry implementation ---
    DateTime IActivityLogEntry.ActivityTimestamp => Timestamp;
    string IActivityLogEntry.ActivityDescription => ActionDescription;
    string IActivityLogEntry.ActivityUserName => UserFullName;
    string IActivityLogEntry.ActivityIcon => IconKey;
    string IActivityLogEntry.ActivityColorKey => ColorKey;
    string? IActivityLogEntry.ActivityNotes => Notes;
}
