/*
 * Contract for writing audit entries and reading them back, either as a filtered, paged list or as
 * one full row.
 */
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Interfaces;

public interface IAuditService
{
    Task LogAsync(AuditActionType action, string entityName, string entityId, string details,
        string? oldValues = null, string? newValues = null, string? notes = null);
    /// <summary>
    /// Unlike LogAsync, the caller names the acting user here; userId may be null.
    /// </summary>
    Task LogExplicitAsync(int? userId, string userName, AuditActionType action, string entityName, string? entityId,
        string details, string? oldValues = null, string? newValues = null, string? notes = null);
    Task<List<AuditLogListItemDto>> GetAuditLogsAsync(DateTime? from = null, DateTime? to = null, int? userId = null,
        AuditActionType? type = null, string? entity = null, string? search = null, int page = 1, int pageSize = 50,
        bool ascending = false);
    /// <summary>
    /// Returns null when no row has that id.
    /// </summary>
    Task<AuditLog?> GetAuditLogByIdAsync(int id);
}
