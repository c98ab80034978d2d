/*
 * Records audit entries and reads them back for a paged grid. LogAsync takes the acting user from
 * the current session, while LogExplicitAsync takes it from its caller; both translate the details
 * text with the localizer's current language and hand everything to WriteLogAsync, which saves one
 * AuditLog row and swallows any failure. GetAuditLogsAsync builds a filtered, time-ordered query,
 * pages it in the database, then maps each row to a grid DTO with translated description, icon and
 * color keys. Each method creates and disposes its own context from the factory, so no context is
 * shared between calls.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using System.Linq.Expressions;

namespace JalneVik.Application.Services;

public class AuditService : IAuditService
{
    /// <summary>
    /// Each reading or writing method opens its own context from this factory and disposes it when
    /// the method ends.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    /// <summary>
    /// Read only by LogAsync to find the acting user.
    /// </summary>
    private readonly IUserSession _userSession;
    private readonly IStringLocalizer _localizer;

    public AuditService(IDbContextFactory<JalneVikDbContext> contextFactory, IUserSession userSession, IStringLocalizer localizer)
    {
        _contextFactory = contextFactory;
        _userSession = userSession;
        _localizer = localizer;
    }

    /// <summary>
    /// With no current user, UserId is stored as null and the user name falls back to
    /// Strings.Log_SystemShort.
    /// </summary>
    public async Task LogAsync(AuditActionType action, string entityName, string entityId, string details, string? oldValues = null, string? newValues = null, string? notes = null)
    {
        var currentUser = _userSession.CurrentUser;
        var translatedNotes = _localizer.TranslateLogDetails(details, _localizer.CurrentLanguage, Strings.Log_Reason);

        await WriteLogAsync(
            currentUser?.Id, 
            currentUser?.FullName ?? Strings.Log_SystemShort, 
            action, 
            entityName, 
            entityId, 
            translatedNotes, 
            oldValues, 
            newValues, 
            notes);
    }

    /// <summary>
    /// Same path as LogAsync, but the user id and name come from the caller, the session is not
    /// read, and entityId may be null.
    /// </summary>
    public async Task LogExplicitAsync(
        int? userId, 
        string userName, 
        AuditActionType action, 
        string entityName, 
        string? entityId, 
        string details, 
        string? oldValues = null, 
        string? newValues = null, 
        string? notes = null)
    {
        var translatedDetails = _localizer.TranslateLogDetails(details, _localizer.CurrentLanguage, Strings.Log_Reason);

        await WriteLogAsync(userId, userName, action, entityName, entityId, translatedDetails, oldValues, newValues, notes);
    }

    /// <summary>
    /// Shared write step for both logging methods; it returns normally whether the save succeeded
    /// or not, so callers cannot tell if an entry was stored.
    /// </summary>
    private async Task WriteLogAsync(
        int? userId, 
        string userName, 
        AuditActionType action, 
        string entityName, 
        string? entityId, 
        string details, 
        string? oldValues, 
        string? newValues, 
        string? notes)
    {
        try
        {
            // Force new context instance for truly atomic and non-intrusive logging
            using var context = await _contextFactory.CreateDbContextAsync();

            // Timestamp is UTC, so the from and to filters in GetAuditLogsAsync are compared
            // against UTC times; MachineName records the host that wrote the entry.
            var log = new AuditLog
            {
                UserId = userId,
                UserName = userName,
                ActionType = action,
                EntityName = entityName,
                EntityId = entityId,
                Details = details,
                OldValues = oldValues,
                NewValues = newValues,
                Notes = notes,
                Timestamp = DateTime.UtcNow,
                MachineName = Environment.MachineName
            };

            // Times only the Add and SaveChanges and writes the result to the console; when the
            // save throws, the catch skips this line.
            var sw = System.Diagnostics.Stopwatch.StartNew();
            context.AuditLogs.Add(log);
            await context.SaveChangesAsync();
            System.Console.WriteLine($"[PERF|AuditService] SaveChanges={sw.ElapsedMilliseconds}ms");
        }
        catch
        {
            // Logging failures must never bubble up or crash the main app
        }
    }

    /// <summary>
    /// Audit log entries, optionally filtered by date range / user / type / entity
    /// and search text, paginated on the server and projected into the grid rows.
    /// </summary>
    public async Task<List<AuditLogListItemDto>> GetAuditLogsAsync(
        DateTime? from = null,
        DateTime? to = null,
        int? userId = null,
        AuditActionType? type = null,
        string? entity = null,
        string? search = null,
        int page = 1,
        int pageSize = 50,
        bool ascending = false)
    {
        using var context = await _contextFactory.CreateDbContextAsync();

        // AsNoTracking because the rows are only read and mapped, never saved back.
        var query = context.AuditLogs.AsNoTracking().AsQueryable();

        // Both bounds are inclusive, so an entry stamped exactly at from or to is kept.
        if (from.HasValue) query = query.Where(a => a.Timestamp >= from.Value);
        if (to.HasValue) query = query.Where(a => a.Timestamp <= to.Value);
        if (userId.HasValue) query = query.Where(a => a.UserId == userId.Value);
        // The action type is compared by its integer value.
        if (type.HasValue) query = query.Where(a => (int)a.ActionType == (int)type.Value);
        if (!string.IsNullOrEmpty(entity)) query = query.Where(a => a.EntityName == entity);

        // "Search" matches user name, details, entity id and notes across all rows,
        // not just the current page.
        if (!string.IsNullOrEmpty(search))
        {
            // Lowercasing both the term and each column makes the match case-insensitive; nullable
            // columns are null-checked first, while UserName is used directly.
            var s = search.ToLower();
            query = query.Where(a =>
                a.UserName.ToLower().Contains(s) ||
                (a.Details != null && a.Details.ToLower().Contains(s)) ||
                (a.EntityId != null && a.EntityId.ToLower().Contains(s)) ||
                (a.Notes != null && a.Notes.ToLower().Contains(s)));
        }

        // Counted on the filtered query before ordering and paging, so it covers every matching
        // row rather than one page.
        var total = await query.CountAsync();

        // Newest first by default; ascending switches to oldest first.
        query = ascending ? query.OrderBy(a => a.Timestamp) : query.OrderByDescending(a => a.Timestamp);

        // Page is 1-based: page 3 with pageSize 50 skips 100 rows and takes rows 101 to 150.
        // Paging and the column projection run in the query, and the DTO mapping below runs in
        // memory after ToListAsync.
        var items = await query
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .Select(a => new
            {
                a.Id,
                a.Timestamp,
                a.UserName,
                a.Details,
                a.EntityName,
                a.EntityId,
                a.ActionType,
                a.Notes,
                a.OldValues,
                a.NewValues
            })
            .ToListAsync();

        // Null Details become Strings.Log_NoDetails before translation and a null EntityId shows
        // as Strings.Log_NoDetails, but DetailsSnapshot uses the raw id, so a null id adds an
        // empty string after Strings.Log_Colon.
        return items.Select(a => new AuditLogListItemDto
        {
            Id = a.Id,
            Timestamp = a.Timestamp,
            UserFullName = a.UserName,
            ActionDescription = _localizer.TranslateLogDetails(a.Details ?? Strings.Log_NoDetails, Strings.Log_Reason, _localizer.CurrentLanguage),
            EntityName = a.EntityName,
            EntityId = a.EntityId ?? Strings.Log_NoDetails,
            ActionType = a.ActionType,
            IconKey = GetActionIcon(a.ActionType),
            ColorKey = GetActionBadgeClass(a.ActionType),
            DetailsSnapshot = a.EntityName + Strings.Log_Colon + a.EntityId,
            Notes = a.Notes,
            HasDetails = HasDetails(a.EntityName, a.ActionType, a.OldValues, a.NewValues)
        }).ToList();
    }

    /// <summary>
    /// Single full audit log entry by Id.
    /// </summary>
    public async Task<AuditLog?> GetAuditLogByIdAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // Returns null when no entry has this id; the entity is untracked, so changes to it are
        // not saved by this context.
        return await context.AuditLogs.AsNoTracking().FirstOrDefaultAsync(a => a.Id == id);
    }

    /// <summary>
    /// Paired actions share one icon key, and any action not listed falls back to
    /// Strings.Icon_File.
    /// </summary>
    private static string GetActionIcon(AuditActionType type) => type switch
    {
        AuditActionType.UserCreated or AuditActionType.UserUpdated => Strings.Icon_Person,
        AuditActionType.UserDeleted => Strings.Icon_PersonCrossmark,
        AuditActionType.UserDeactivated or AuditActionType.UserReactivated => Strings.Icon_PersonSlash,
        AuditActionType.AssetCreated => Strings.Icon_Plus,
        AuditActionType.AssetUpdated => Strings.Icon_Pencil,
        AuditActionType.AssetDeleted or AuditActionType.AssetBulkDeleted => Strings.Icon_XCircle,
        AuditActionType.AssetBulkCreated => Strings.Icon_PlusBox,
        AuditActionType.AdminPasswordSet => Strings.Icon_Lock,
        AuditActionType.AssetBulkUpdated => Strings.Icon_PencilRuler,
        AuditActionType.SettingsUpdated => Strings.Icon_Gear,
        AuditActionType.BrandingUpdated => Strings.Icon_PaletteBrush,
        AuditActionType.LogoUpdated => Strings.Icon_Image,
        AuditActionType.RedirectionUpdated => Strings.Icon_ArrowLeftRight,
        AuditActionType.AssetBulkMasked => Strings.Icon_ToggleRight,
        AuditActionType.ApiKeyRotated or AuditActionType.ApiKeyRenamed => Strings.Icon_KeyRefresh,
        AuditActionType.ApiKeyCreated => Strings.Icon_Key,
        AuditActionType.ApiKeyRevoked or AuditActionType.ApiKeyDeleted => Strings.Icon_KeyCrossmark,
        AuditActionType.AuditLogExportedJson => Strings.Icon_Download,
        AuditActionType.AuditLogArchived or AuditActionType.AuditLogPruned => Strings.Icon_CloudUpload,
        AuditActionType.TemplateUpdated => Strings.Icon_FileText,
        _ => Strings.Icon_File
    };

    /// <summary>
    /// Actions not listed get Strings.Color_Secondary; for example AssetDeleted is Color_Danger
    /// while AssetBulkDeleted, not listed, is Color_Secondary.
    /// </summary>
    private static string GetActionBadgeClass(AuditActionType type) => type switch
    {
        AuditActionType.UserDeleted or AuditActionType.AssetDeleted or AuditActionType.AdminPasswordSet or 
        AuditActionType.AssetBulkMasked or AuditActionType.ApiKeyRevoked => Strings.Color_Danger,
        AuditActionType.AssetCreated or AuditActionType.AssetBulkCreated or AuditActionType.BrandingUpdated or 
        AuditActionType.LogoUpdated or AuditActionType.TemplateUpdated or AuditActionType.ApiKeyCreated => Strings.Color_Success,
        AuditActionType.AssetUpdated or AuditActionType.AssetBulkUpdated or AuditActionType.RedirectionUpdated or 
        AuditActionType.AuditLogExportedJson => Strings.Color_Warning,
        _ => Strings.Color_Secondary
    };

    /// <summary>
    /// True only when the entity name equals Strings.Log_Asset or Strings.Log_Redirection and the
    /// action is AssetUpdated or RedirectionUpdated; an Asset entry with AssetCreated gives false,
    /// and oldValues and newValues are not read.
    /// </summary>
    private static bool HasDetails(string entityName, AuditActionType type, string? oldValues, string? newValues)
    {
        // Content key for grid cell expansion
        if (entityName == Strings.Log_Asset || entityName == Strings.Log_Redirection)
        {
            if (type == AuditActionType.AssetUpdated || type == AuditActionType.RedirectionUpdated)
                return true;
        }

        return false;
    }
}
