/*
 * Stores audit entries and reads them back for the audit log list. Both write methods translate
 * the details text from the current language into English and pass it to CreateLogEntryAsync,
 * which saves one AuditLog row on a fresh DbContext and swallows any failure. GetAuditLogsAsync
 * filters, orders and pages the rows, then translates the stored details from English back into
 * the viewer's language and adds icon and colour keys chosen from the action type. Each public
 * method creates and disposes its own context, so no context is shared between calls.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public class AuditService : IAuditService
{
    /// <summary>
    /// Each call creates its own short-lived context from this factory instead of holding one.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    /// <summary>
    /// Supplies the acting user for LogAsync; LogExplicitAsync does not read it.
    /// </summary>
    private readonly IUserSession _userSession;
    private readonly JalneVik.Core.Interfaces.IStringLocalizer _localizer;

    public AuditService(
        IDbContextFactory<JalneVikDbContext> contextFactory, 
        IUserSession userSession,
        JalneVik.Core.Interfaces.IStringLocalizer localizer)
    {
        _contextFactory = contextFactory;
        _userSession = userSession;
        _localizer = localizer;
    }

    public async Task LogAsync(AuditActionType action, string entityName, string entityId, string details, string? oldValues = null, string? newValues = null, string? notes = null)
    {
        var user = _userSession.CurrentUser;
        // With no signed-in user, the row is written with the name System and a null user id.
        var userName = user?.FullName ?? "System";
        var userId = user?.Id;

        // PRO TRANSLATION: Convert raw keys or mixed keys into clean English at creation time
        var normalizedDetails = _localizer.TranslateLogDetails(details, _localizer.CurrentLanguage, "en");

        // Both write paths store English details text; GetAuditLogsAsync converts it back for
        // display.
        await CreateLogEntryAsync(userId, userName, action, entityName, entityId, normalizedDetails, oldValues, newValues, notes);
    }

    /// <summary>
    /// Same path as LogAsync, but the user id and name come from the caller instead of the session.
    /// </summary>
    public async Task LogExplicitAsync(int? userId, string userName, AuditActionType action, string entityName, string entityId, string details, string? oldValues = null, string? newValues = null, string? notes = null)
    {
        var normalizedDetails = _localizer.TranslateLogDetails(details, _localizer.CurrentLanguage, "en");
        await CreateLogEntryAsync(userId, userName, action, entityName, entityId, normalizedDetails, oldValues, newValues, notes);
    }

     public async Task<List<AuditLogListItemDto>> GetAuditLogsAsync(DateTime? from = null, DateTime? to = null, int? userId = null, AuditActionType? type = null, string? entity = null, string? search = null, int page = 1, int pageSize = 50, bool ascending = false)
     {
         using var context = await _contextFactory.CreateDbContextAsync();
         // AsNoTracking is used because rows are only read through this context, never changed.
         var query = context.AuditLogs.AsNoTracking().AsQueryable();

         // Both bounds are inclusive and are compared with stored timestamps, which are written as
         // UTC.
         if (from.HasValue) query = query.Where(l => l.Timestamp >= from.Value);
         if (to.HasValue) query = query.Where(l => l.Timestamp <= to.Value);
         if (userId.HasValue) query = query.Where(l => l.UserId == userId.Value);
         // Action types are compared by their integer values.
         if (type.HasValue) query = query.Where(l => (int)l.ActionType == (int)type.Value);
         if (!string.IsNullOrEmpty(entity)) query = query.Where(l => l.EntityName == entity);
         
         // Search across multiple columns
         if (!string.IsNullOrEmpty(search))
         {
             // The term and the columns are lowercased, so the search is a case-insensitive
             // substring match over user name, details, entity id and notes; null columns are
             // skipped. It runs against the stored English details, not the translated text the
             // viewer sees.
             var term = search.ToLower();
             query = query.Where(l => l.UserName.ToLower().Contains(term) || 
                                      (l.Details != null && l.Details.ToLower().Contains(term)) || 
                                      (l.EntityId != null && l.EntityId.ToLower().Contains(term)) ||
                                      (l.Notes != null && l.Notes.ToLower().Contains(term)));
         }

         var count = await query.CountAsync();
         System.Diagnostics.Debug.WriteLine($"[DEBUG] GetAuditLogsAsync: Query returned {count} items in database.");

         // Newest first unless ascending is set; ordering before Skip and Take makes each page a
         // slice of this order.
         query = ascending ? query.OrderBy(l => l.Timestamp) : query.OrderByDescending(l => l.Timestamp);
         
         // page is 1-based: page 3 with pageSize 50 skips 100 rows and takes the next 50.
         var pagedQuery = query.Skip((page - 1) * pageSize).Take(pageSize);

         // Performance: Fetch only necessary columns
         // PRO: Fetch exactly what is needed for indexing and display.
         var items = await pagedQuery.Select(l => new 
         { 
             l.Id, l.Timestamp, l.UserName, l.Details, l.EntityName, l.EntityId, l.ActionType, l.Notes, l.OldValues, l.NewValues
         }).ToListAsync();

         // This mapping runs in memory on the fetched page, so the localizer and helper methods
         // are called for at most pageSize rows.
         return items.Select(l => new AuditLogListItemDto
         {
             Id = l.Id,
             Timestamp = l.Timestamp,
             UserFullName = l.UserName,
             // Ensure the summary is localized for the viewing user
             ActionDescription = _localizer.TranslateLogDetails(l.Details ?? "", "en", _localizer.CurrentLanguage),
             EntityName = l.EntityName,
             EntityId = l.EntityId ?? "",
             ActionType = l.ActionType,
             IconKey = GetIconForAction(l.ActionType),
             ColorKey = GetColorForAction(l.ActionType),
             DetailsSnapshot = l.EntityName + " #" + l.EntityId,
             Notes = l.Notes,
             HasDetails = DetermineHasDetails(l.EntityName, l.ActionType, l.OldValues, l.NewValues)
         }).ToList();
     }

     /// <summary>
     /// Returns true only for entity name Invoice or PurchaseOrder together with Update; for
     /// example, an Invoice Create or a Product Update gives false.
     /// </summary>
     private static bool DetermineHasDetails(string entityName, AuditActionType actionType, string? oldValues, string? newValues)
     {
         // SCOPE LIMITER: Only Invoices and POs have special details (structured + legacy)
         if (entityName == "Invoice" || entityName == "PurchaseOrder")
         {
             // Only show 'Details' on the actions which carry meaningful snapshots
             if (actionType == AuditActionType.Update)
             {
                 return true;
             }
         }
         return false;
     }

     public async Task<AuditLog?> GetAuditLogByIdAsync(int id)
     {
         using var context = await _contextFactory.CreateDbContextAsync();
         // Returns null when no row has this id; otherwise the full row, including old and new
         // values, comes back untracked.
         return await context.AuditLogs.AsNoTracking().FirstOrDefaultAsync(l => l.Id == id);
     }

     /// <summary>
     /// Maps an action type to an icon key; Login and Logout share one, Delete and SoftDelete share
     /// one, and unmatched types get Information.
     /// </summary>
     private static string GetIconForAction(AuditActionType type)
     {
         return type switch
         {
             AuditActionType.Login or AuditActionType.Logout => "Login",
             AuditActionType.LoginFailed => "AlertCircle",
             AuditActionType.ChangePassword => "AccountKey",
             
             AuditActionType.Create => "PlusCircle",
             AuditActionType.Update => "Pencil",
             // Hard Delete (Source operation)
             AuditActionType.Delete or AuditActionType.SoftDelete => "Delete",
             AuditActionType.Restore => "Restore",
             
             AuditActionType.Void => "Cancel",
             AuditActionType.Suspend => "PauseCircle",    
             AuditActionType.Unsuspend => "PlayCircle",
             AuditActionType.Approve => "CheckCircle",
             AuditActionType.Receive => "TruckDelivery",
             
             AuditActionType.OpenSession => "CashRegister",
             AuditActionType.CloseSession => "CashRegister",
             AuditActionType.ManualIn => "CashPlus",
             AuditActionType.ManualOut => "CashMinus",
             AuditActionType.Expense => "CashMinus",
             
             AuditActionType.SettingsChange => "Cog",
             AuditActionType.Backup => "Database",

             
             _ => "Information"
         };
     }
     
     /// <summary>
     /// Groups action types into four colour keys; unmatched types, including SoftDelete, fall to
     /// Primary, so a soft delete shows the Delete icon but not the Danger colour.
     /// </summary>
     private static string GetColorForAction(AuditActionType type)
     {
         return type switch
         {
             AuditActionType.LoginFailed or AuditActionType.Delete or AuditActionType.Void or AuditActionType.ManualOut => "Danger",
             AuditActionType.Create or AuditActionType.Restore or AuditActionType.Approve or AuditActionType.Receive or AuditActionType.ManualIn => "Success", 
             AuditActionType.Update or AuditActionType.Suspend or AuditActionType.SettingsChange => "Warning", 
             _ => "Primary"
         };
     }

    /// <summary>
    /// Because the row is saved on its own context, the caller's tracked changes are not saved with
    /// it; the timestamp and machine name are filled in here, not by callers.
    /// </summary>
    private async Task CreateLogEntryAsync(int? userId, string userName, AuditActionType action, string entityName, string entityId, string details, string? oldValues, string? newValues, string? notes)
    {
        try 
        {
            // Ensure we use a fresh context and do not interfere with other operations
            using var context = await _contextFactory.CreateDbContextAsync();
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
                Timestamp = DateTime.UtcNow, // Enforce UTC
                MachineName = Environment.MachineName
            };
            
            // Performance: Using standard SaveChangesAsync. 
            var sw = System.Diagnostics.Stopwatch.StartNew();
            // The elapsed time written to the console covers only Add and SaveChangesAsync.
            context.AuditLogs.Add(log);
            await context.SaveChangesAsync();
            Console.WriteLine($"[PERF] Audit Row Save: {sw.ElapsedMilliseconds}ms");
        }
        catch (Exception ex)
        {
            // Audit failure must NEVER crash the primary mutation operation.
            // Catch ALL exceptions — ObjectDisposedException, DbUpdateException, network errors, etc.
            // Audit logs are non-critical and should fail silently.
            System.Diagnostics.Debug.WriteLine($"[AuditService] Failed to save audit log: {ex.Message}");
            // Do NOT re-throw: audit failure must not break the mutation the user just completed.
        }
    }
}
