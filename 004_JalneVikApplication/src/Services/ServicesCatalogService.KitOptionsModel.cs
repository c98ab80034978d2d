/*
 * Provides administration for catalog master data: services with their resources, kit options and
 * parts; asset types with their register fields; order statuses; and workers. Each public method
 * opens its own context from the factory and disposes it on return, so no tracked state is shared
 * between calls. Save methods follow one pattern: validate the name with Required, reject a
 * case-insensitive duplicate that belongs to another row, load the row (or create it when Id is
 * 0), copy the values, save once, then audit. Delete methods load the row, return (false, 0) when
 * it is missing, and otherwise hand off to PerformFkSafeDeleteAsync, which either deactivates or
 * removes the row.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

// Service catalog administration (master data).
public partial class ServicesCatalogService : IServicesCatalogService
{
    /// <summary>
    /// Stores the injected dependencies. The context factory lets every public method work on a
    /// short-lived context of its own instead of sharing one.
    /// </summary>
    public ServicesCatalogService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        IAuditService auditService,
        ISettingsService settings,
        IStringLocalizer localizer,
        IAuthService auth)
    {
        _contextFactory = contextFactory;
        _auditService = auditService;
        _settings = settings;
        _localizer = localizer;
        _auth = auth;
    }

    private const string SeededSettingKey = "Services_CatalogDefaultsSeeded";

    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;
    private readonly ISettingsService _settings;
    private readonly IStringLocalizer _localizer;
    private readonly IAuthService _auth;

    /// <summary>
    /// Treats null like an empty string and returns the trimmed value. For example, "  Servis AC "
    /// becomes "Servis AC", while "   " throws a user-facing error whose message includes the
    /// label.
    /// </summary>
    private static string Required(string name, string label)
    {
        var value = (name ?? string.Empty).Trim();
        if (value.Length == 0)
        {
            throw UserErrors.WithText(new ArgumentException($"{label} wajib diisi."), "UserErr.Services.LabelRequired");
        }

        return value;
    }

    // Shared FK-safe delete: deactivate if still referenced, otherwise log the reject,
    // hard-delete and audit.
    private async Task<CatalogDeleteResult> PerformFkSafeDeleteAsync(
        JalneVikDbContext ctx,
        string entity, // e.g. "Asset_TypeEntity" for the log / audit
        int id,
        string operation, // e.g. "Active_AssetType" for the audit
        Action? onReferenced)
    {
        // The reference count decides the path. Any count above zero keeps the row and only runs
        // the callback; a count of zero removes the row for good.
        var refs = await ctx.CountTypeReferencesAsync(entity, id);
        if (refs > 0)
        {
            // The callback only flips IsActive on the already tracked entity, so the explicit
            // SaveChanges is what persists it. For example, a service used by 3 orders returns
            // Deactivated true with ReferenceCount 3.
            onReferenced?.Invoke();
            await ctx.SaveChangesAsync().ConfigureAwait(false);
            return new CatalogDeleteResult(Deactivated: true, refs);
        }

        // Reached only with refs equal to 0. The row is removed through the context helpers by
        // entity name and id, the removal is audited under the operation name, and the result is
        // (false, 0).
        await ctx.LogDeleteRejectAsync(entity, id, refs);
        await ctx.DeleteTypeRecordAsync(entity, id);
        _auditService.LogAction(operation, id);
        return new CatalogDeleteResult(Deactivated: false, refs);
    }

    private static void EnsurePriceAndCommission(
        CommissionType commissionType,
        decimal commissionValue)
    {
        // negatif tidak boleh; upper cap mencegah salah input (typo) bikin nilai absurd.
        if (commissionValue < 0)
        {
            // Both limits apply to every commission type. The PERCENT check below only narrows the
            // range further.
            throw UserErrors.WithText(new ArgumentException($"Komisi {commissionValue} tidak boleh negatif."), "UserErr.Services.CommissionNegative");
        }

        if (commissionValue > 10000000)
        {
            throw UserErrors.WithText(new ArgumentException($"Komisi {commissionValue} terlalu besar (maksimal 10.000.000)."), "UserErr.Services.CommissionTooLarge");
        }

        // PERCENT mode: cap 100 — anything above is a typo.
        if (commissionType == CommissionType.PERCENT && commissionValue > 100)
        {
            throw UserErrors.WithText(new ArgumentException($"Persen komisi {commissionValue} melebihi 100."), "UserErr.Services.CommissionPctOver100");
        }
    }

    public async Task<List<ServiceItem>> GetServicesAsync(bool includeInactive = false)
    {
        await using var ctx = _contextFactory.CreateDbContext();
        IQueryable<ServiceItem> query = ctx.Services.Include(s => s.Resources);

        return await query
            .Include(s => s.Options)
                .ThenInclude(o => o.Parts)
            .Where(s => includeInactive || s.IsActive)
            .OrderBy(s => s.SortOrder).ThenBy(s => s.Name)
            .ToListAsync()
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Validates the submitted service, then copies it onto a tracked entity. Resources and kit
    /// options are reconciled against the submitted lists, and everything is committed in a single
    /// SaveChanges.
    /// </summary>
    public async Task<ServiceItem> SaveServiceAsync(ServiceItem service)
    {
        if (service is null)
        {
            throw new ArgumentNullException(nameof(service));
        }

        var name = Required(service.Name, "Nama service");
        // Allow 0 = free service item (common for diagnostic / inspection fees).
        if (service.BasePrice < 0)
        {
            throw UserErrors.WithText(new ArgumentException($"Harga {service.BasePrice} tidak boleh negatif."), "UserErr.Services.PriceNegative");
        }
        EnsurePriceAndCommission(service.CommissionType, service.CommissionValue);

        await using var ctx = _contextFactory.CreateDbContext();

        // Both sides are lowercased, and the row's own Id is excluded. Changing only the casing of
        // an existing name, such as "cuci" to "Cuci", is therefore not reported as a duplicate of
        // itself.
        var normalized = name.ToLower();
        var exists = await ctx.Services
            .AnyAsync(s => s.Id != service.Id && s.Name.ToLower() == normalized);

        if (exists)
        {
            throw UserErrors.WithText(new ArgumentException($"Service '{name}' sudah ada."), "UserErr.Services.DuplicateServiceName", name);
        }

        ServiceItem entity;
        // An Id of 0 means a new service. Any other Id must exist, because FirstAsync throws when
        // no row matches.
        if (service.Id != 0)
        {
            // Ambil entity sekali beserta Resources/Options; semua perubahan di bawah
            // memakai instance yang sama lalu disimpan sekali di akhir.
            entity = await ctx.Services
                .Include(s => s.Resources)
                .Include(s => s.Options).ThenInclude(o => o.Parts)
                .FirstAsync(s => s.Id == service.Id)
                .ConfigureAwait(false);
        }
        else
        {
            entity = new ServiceItem();
            ctx.Services.Add(entity);
        }

        // The old price is captured before the entity is overwritten, and only when it actually
        // changes. For example, 50000 changed to 75000 later logs the security event "name: 50000
        // -> 75000".
        decimal? oldPrice = null;
        decimal? newPrice = null;
        if (entity.BasePrice != service.BasePrice)
        {
            oldPrice = entity.BasePrice;
            newPrice = service.BasePrice;
        }

        entity.Name = name;
        entity.BasePrice = service.BasePrice;
        entity.CommissionType = service.CommissionType;
        entity.CommissionValue = service.CommissionValue;
        // Negative duration and bonus values are clamped to zero. For example, -5 is stored as 0.
        entity.EstimatedDuration = Math.Max(0, service.EstimatedDuration);
        entity.SortOrder = service.SortOrder;
        entity.IsActive = service.IsActive;
        entity.Description = service.Description?.Trim();
        entity.BonusWorker = Math.Max(0, service.BonusWorker);
        entity.BonusOther = Math.Max(0, service.BonusOther);
        entity.BonusModel = service.BonusModel;
        entity.AssetTypeId = service.AssetTypeId;

        // ── Child collections: sync Resources + Options + nested Parts ──
        // Resources are updated in place so their row ids stay stable.
        var desiredResourceIds = service.Resources?
            .Select(r => r.ProductId) ?? Enumerable.Empty<int>();

        // Collects the product ids of both the resources and the kit option parts, so one query
        // fetches every price needed below.
        var allowedProductIds = service.Resources
            .Select(r => r.ProductId)
            .Concat(service.Options.SelectMany(o => o.Parts).Select(p => p.ProductId))
            .ToList();
        // The query is skipped when there are no products. Only active products are returned, so a
        // missing or inactive product has no entry here and later gets a unit price of 0.
        var existingById = allowedProductIds.Count == 0
            ? new Dictionary<int, (string Name, decimal EffectiveRetailPrice)>()
            : (await ctx.Products
                .Where(p => allowedProductIds.Contains(p.Id) && p.IsActive)
                .Select(p => new { p.Id, p.Name, p.EffectiveRetailPrice })
                .ToListAsync()
                .ConfigureAwait(false))
                .ToDictionary(t => t.Id, t => (t.Name, t.EffectiveRetailPrice));

        // Rows to drop are collected first and removed in a second loop. Removing them while
        // enumerating the same collection would throw.
        var resourcesToRemove = new List<ServiceResource>();
        foreach (var current in entity.Resources)
        {
            if (!desiredResourceIds.Contains(current.ProductId))
            {
                resourcesToRemove.Add(current);
            }
        }
        foreach (var current in resourcesToRemove)
        {
            entity.Resources.Remove(current);
        }

        var desiredResList = service.Resources.ToList();
        // Matching is keyed by ProductId, not by row Id, so a surviving resource keeps its
        // database row. Its UnitPrice is always recomputed from the product's
        // EffectiveRetailPrice; for example, a product priced 12000 yields 12000 whatever price
        // was submitted.
        foreach (var current in entity.Resources)
        {
            var desired = desiredResList.Find(x => x.ProductId == current.ProductId);

            if (desired is not null)
            {
                // UPDATE in place — identitas baris (Id) tetap.
                current.ProductId = desired.ProductId;
                current.Quantity = desired.Quantity;
                current.UnitPrice = existingById.TryGetValue(current.ProductId, out var armed) ? armed.EffectiveRetailPrice : 0m;
                current.ServiceItemId = entity.Id;
            }
        }

        // Unmatched submitted resources are attached as they are, after their price is stamped. If
        // two submitted entries share a ProductId, only the first is kept, because the second then
        // finds a match and is skipped.
        foreach (var desired in desiredResList)
        {
            if (!entity.Resources.Any(r => r.ProductId == desired.ProductId))
            {
                desired.UnitPrice = existingById.TryGetValue(desired.ProductId, out var newArmed) ? newArmed.EffectiveRetailPrice : 0m;
                entity.Resources.Add(desired);
                desired.ServiceItemId = entity.Id;
            }
        }

        // Part prices are stamped on the submitted objects before syncing. SyncOptionsAsync copies
        // dp.UnitPrice, so updated and new parts both end up with the server-side price.
        foreach (var part in service.Options.SelectMany(o => o.Parts))
        {
            part.UnitPrice = existingById.TryGetValue(part.ProductId, out var partArmed) ? partArmed.EffectiveRetailPrice : 0m;
        }

        // The option sync runs on the same context before the single save, so the scalar values,
        // resources, options and parts are committed together.
        await SyncOptionsAsync(ctx, entity, service).ConfigureAwait(false);

        await ctx.SaveChangesAsync().ConfigureAwait(false);

        _auditService.LogAction("Sales_ServiceSaved", service.Id, name);
        if (oldPrice is decimal oldP && newPrice is decimal newP)
        {
            _auditService.LogSecurityEvent("ServicePrice", $"{name}: {oldP} -> {newP}");
        }

        return entity;
    }

    // Syncs options and their nested parts in place; stale options and parts are removed.
    private static async Task SyncOptionsAsync(
        JalneVikDbContext ctx,
        ServiceItem entity,
        ServiceItem desiredService)
    {
        // Existing option ids are read from the database rather than from entity.Options. The set
        // is taken before any removal and decides which submitted options are inserted as new at
        // the end.
        var existingOptionIds = await ctx.Services
            .Where(s => s.Id == entity.Id)
            .SelectMany(s => s.Options)
            .Where(o => o.Id != 0)
            .Select(o => o.Id)
            .ToHashSetAsync()
            .ConfigureAwait(false);

        var desiredOptions = desiredService.Options.ToList();
        var desiredOptionIds = desiredOptions.Select(o => o.Id).ToHashSet();

        // Options with Id 0 have not been saved yet, so they are never treated as stale here.
        var optionsToRemove = entity.Options
            .Where(o => o.Id != 0 && !desiredOptionIds.Contains(o.Id))
            .ToList();
        foreach (var current in optionsToRemove)
        {
            entity.Options.Remove(current);
        }

        foreach (var current in entity.Options)
        {
            var desired = desiredOptions.Find(x => x.Id == current.Id);

            if (desired is not null)
            {
                current.Name = desired.Name;
                current.SortOrder = desired.SortOrder;

                // Sync nested parts (id tetap stabil — UPDATE in place).
                var desiredParts = desired.Parts.ToList();
                // Parts are matched by ProductId, as resources are. Parts whose product is no
                // longer submitted are removed, matching parts are updated in place, and the rest
                // are attached.
                var partsToRemove = current.Parts
                    .Where(p => !desiredParts.Any(x => x.ProductId == p.ProductId))
                    .ToList();
                foreach (var part in partsToRemove)
                {
                    current.Parts.Remove(part);
                }

                foreach (var part in current.Parts)
                {
                    var dp = desiredParts.Find(x => x.ProductId == part.ProductId);

                    if (dp is not null)
                    {
                        part.ProductId = dp.ProductId;
                        part.Quantity = dp.Quantity;
                        part.UnitPrice = dp.UnitPrice;
                        part.KitOptionId = current.Id;
                    }
                }

                foreach (var dp in desiredParts)
                {
                    if (!current.Parts.Any(p => p.ProductId == dp.ProductId))
                    {
                        current.Parts.Add(dp);
                        dp.KitOptionId = current.Id;
                    }
                }
            }
        }

        // Insert brand-new options + their nested parts.
        foreach (var desired in desiredOptions)
        {
            // Any submitted option whose Id is not among the service's stored options, including
            // every Id of 0, is attached as new together with its nested parts.
            if (!existingOptionIds.Contains(desired.Id))
            {
                entity.Options.Add(desired);
                desired.ServiceItemId = entity.Id;
            }
        }
    }

    public async Task<CatalogDeleteResult> DeleteServiceAsync(int id)
    {
        // The service is loaded with its child collections, so they are tracked on the context
        // used by PerformFkSafeDeleteAsync. An unknown id changes nothing and returns (false, 0).
        await using var ctx = _contextFactory.CreateDbContext();

        var service = await ctx.Services
            .Include(s => s.Resources)
            .Include(s => s.Options)
                .ThenInclude(o => o.Parts)
            .FirstOrDefaultAsync(s => s.Id == id);

        if (service is null)
        {
            return new CatalogDeleteResult(Deactivated: false, ReferenceCount: 0);
        }

        return await PerformFkSafeDeleteAsync(
            ctx,
            entity: "Services_Name",
            id,
            operation: "Sales_ServiceDeleted",
            onReferenced: () => service.IsActive = false)
            .ConfigureAwait(false);
    }

    // ── Asset types & their register fields ──

    public async Task<List<AssetType>> GetAssetTypesAsync(bool includeInactive = false)
    {
        // When includeInactive is false, inactive types are filtered out in the database. Field
        // filtering happens afterwards in memory.
        await using var ctx = _contextFactory.CreateDbContext();

        IQueryable<AssetType> q = ctx.AssetTypes.Include(t => t.Fields);

        // Operasional tampil diurut — inaktif/terhapus tidak muncul di alur register.
        var types = await q
            .Where(t => includeInactive || t.IsActive)
            .OrderBy(t => t.SortOrder).ThenBy(t => t.TypeName)
            .ToListAsync()
            .ConfigureAwait(false);

        // Deleted fields are always dropped from each type. Inactive fields are dropped unless
        // includeInactive is true, and the remaining fields are ordered by SortOrder.
        foreach (var type in types)
        {
            type.Fields = type.Fields
                .Where(f => !f.IsDeleted && (includeInactive || f.IsActive))
                .OrderBy(f => f.SortOrder)
                .ToList();
        }

        return types;
    }

    /// <summary>
    /// Saves an asset type and reconciles its fields by Id: stored fields that were not submitted
    /// are removed, matching fields are updated, and the rest are added as new rows.
    /// </summary>
    public async Task<AssetType> SaveAssetTypeAsync(AssetType assetType)
    {
        if (assetType is null)
        {
            throw new ArgumentNullException(nameof(assetType));
        }

        var name = Required(assetType.TypeName, "Nama tipe aset");

        await using var ctx = _contextFactory.CreateDbContext();

        var exists = await ctx.AssetTypes
            .AnyAsync(t => t.Id != assetType.Id && t.TypeName.ToLower() == name.ToLower());

        if (exists)
        {
            throw UserErrors.WithText(new ArgumentException($"Tipe aset '{name}' sudah ada."), "UserErr.Services.DuplicateAssetTypeName", name);
        }

        AssetType entity;
        if (assetType.Id != 0)
        {
            entity = await ctx.AssetTypes
                .Include(t => t.Fields)
                .FirstAsync(t => t.Id == assetType.Id)
                .ConfigureAwait(false);
        }
        else
        {
            entity = new AssetType();
            ctx.AssetTypes.Add(entity);
        }

        entity.TypeName = name;
        entity.Description = assetType.Description?.Trim();
        entity.IsActive = assetType.IsActive;
        entity.SortOrder = assetType.SortOrder;

        // Field-field lama yg lock (HasLockedOptions) simpan nilai opsinya
        // di DB; UI menyembunyikan textarea Options — kalau di-save dalam
        // edit dialog, nilai opsinya harus dipertahankan agar tidak hilang
        // saat user cuma ubah label/required/sort.
        var lockedOptions = entity.Fields
            .Where(f => f.Id != 0 && f.HasLockedOptions)
            .Select(f => new { f.Id, f.Options })
            .Where(f => !string.IsNullOrEmpty(f.Options))
            .ToDictionary(f => f.Id, f => f.Options!);
        // A null field list is treated as empty. In that case every stored field with a nonzero Id
        // is removed below.
        assetType.Fields ??= new List<AssetField>();

        // Sync fields: drop removed, update existing, insert new.
        var existingFieldIds = entity.Fields.Select(f => f.Id).ToHashSet();
        var desiredFieldIds = assetType.Fields.Where(f => f.Id != 0).Select(f => f.Id).ToHashSet();

        var fieldsToRemove = entity.Fields
            .Where(f => f.Id != 0 && !desiredFieldIds.Contains(f.Id))
            .ToList();
        foreach (var stale in fieldsToRemove)
        {
            entity.Fields.Remove(stale);
        }

        foreach (var field in assetType.Fields)
        {
            // A locked field submitted with empty options keeps its stored options, while a
            // non-empty submitted value wins. For example, stored "A\nB" and a submitted "" saves
            // "A\nB".
            var opts = lockedOptions.TryGetValue(field.Id, out var lo) && string.IsNullOrEmpty(field.Options)
                ? lo
                : field.Options;
            // A field whose Id is not among this type's stored fields becomes a new AssetField
            // copy. The submitted instance and its Id are never attached.
            if (field.Id != 0 && existingFieldIds.Contains(field.Id))
            {
                var current = entity.Fields.First(f => f.Id == field.Id);
                current.Name = field.Name;
                current.Type = field.Type;
                current.Options = opts;
                current.IsRequired = field.IsRequired;
                current.SortOrder = field.SortOrder;
                current.IsActive = field.IsActive;
            }
            else
            {
                entity.Fields.Add(new AssetField
                {
                    Name = field.Name,
                    Type = field.Type,
                    Options = opts,
                    IsRequired = field.IsRequired,
                    SortOrder = field.SortOrder,
                    IsActive = field.IsActive,
                });
            }
        }

        await ctx.SaveChangesAsync().ConfigureAwait(false);

        _auditService.LogAction("Assets_TypeSaved", assetType.Id, name);
        return entity;
    }

    public async Task<CatalogDeleteResult> DeleteAssetTypeAsync(int id)
    {
        // Missing types return (false, 0). Otherwise the type is deactivated while it is still
        // referenced, and removed when it is not.
        await using var ctx = _contextFactory.CreateDbContext();

        var type = await ctx.AssetTypes
            .Include(t => t.Fields)
            .FirstOrDefaultAsync(t => t.Id == id);

        if (type is null)
        {
            return new CatalogDeleteResult(Deactivated: false, ReferenceCount: 0);
        }

        return await PerformFkSafeDeleteAsync(
            ctx,
            entity: "Asset_TypeEntity",
            id,
            operation: "Active_AssetType",
            onReferenced: () => type.IsActive = false)
            .ConfigureAwait(false);
    }

    // Pecah opsi per baris, trim, tanpa duplikat (case-insensitive).
    private static List<string> ParseAssetOptions(string? options)
        => (options ?? string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

    // ─── Order status ─────────────────────────────────────────────────

    public async Task<List<ServiceOrderStatus>> GetOrderStatusesAsync(bool includeInactive = false)
    {
        // Returns the order statuses, hiding inactive ones unless includeInactive is set, sorted
        // by SortOrder and then Name.
        await using var ctx = _contextFactory.CreateDbContext();
        IQueryable<ServiceOrderStatus> q = ctx.OrderStatuses;
        return await q.Where(s => includeInactive || s.IsActive)
            .OrderBy(s => s.SortOrder).ThenBy(s => s.Name).ToListAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Follows the same save pattern as the other catalog entries, with a case-insensitive
    /// duplicate check on the name. An Id of 0 inserts a new status; any other Id must exist.
    /// </summary>
    public async Task<ServiceOrderStatus> SaveOrderStatusAsync(ServiceOrderStatus status)
    {
        if (status is null) throw new ArgumentNullException(nameof(status));
        var name = Required(status.Name, "Nama status");
        await using var ctx = _contextFactory.CreateDbContext();
        var exists = await ctx.OrderStatuses.AnyAsync(s => s.Id != status.Id && s.Name.ToLower() == name.ToLower());
        if (exists) throw UserErrors.WithText(new ArgumentException($"Status '{name}' sudah ada."), "UserErr.Services.LabelAlreadyExists", name);
        ServiceOrderStatus entity;
        if (status.Id != 0) entity = await ctx.OrderStatuses.FirstAsync(s => s.Id == status.Id).ConfigureAwait(false);
        else { entity = new ServiceOrderStatus(); ctx.OrderStatuses.Add(entity); }
        entity.Name = name; entity.SortOrder = status.SortOrder; entity.IsActive = status.IsActive;
        await ctx.SaveChangesAsync().ConfigureAwait(false);
        _auditService.LogAction("Service_OrderStatusSaved", status.Id, name);
        return entity;
    }

    public async Task<CatalogDeleteResult> DeleteOrderStatusAsync(int id)
    {
        // An unknown id returns (false, 0). A status still in use is only deactivated.
        await using var ctx = _contextFactory.CreateDbContext();
        var status = await ctx.OrderStatuses.FirstOrDefaultAsync(s => s.Id == id);
        if (status is null) return new CatalogDeleteResult(false, 0);

        return await PerformFkSafeDeleteAsync(
            ctx,
            entity: "Service_OrderStatusEntity",
            id: id,
            operation: "Active_OrderStatus",
            onReferenced: () => status.IsActive = false).ConfigureAwait(false);
    }

    // ─── Workers (teknisi) ─────────────────────────────────────────────────

    public async Task<List<Worker>> GetWorkersAsync(bool includeInactive = false)
    {
        // Active workers only by default, ordered by SortOrder and then Name.
        await using var ctx = _contextFactory.CreateDbContext();
        IQueryable<Worker> q = ctx.Workers;
        return await q.Where(w => includeInactive || w.IsActive)
            .OrderBy(w => w.SortOrder).ThenBy(w => w.Name).ToListAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Phone and email are trimmed, and null stays null. The name must be non-blank and unique
    /// regardless of casing among the other workers.
    /// </summary>
    public async Task<Worker> SaveWorkerAsync(Worker worker)
    {
        if (worker is null) throw new ArgumentNullException(nameof(worker));
        var name = Required(worker.Name, "Nama teknisi");
        await using var ctx = _contextFactory.CreateDbContext();
        var exists = await ctx.Workers.AnyAsync(w => w.Id != worker.Id && w.Name.ToLower() == name.ToLower());
        if (exists) throw UserErrors.WithText(new ArgumentException($"Teknisi '{name}' sudah ada."), "UserErr.Services.LabelAlreadyExists", name);
        Worker entity;
        if (worker.Id != 0) entity = await ctx.Workers.FirstAsync(w => w.Id == worker.Id).ConfigureAwait(false);
        else { entity = new Worker(); ctx.Workers.Add(entity); }
        entity.Name = name; entity.Phone = worker.Phone?.Trim(); entity.Email = worker.Email?.Trim();
        entity.SortOrder = worker.SortOrder;
        entity.IsActive = worker.IsActive;
        await ctx.SaveChangesAsync().ConfigureAwait(false);
        _auditService.LogAction("Service_WorkerSaved", worker.Id, name);
        return entity;
    }

    public async Task<CatalogDeleteResult> DeleteWorkerAsync(int id)
    {
        // Workers still referenced are deactivated rather than removed, so the records that point
        // to them remain valid.
        await using var ctx = _contextFactory.CreateDbContext();
        var worker = await ctx.Workers.FirstOrDefaultAsync(w => w.Id == id);
        if (worker is null) return new CatalogDeleteResult(false, 0);

        return await PerformFkSafeDeleteAsync(
            ctx,
            entity: "Service_WorkerEntity",
            id: id,
            operation: "Active_Worker",
            onReferenced: () => worker.IsActive = false).ConfigureAwait(false);
    }

    private string Text(string key) => _localizer.Get(key);
}
