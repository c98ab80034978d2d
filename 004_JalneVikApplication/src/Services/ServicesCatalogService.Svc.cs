/*
 * Holds the services that every part of the catalog service reads, and lists asset types and order
 * statuses. It also saves workers after a permission check and validation, and seeds the default
 * order statuses once. The shared helpers trim required names, bound commissions, split choice
 * options and run a catalog delete that saves and audits. Each public method opens its own context
 * from the factory and disposes it before returning. The entities it returns are therefore not
 * tracked by any live context.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// The constructor, the fields the pieces read, the lists of asset types and statuses, the worker
/// save, the default statuses and the shared checks the pieces call.
/// </summary>
public partial class ServicesCatalogService : IServicesCatalogService
{
    /// <summary>Setting that records that the default statuses were seeded once.</summary>
    private const string SeededSettingKey = "Services_CatalogDefaultsSeeded";
    private const string StatusNameField = "Services.StatusNameRequired";
    private const string FallbackStatusColor = "#64748B";

    /// <summary>
    /// Each call gets a fresh short-lived context from this factory, so no context or change
    /// tracker is shared between methods.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> dbContextFactory;
    private readonly IAuditService auditService;
    private readonly ISettingsService settingsService;
    private readonly IStringLocalizer localizer;
    private readonly IAuthService authService;

    public ServicesCatalogService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService,
        ISettingsService settings, IStringLocalizer localizer, IAuthService auth)
    {
        dbContextFactory = contextFactory;
        this.auditService = auditService;
        settingsService = settings;
        this.localizer = localizer;
        authService = auth;
    }

    public async Task<List<AssetType>> GetAssetTypesAsync(bool includeInactive = false)
    {
        using var db = await dbContextFactory.CreateDbContextAsync();
        // Include loads every field of each type, including deleted and inactive ones; the loop
        // below applies the parent's visibility rule to them in memory.
        var types = await db.AssetTypes.AsNoTracking().Include(t => t.Fields)
            .Where(t => !t.IsDeleted && (includeInactive || t.IsActive))
            .OrderBy(t => t.SortOrder).ThenBy(t => t.Id).ToListAsync();
        // Because the query is untracked, replacing Fields here only shapes the returned list and
        // is never written back.
        foreach (var type in types)
            type.Fields = type.Fields.Where(f => !f.IsDeleted && (includeInactive || f.IsActive))
                .OrderBy(f => f.SortOrder).ThenBy(f => f.Id).ToList();
        return types;
    }

    public async Task<List<ServiceOrderStatus>> GetOrderStatusesAsync(bool includeInactive = false)
    {
        using var db = await dbContextFactory.CreateDbContextAsync();
        // Id breaks ties between equal SortOrder values, so statuses sharing a sort order still
        // come back in a fixed order.
        return await db.ServiceOrderStatuses.AsNoTracking()
            .Where(s => !s.IsDeleted && (includeInactive || s.IsActive))
            .OrderBy(s => s.SortOrder).ThenBy(s => s.Id).ToListAsync();
    }

    /// <summary>Names are unique among workers not deleted; the commission is checked as a service's is.</summary>
    public async Task<Worker> SaveWorkerAsync(Worker worker)
    {
        // The permission check runs before any validation or database access, so an unauthorised
        // caller gets no validation feedback.
        PermissionGuard.EnsurePermission(authService, localizer, PermissionKeys.ServicesCatalogManage);
        // A null or blank name is rejected; "  Ann " is stored as "Ann", and the duplicate check
        // below compares the trimmed form.
        var name = TrimRequiredName(worker.Name, CatalogKeys.WorkerNameRequired);
        ValidateCommission(worker.CommissionType, worker.CommissionValue);
        using var db = await dbContextFactory.CreateDbContextAsync();
        // The worker's own Id is excluded, so an update may keep its name; deleted workers never
        // block a name.
        if (await db.Workers.AnyAsync(w => !w.IsDeleted && w.Id != worker.Id && w.Name == name))
            throw UserErrors.WithText(new ArgumentException($"Worker '{name}' exists."), CatalogKeys.WorkerNameExists, name);
        // Id 0 adds a new row; any other Id must match a row that is not deleted, or the call
        // throws.
        var entity = worker.Id == 0
            ? db.Workers.Add(new Worker { CreatedAt = DateTime.UtcNow }).Entity
            : await db.Workers.FirstOrDefaultAsync(w => w.Id == worker.Id && !w.IsDeleted)
              ?? throw UserErrors.WithText(new ArgumentException("Worker not found."), CatalogKeys.WorkerNotFound);
        entity.Name = name;
        // A blank phone is stored as null rather than an empty string.
        entity.Phone = string.IsNullOrWhiteSpace(worker.Phone) ? null : worker.Phone.Trim();
        entity.UserId = worker.UserId;
        entity.IsActive = worker.IsActive;
        entity.CommissionType = worker.CommissionType;
        // Validation above ran on the passed value, but None always stores 0 whatever was sent.
        entity.CommissionValue = worker.CommissionType == CommissionType.None ? 0 : worker.CommissionValue;
        await db.SaveChangesAsync();
        // The incoming worker's Id still holds the caller's value, so 0 picks the Created action;
        // entity.Id is the key assigned by the save.
        await auditService.LogAsync(worker.Id == 0 ? AuditActionType.WorkerCreated : AuditActionType.WorkerUpdated,
            AuditEntityType.Worker, entity.Id.ToString(), entity.Name);
        return entity;
    }

    /// <summary>
    /// Seeds the default statuses once, while the catalog has none; the setting records it, so
    /// statuses the user removed are not brought back.
    /// </summary>
    public async Task EnsureDefaultsAsync()
    {
        // Once the flag is true, this returns without opening a context.
        if (await settingsService.GetSettingAsync<bool>(SeededSettingKey, false)) return;
        using var db = await dbContextFactory.CreateDbContextAsync();
        // No IsDeleted filter here, so even soft-deleted statuses count as existing rows and stop
        // seeding.
        if (!await db.ServiceOrderStatuses.AnyAsync())
        {
            var defaults = new[]
            {
                (CatalogKeys.StatusPending, "#F59E0B", false, false),
                (CatalogKeys.StatusInProgress, "#2563EB", false, false),
                (CatalogKeys.StatusBlocked, "#EF4444", false, true),
                (CatalogKeys.StatusCompleted, "#059669", true, false),
                (CatalogKeys.StatusCancelled, "#6B7280", true, false),
            };
            // Pre-increment makes the five defaults SortOrder 1 to 5.
            var sort = 0;
            foreach (var (key, color, isClosed, deductsStock) in defaults)
                db.ServiceOrderStatuses.Add(new ServiceOrderStatus
                {
                    Name = localizer.Get(key), Color = color, IsClosed = isClosed, DeductsStock = deductsStock, SortOrder = ++sort
                });
            await db.SaveChangesAsync();
        }
        // The flag is set even when rows already existed, so later calls return at the first
        // check.
        await settingsService.SetSettingAsync(SeededSettingKey, true);
    }

    private static string TrimRequiredName(string? name, string key)
    {
        // Null is treated as empty, so it fails the same way as whitespace.
        var value = (name ?? string.Empty).Trim();
        if (value.Length == 0)
            throw UserErrors.WithText(new ArgumentException("Name required."), key);
        return value;
    }

    /// <summary>Not negative, at most 10,000,000, and a percentage at most 100.</summary>
    private static void ValidateCommission(CommissionType type, decimal value)
    {
        // Fixed 150 passes while Percentage 150 fails; exactly 10,000,000 and exactly 100 for a
        // percentage both pass.
        if (value < 0 || value > 10_000_000m || (type == CommissionType.Percentage && value > 100m))
            throw UserErrors.WithText(new ArgumentException($"Commission {value} out of range."), CatalogKeys.CommissionOutOfRange, value);
    }

    /// <summary>A choice field's options, one a line, trimmed, empty lines dropped.</summary>
    private static List<string> ParseOptions(string? options)
        => (options ?? string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

    /// <summary>A catalog row still referenced is only taken out of the lists: the change is saved and audited.</summary>
    private async Task<CatalogDeleteResult> RunDeleteCatalogAsync(JalneVikDbContext db, string entity, int id, string name, Action apply)
    {
        // apply changes entities tracked by the caller's context; the caller owns db and its
        // disposal.
        apply();
        await db.SaveChangesAsync();
        await auditService.LogAsync(AuditActionType.CatalogItemDeleted, entity, id.ToString(), name);
        // This path always reports Deactivated.
        return CatalogDeleteResult.Deactivated;
    }
}
