/*
 * Administers catalogue records by validating input, saving through a short-lived EF Core context
 * and, only after a successful save, refreshing the session and then writing an audit entry.
 * Updates load the stored row with its children and copy scalar values onto it. They then compare
 * the child collections: children still present keep their ids, new ones are inserted and stored
 * ones no longer sent are removed. Every delete method stages a Remove and passes the context to a
 * shared helper, which turns a refused delete into a deactivation. EnsureDefaultsAsync inserts the
 * two built-in order statuses with ids -1 and -2 when they are absent, and the status save and
 * delete paths treat those ids specially.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// Administers the service catalogue, asset-type definitions, service-order statuses and workers: CRUD,
/// validation, and deletion that falls back to deactivation while a record is still referenced.
/// </summary>
/// <remarks>
/// <para>All data access goes through a fresh <see cref="IDbContextFactory{TContext}.CreateDbContextAsync"/> per call.</para>
/// <para>After every write the session is refreshed through <see cref="IAuthService"/> and the change is written to the audit trail.</para>
/// </remarks>
public class ServicesCatalogService : IServicesCatalogService
{
    /// <summary>
    /// Audit action name written by EnsureDefaultsAsync, and only when at least one built-in status
    /// was actually inserted.
    /// </summary>
    private const string CatalogDefaultsSeededKey = "Services_CatalogDefaultsSeeded";

    /// <summary>
    /// Each public method creates and disposes its own context, so no change tracking survives
    /// between calls and returned entities are not attached to any context.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> dbContextFactory;
    private readonly IAuditService auditService;
    private readonly ISettingsService settingsService;
    private readonly IStringLocalizer localizer;
    private readonly IAuthService authService;

    /// <summary>Initialises a new instance of the <see cref="ServicesCatalogService"/> class.</summary>
    /// <param name="contextFactory">Factory used to open short-lived <see cref="JalneVikDbContext"/> instances.</param>
    /// <param name="auditService">Audit-trail service.</param>
    /// <param name="settings">Application settings service.</param>
    /// <param name="localizer">String localiser.</param>
    /// <param name="auth">Authentication/session service (used to refresh the session after mutations).</param>
    public ServicesCatalogService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService, ISettingsService settings, IStringLocalizer localizer, IAuthService auth)
    {
        dbContextFactory = contextFactory;
        this.auditService = auditService;
        settingsService = settings;
        this.localizer = localizer;
        authService = auth;
    }

    /// <summary>
    /// Treats null as empty and rejects empty or whitespace-only input, with the label put in front
    /// of the message; otherwise returns the trimmed value, so "  Brake check " becomes "Brake
    /// check", which callers then measure against their length limits.
    /// </summary>
    private static string TrimRequiredName(string? name, string label)
    {
        var trimmed = (name ?? string.Empty).Trim();
        if (trimmed.Length == 0)
            throw new ArgumentException(label + Localization.Messages.dY()).WithText(Localization.Messages.dy());
        return trimmed;
    }

    /// <summary>
    /// Completes a delete that the caller has already staged with Remove, and falls back to
    /// deactivation only when that save throws DbUpdateException. Both outcomes refresh the session
    /// and write the same audit action with "id|name", so only the returned outcome tells a delete
    /// from a deactivation.
    /// </summary>
    private async Task<CatalogDeleteResult> RunDeleteCatalogAsync(JalneVikDbContext db, string action, int id, string name, Action deactivate)
    {
        try
        {
            await db.SaveChangesAsync();
        }
        catch (DbUpdateException)
        {
            // Deleted entries must go back to Unchanged first, otherwise the second save would try
            // the same refused delete again; the ToList snapshot keeps the loop off the live
            // tracker while states change.
            foreach (var entry in db.ChangeTracker.Entries().Where((X) => X.State == EntityState.Deleted).ToList())
                entry.State = EntityState.Unchanged;
            // The callback flips IsActive on the tracked entity, which is now Unchanged, so the
            // next save writes that change; if this second save also fails, the exception
            // propagates and nothing is refreshed or audited.
            deactivate();
            await db.SaveChangesAsync();
            await authService.RefreshSessionAsync();
            await auditService.LogAsync(action, $"{id}|{name}");
            return new CatalogDeleteResult(CatalogDeleteOutcome.Deactivated, Localize(Localization.Messages.Fb()));
        }

        await authService.RefreshSessionAsync();
        await auditService.LogAsync(action, $"{id}|{name}");
        return new CatalogDeleteResult(CatalogDeleteOutcome.Deleted, name + Localization.Messages.Fc());
    }

    /// <summary>
    /// The bounds apply to every commission type: negative amounts and anything above 10,000,000
    /// are rejected, and a percentage may not exceed 100. For example, Percentage with 150 fails,
    /// while 150 under any other type passes.
    /// </summary>
    private static void ValidateCommission(CommissionType commissionType, decimal amount)
    {
        if (amount < 0m)
            throw new ArgumentException(Localization.Messages.ey()).WithText(Localization.Messages.eZ());
        if (amount > 10000000m)
            throw new ArgumentException(Localization.Messages.ez()).WithText(Localization.Messages.FA());
        if (commissionType == CommissionType.Percentage && amount > 100m)
            throw new ArgumentException(Localization.Messages.Fa()).WithText(Localization.Messages.FB());
    }

    /// <summary>Gets all services, including inactive ones when requested (ordered by sort order).</summary>
    /// <returns>The service list.</returns>
    public async Task<List<ServiceItem>> GetServicesAsync(bool includeInactive = false)
    {
        await using var db = await dbContextFactory.CreateDbContextAsync();
        // AsNoTrackingWithIdentityResolution is called last, so it is the tracking mode in effect,
        // and a product referenced by several resources or parts is built as one shared instance.
        // The active filter applies only to services, not to their resources, options or parts.
        return await db.Services.AsNoTracking().AsNoTrackingWithIdentityResolution().Include((ServiceItem X) => X.Resources).ThenInclude((ServiceResource X) => X.Product)
            .Include((ServiceItem X) => X.Options)
            .ThenInclude((ServiceOption X) => X.Parts)
            .ThenInclude((ServiceOptionPart X) => X.Product)
            .Where((ServiceItem X) => includeInactive || X.IsActive)
            .OrderBy((ServiceItem X) => X.SortOrder)
            .ThenBy((ServiceItem X) => X.Name)
            .ToListAsync();
    }

    /// <summary>
    /// Saves a service (create or update) after validation: name (max. 60), capacity (1–1,000,000), commission
    /// (≥0, % between 0 and 100), no product used twice, and only active, non-deleted products.
    /// </summary>
    /// <param name="service">The service to save (carries its resource and option definitions).</param>
    /// <returns>The persisted service.</returns>
    /// <exception cref="ArgumentException">If validation fails.</exception>
    /// <exception cref="KeyNotFoundException">If the service does not exist.</exception>
    public async Task<ServiceItem> SaveServiceAsync(ServiceItem service)
    {
        // A whitespace-only name fails inside TrimRequiredName before the 60-character limit is
        // checked on the trimmed length.
        string name = TrimRequiredName(service.Name, Localize("Catalog_Name"));
        if (name.Length > 60)
            throw new ArgumentException(Localization.Messages.Fd()).WithText(Localization.Messages.Fe(), 60);
        service.Name = name;
        // Capacity must lie between 1 and 1,000,000 inclusive; zero and negative values fail the
        // first test.
        if (service.Capacity <= 0 || service.Capacity > 1000000)
            throw new ArgumentException(Localization.Messages.FG()).WithText(Localization.Messages.FH(), 1000000);
        ValidateCommission(service.CommissionType, service.CommissionAmount);
        // All checks so far run before a context is opened, so input rejected there never reaches
        // the database.
        await using var db = await dbContextFactory.CreateDbContextAsync();
        // Puts the resource products and the products of every part of every option into one list,
        // so a product may appear only once in the whole service. A resource on product 4 plus an
        // option part on product 4 gives 2 entries but 1 distinct, and the save is refused. This
        // also keeps the ProductId matching in ApplyServiceChangesAsync unambiguous.
        var productIds = new List<int>(service.Resources.Select((ServiceResource X) => X.ProductId).Concat(service.Options.SelectMany((ServiceOption X) => X.Parts.Select((ServiceOptionPart P) => P.ProductId))));
        if (productIds.Count != productIds.Distinct().Count())
            throw new InvalidOperationException(Localization.Messages.FI()).WithText(Localization.Messages.FJ());
        // One query fetches only the referenced products, as id, flags and name, keyed by id for
        // the availability checks below.
        var products = await db.Products.AsNoTracking().Where((Product X) => productIds.Contains(X.Id)).Select((Product X) => new
        {
            X.Id,
            X.IsDeleted,
            X.IsActive,
            X.Name
        }).ToDictionaryAsync(X => X.Id, X => X);
        // Products are checked in list order and the first unavailable one stops the save; a
        // product counts as available only when it exists, is not deleted and is active.
        foreach (int productId in productIds)
        {
            if (products.TryGetValue(productId, out var product) && !product.IsDeleted && product.IsActive)
                continue;
            // When the id is not found at all, the service name is used as the label; otherwise
            // the product name gets the deleted suffix, or the inactive suffix when it is only
            // inactive, with deleted taking precedence.
            string label = product == null ? service.Name : product.Name + (product.IsDeleted ? Localize("Common_DeletedSuffix") : Localize("Common_InactiveSuffix"));
            throw new InvalidOperationException(label + Localize("Svc_Invalid_ResourceUnavailableSuffix")).WithText(Localization.Messages.Fg(), label);
        }

        // Id 0 means a new service: Add tracks the whole graph of resources, options and parts,
        // and the save writes the generated ids onto these same instances, so the audit entry and
        // the returned object carry them.
        if (service.Id == 0)
        {
            db.Services.Add(service);
            await db.SaveChangesAsync();
        }
        else
        {
            // The stored service is loaded tracked, with its resources, options and parts, so that
            // ApplyServiceChangesAsync can compare the incoming children against them.
            ServiceItem? existing = await db.Services.Include((ServiceItem X) => X.Resources)
                .Include((ServiceItem X) => X.Options)
                .ThenInclude((ServiceOption X) => X.Parts)
                .FirstOrDefaultAsync((ServiceItem X) => X.Id == service.Id);
            if (existing == null)
                throw new KeyNotFoundException(Localization.Messages.FN());
            await ApplyServiceChangesAsync(db, existing, service);
        }

        await authService.RefreshSessionAsync();
        await auditService.LogAsync(nameof(SaveServiceAsync), $"{service.Id}|{service.Name}");
        // On update the incoming object is returned rather than the tracked one; its matched
        // children have had their ids set to those of the stored rows, and children added to the
        // tracked graph received ids on save.
        return service;
    }

    /// <summary>
    /// Merges the incoming service into the tracked one and saves once. Resources are matched by
    /// ProductId, options by Id, and parts by ProductId within their option. Example: stored
    /// resources on products 4 (id 10) and 7 (id 11), incoming on 7 and 9: row 11 is updated, a row
    /// for 9 is inserted and row 10 is removed.
    /// </summary>
    private static async Task ApplyServiceChangesAsync(JalneVikDbContext db, ServiceItem existing, ServiceItem incoming)
    {
        // SetValues copies scalar properties only; the child collections are reconciled one by one
        // below.
        db.Entry(existing).CurrentValues.SetValues(incoming);

        var keptResourceIds = new HashSet<int>();
        foreach (ServiceResource resource in incoming.Resources)
        {
            ServiceResource? current = existing.Resources.FirstOrDefault((ServiceResource X) => X.ProductId == resource.ProductId);
            if (current == null)
            {
                // Clearing the id makes the incoming resource an insert whatever id the caller
                // sent.
                resource.Id = 0;
                existing.Resources.Add(resource);
                continue;
            }

            // The incoming key and parent id are set to those of the stored row before SetValues,
            // so copying the values leaves the tracked row's key and parent unchanged.
            resource.Id = current.Id;
            resource.ServiceId = existing.Id;
            db.Entry(current).CurrentValues.SetValues(resource);
            keptResourceIds.Add(current.Id);
        }

        // Resources added in this pass still have Id 0 and are skipped, so only stored resources
        // whose product is missing from the incoming list are removed.
        foreach (ServiceResource removed in existing.Resources.Where((ServiceResource X) => X.Id != 0 && !keptResourceIds.Contains(X.Id)).ToList())
            db.Remove(removed);

        var keptOptionIds = new HashSet<int>();
        foreach (ServiceOption option in incoming.Options)
        {
            // An option with Id 0, or with an id that is not among this service's stored options,
            // is treated as new.
            ServiceOption? current = option.Id == 0 ? null : existing.Options.FirstOrDefault((ServiceOption X) => X.Id == option.Id);
            if (current == null)
            {
                option.Id = 0;
                // A new option is inserted together with its parts, so the ids of those parts are
                // cleared as well.
                foreach (ServiceOptionPart part in option.Parts)
                    part.Id = 0;
                existing.Options.Add(option);
                continue;
            }

            option.ServiceId = existing.Id;
            db.Entry(current).CurrentValues.SetValues(option);
            keptOptionIds.Add(current.Id);

            var keptPartIds = new HashSet<int>();
            foreach (ServiceOptionPart part in option.Parts)
            {
                // Parts are matched by ProductId within this stored option, in the same way as
                // resources are matched within the service.
                ServiceOptionPart? currentPart = current.Parts.FirstOrDefault((ServiceOptionPart X) => X.ProductId == part.ProductId);
                if (currentPart == null)
                {
                    part.Id = 0;
                    current.Parts.Add(part);
                    continue;
                }

                part.Id = currentPart.Id;
                part.ServiceOptionId = current.Id;
                db.Entry(currentPart).CurrentValues.SetValues(part);
                keptPartIds.Add(currentPart.Id);
            }

            // Parts added in this pass have Id 0 and are excluded, leaving only stored parts whose
            // product no longer appears in this option.
            foreach (ServiceOptionPart removed in current.Parts.Where((ServiceOptionPart X) => X.Id != 0 && !keptPartIds.Contains(X.Id)).ToList())
                db.Remove(removed);
        }

        // Kept options are in keptOptionIds and new ones still have Id 0, so only stored options
        // missing from the incoming list are removed.
        foreach (ServiceOption removed in existing.Options.Where((ServiceOption X) => X.Id != 0 && !keptOptionIds.Contains(X.Id)).ToList())
            db.Remove(removed);

        // One save commits the scalar update and every insert, update and removal of children
        // together.
        await db.SaveChangesAsync();
    }

    /// <summary>
    /// Deletes a service. If the delete is refused because other records still reference it, the service is
    /// deactivated instead.
    /// </summary>
    /// <param name="id">The ID of the service to delete.</param>
    /// <returns>A result indicating whether the record was deleted or only deactivated.</returns>
    /// <exception cref="KeyNotFoundException">If the service does not exist.</exception>
    public async Task<CatalogDeleteResult> DeleteServiceAsync(int id)
    {
        await using var db = await dbContextFactory.CreateDbContextAsync();
        // The service is loaded tracked so that this context saves both the Remove and, on
        // fallback, the IsActive change.
        ServiceItem? item = await db.Services.FirstOrDefaultAsync((ServiceItem X) => X.Id == id);
        if (item == null)
            throw new KeyNotFoundException(Localization.Messages.FN());
        db.Services.Remove(item);
        // The callback captures the tracked item and runs only when the delete is refused.
        return await RunDeleteCatalogAsync(db, nameof(DeleteServiceAsync), id, item.Name, delegate
        {
            item.IsActive = false;
        });
    }

    /// <summary>
    /// Gets all asset-type definitions, including inactive ones when requested (ordered by sort order, then name).
    /// Deleted fields are left out, and inactive fields too unless inactive records are requested.
    /// </summary>
    /// <returns>The asset-type list.</returns>
    public async Task<List<AssetType>> GetAssetTypesAsync(bool includeInactive = false)
    {
        await using var db = await dbContextFactory.CreateDbContextAsync();
        // Reads the same way as services, with identity resolution and no tracking; all fields are
        // loaded here and filtered in memory below.
        var assetTypes = await db.AssetTypes.AsNoTracking().AsNoTrackingWithIdentityResolution().Include((AssetType X) => X.Fields)
            .Where((AssetType X) => includeInactive || X.IsActive)
            .OrderBy((AssetType X) => X.SortOrder)
            .ThenBy((AssetType X) => X.Name)
            .ToListAsync();
        // Replaces each untracked asset type's Fields with a filtered list in sort order: deleted
        // fields are always dropped, and inactive ones only when includeInactive is false. The
        // entities are not tracked, so this never changes stored data.
        foreach (AssetType assetType in assetTypes)
            assetType.Fields = assetType.Fields.Where((AssetField X) => !X.IsDeleted && (includeInactive || X.IsActive)).OrderBy((AssetField X) => X.SortOrder).ToList();
        return assetTypes;
    }

    /// <summary>
    /// Saves an asset type (create or update) and its custom fields: asset-type name required (max. 60), at least one field and
    /// no more than 64, every field needing a name (max. 30) and an input type (a text field needs 1–3 lines; a list
    /// must have 2–15 options with max. 90 chars each), and unique field names. Fields already saved keep their id;
    /// new fields are appended and fields dropped from the list are removed.
    /// </summary>
    /// <param name="assetType">The asset type to save (carries its fields).</param>
    /// <returns>The persisted asset type.</returns>
    /// <exception cref="ArgumentException">If validation fails.</exception>
    /// <exception cref="KeyNotFoundException">If the asset type does not exist.</exception>
    public async Task<AssetType> SaveAssetTypeAsync(AssetType assetType)
    {
        string name = TrimRequiredName(assetType.Name, Localize("Catalog_Name"));
        if (name.Length > 60)
            throw new ArgumentException(Localization.Messages.Fh()).WithText(Localization.Messages.Fi(), 60);
        assetType.Name = name;
        // Fields flagged IsDeleted take no part in validation or saving; the list holds the same
        // instances as assetType.Fields, so the trimmed names and cleaned options below land on
        // the incoming object.
        var fields = assetType.Fields.Where((AssetField X) => !X.IsDeleted).OrderBy((AssetField X) => X.SortOrder).ToList();
        // A saved asset type must keep between 1 and 64 non-deleted fields.
        if (fields.Count == 0)
            throw new InvalidOperationException(Localization.Messages.Fj()).WithText(Localization.Messages.Fk());
        if (fields.Count > 64)
            throw new InvalidOperationException(Localization.Messages.Fl(64)).WithText(Localization.Messages.Fm(), 64, fields.Count);
        // number is the field's 1-based position in sort order and appears in every message, so
        // the third field by SortOrder with a 31-character name fails with number 3.
        foreach (var (number, field) in fields.Select((field, index) => (index + 1, field)))
        {
            field.Name = TrimRequiredName(field.Name, Localization.Messages.Fn(number));
            if (field.Name.Length > 30)
                throw new ArgumentException(Localization.Messages.Fo(number)).WithText(Localization.Messages.Fp(), number, 30);
            if (field.Type == InputFieldType.Text)
            {
                // Only Text fields have a line-count rule (1 to 3), and only List fields have
                // option rules; other input types skip both.
                if (field.TextLines is < 1 or > 3)
                    throw new ArgumentException(Localization.Messages.Fq(number)).WithText(Localization.Messages.Fr(), number);
            }
            else if (field.Type == InputFieldType.List)
            {
                // Options are counted after cleaning, so blank lines and case-insensitive
                // duplicates do not count toward the 2-to-15 range: "Red\nred\n \nBlue" yields two
                // options.
                List<string> options = SplitDistinctLines(field.Options);
                if (options.Count is < 2 or > 15)
                    throw new ArgumentException(Localization.Messages.Fs(number)).WithText(Localization.Messages.Ft(), number);
                if (options.FirstOrDefault((string X) => X.Length > 90) != null)
                    throw new ArgumentException(Localization.Messages.Fu(number)).WithText(Localization.Messages.Fv(), number, 90);
                // InputOptions receives the cleaned list rather than the text as typed.
                field.InputOptions = options;
            }
        }

        // Names are compared case-insensitively after trimming, so "Colour" and "colour" collide;
        // the message names the first field of the first group that collides.
        if (fields.GroupBy((AssetField X) => X.Name.Trim().ToLowerInvariant()).FirstOrDefault((IGrouping<string, AssetField> X) => X.Count() > 1) is IGrouping<string, AssetField> grouping)
            throw new InvalidOperationException(string.Format(Localize("Catalog_DuplicateField"), grouping.First().Name.Trim())).WithText("Catalog_DuplicateField", grouping.First().Name.Trim());
        await using var db = await dbContextFactory.CreateDbContextAsync();
        // For a new asset type, every kept field is forced to Id 0 so that it is inserted along
        // with the type.
        if (assetType.Id == 0)
        {
            foreach (var item in fields)
                item.Id = 0;
            db.AssetTypes.Add(assetType);
        }
        else
        {
            // The stored type is loaded tracked with its fields so that the stored rows can be
            // compared against the incoming list.
            AssetType? existing = await db.AssetTypes.Include((AssetType X) => X.Fields)
                .FirstOrDefaultAsync((AssetType X) => X.Id == assetType.Id);
            if (existing == null)
                throw new KeyNotFoundException(Localization.Messages.Fw());
            db.Entry(existing).CurrentValues.SetValues(assetType);
            // Only ids from the kept incoming fields survive; a stored field whose id is absent is
            // removed below, including one the caller sent flagged IsDeleted.
            var keptIds = fields.Where((AssetField X) => X.Id != 0).Select((AssetField X) => X.Id).ToHashSet();
            // Removal runs before new fields are added, and the Id != 0 test leaves unsaved fields
            // alone.
            foreach (AssetField removed in existing.Fields.Where((AssetField X) => X.Id != 0 && !keptIds.Contains(X.Id)).ToList())
                db.Remove(removed);
            foreach (var item in fields)
            {
                // Fields are matched by id; an unknown non-zero id is treated as a new field and
                // its id is cleared.
                AssetField? assetField = item.Id == 0 ? null : existing.Fields.FirstOrDefault((AssetField X) => X.Id == item.Id);
                if (assetField == null)
                {
                    item.Id = 0;
                    existing.Fields.Add(item);
                    continue;
                }

                // The scalar properties are copied one at a time onto the tracked field, and
                // InputOptions gets a copy of the incoming list rather than the same list
                // instance.
                assetField.Name = item.Name;
                assetField.Type = item.Type;
                assetField.TextLines = item.TextLines;
                assetField.SortOrder = item.SortOrder;
                assetField.InputOptions = item.InputOptions.ToList();
                assetField.IsActive = item.IsActive;
            }
        }

        // One save covers both the insert and the update path; on insert it sets the generated ids
        // on assetType and its fields, which the audit entry then records along with the field
        // count.
        await db.SaveChangesAsync();
        await authService.RefreshSessionAsync();
        await auditService.LogAsync(nameof(SaveAssetTypeAsync), $"{assetType.Id}|{assetType.Name}|{fields.Count}");
        return assetType;
    }

    /// <summary>
    /// Splits on '\n', trims each entry, drops blank ones and keeps the first spelling of
    /// case-insensitive duplicates, in input order; trimming also removes '\r', so text with CRLF
    /// line endings splits the same way. Null gives an empty list.
    /// </summary>
    private static List<string> SplitDistinctLines(string? options)
    {
        return (options ?? string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// <summary>
    /// Deletes an asset-type definition. If the delete is refused because other records still reference it, the
    /// asset type is deactivated instead.
    /// </summary>
    /// <param name="id">The ID of the asset-type definition to delete.</param>
    /// <returns>A result indicating whether the record was deleted or only deactivated.</returns>
    /// <exception cref="KeyNotFoundException">If the asset type does not exist.</exception>
    public async Task<CatalogDeleteResult> DeleteAssetTypeAsync(int id)
    {
        await using var db = await dbContextFactory.CreateDbContextAsync();
        AssetType? assetType = await db.AssetTypes.FirstOrDefaultAsync((AssetType X) => X.Id == id);
        if (assetType == null)
            throw new KeyNotFoundException(Localization.Messages.Fx());
        db.AssetTypes.Remove(assetType);
        return await RunDeleteCatalogAsync(db, nameof(DeleteAssetTypeAsync), id, assetType.Name, delegate
        {
            assetType.IsActive = false;
        });
    }

    /// <summary>Gets all service-order statuses, including inactive ones when requested (ordered by sort order).</summary>
    /// <returns>The order-status list.</returns>
    public async Task<List<ServiceOrderStatus>> GetOrderStatusesAsync(bool includeInactive = false)
    {
        await using var db = await dbContextFactory.CreateDbContextAsync();
        // The seeded statuses have SortOrder 1 and 2, so they sort ahead of statuses with higher
        // sort values; equal sort values are ordered by name.
        return await db.ServiceOrderStatuses.AsNoTracking().Where((ServiceOrderStatus X) => includeInactive || X.IsActive).OrderBy((ServiceOrderStatus X) => X.SortOrder).ThenBy((ServiceOrderStatus X) => X.Name)
            .ToListAsync();
    }

    /// <summary>
    /// Saves an order status (create or update): name required (max. 30) and unique among the active, non-deleted
    /// statuses (case-insensitive). The icon, background colour and button-text colour are trimmed; each colour must be
    /// empty or a valid colour value.
    /// </summary>
    /// <param name="status">The order status to save.</param>
    /// <returns>The persisted order status.</returns>
    /// <exception cref="ArgumentException">If validation fails.</exception>
    /// <exception cref="KeyNotFoundException">If the order status does not exist.</exception>
    public async Task<ServiceOrderStatus> SaveOrderStatusAsync(ServiceOrderStatus status)
    {
        var name = TrimRequiredName(status.Name, Localize("Catalog_Name"));
        if (name.Length > 30)
            throw new ArgumentException(Localization.Messages.FB()).WithText(Localization.Messages.FC(), 30);
        status.Name = name;
        // The icon and both colours are trimmed before validation, so surrounding spaces never
        // fail the colour check.
        status.FontIcon = status.FontIcon.Trim();
        status.BackgroundColor = status.BackgroundColor.Trim();
        // A colour passes when it is empty, equal to one fixed value, or matches the pattern; the
        // button-text colour below follows the same rule with its own messages.
        if (status.BackgroundColor.Length != 0 && status.BackgroundColor != Localization.Messages.FL() && !System.Text.RegularExpressions.Regex.IsMatch(status.BackgroundColor, Localization.Messages.FM()))
            throw new ArgumentException(Localization.Messages.FN()).WithText(Localization.Messages.FO());
        status.ButtonTextColor = status.ButtonTextColor.Trim();
        if (status.ButtonTextColor.Length != 0 && status.ButtonTextColor != Localization.Messages.FL() && !System.Text.RegularExpressions.Regex.IsMatch(status.ButtonTextColor, Localization.Messages.FM()))
            throw new ArgumentException(Localization.Messages.FP()).WithText(Localization.Messages.FQ());
        await using var db = await dbContextFactory.CreateDbContextAsync();
        // The query leaves out the status's own id, so saving a status again under its own name
        // succeeds; inactive or deleted statuses never block a name.
        if (await db.ServiceOrderStatuses.AsNoTracking().AnyAsync((ServiceOrderStatus X) => X.Id != status.Id && !X.IsDeleted && X.IsActive && X.Name.ToLower() == name.ToLower()))
            throw new InvalidOperationException(Localization.Messages.FS()).WithText(Localization.Messages.FT(), name);
        // Positive ids and the two seeded ids -1 and -2 update a stored row; every other id,
        // including 0, goes to insert.
        if (status.Id > 0 || status.Id == -1 || status.Id == -2)
        {
            ServiceOrderStatus? existing = await db.ServiceOrderStatuses.FirstOrDefaultAsync((ServiceOrderStatus X) => X.Id == status.Id);
            if (existing == null)
                throw new KeyNotFoundException(Localization.Messages.FR());
            // SetValues copies every scalar of the incoming status onto the tracked row, including
            // the trimmed name and colours.
            db.Entry(existing).CurrentValues.SetValues(status);
        }
        else
        {
            db.ServiceOrderStatuses.Add(status);
        }

        await db.SaveChangesAsync();
        await authService.RefreshSessionAsync();
        await auditService.LogAsync(nameof(SaveOrderStatusAsync), $"{status.Id}|{status.Name}");
        return status;
    }

    /// <summary>
    /// Deletes a service-order status. If the delete is refused because other records still reference it, the
    /// status is deactivated instead. The system statuses (negative ids) can never be deleted.
    /// </summary>
    /// <param name="id">The ID of the order status to delete.</param>
    /// <returns>A result indicating whether the record was deleted or only deactivated.</returns>
    /// <exception cref="InvalidOperationException">If the status is a system status (ID &lt; 0).</exception>
    /// <exception cref="KeyNotFoundException">If the order status does not exist.</exception>
    public async Task<CatalogDeleteResult> DeleteOrderStatusAsync(int id)
    {
        // The seeded statuses use negative ids, so any negative id is refused before a context is
        // even opened.
        if (id < 0)
            throw new InvalidOperationException(Localization.Messages.FU()).WithText(Localization.Messages.FV());
        await using var db = await dbContextFactory.CreateDbContextAsync();
        ServiceOrderStatus? status = await db.ServiceOrderStatuses.FirstOrDefaultAsync((ServiceOrderStatus X) => X.Id == id);
        if (status == null)
            throw new KeyNotFoundException(Localization.Messages.FW());
        db.ServiceOrderStatuses.Remove(status);
        // As with the other deletes, the status is deactivated only if the database refuses the
        // Remove.
        return await RunDeleteCatalogAsync(db, nameof(DeleteOrderStatusAsync), id, status.Name, delegate
        {
            status.IsActive = false;
        });
    }

    /// <summary>Gets all workers, including inactive ones when requested (ordered by name).</summary>
    /// <returns>The worker list.</returns>
    public async Task<List<Worker>> GetWorkersAsync(bool includeInactive = false)
    {
        await using var db = await dbContextFactory.CreateDbContextAsync();
        return await db.Workers.AsNoTracking().Where((Worker X) => includeInactive || X.IsActive).OrderBy((Worker X) => X.Name)
            .ToListAsync();
    }

    /// <summary>
    /// Saves a worker (create or update): name required (max. 60); negative limits are reset to zero and a zero
    /// <c>RequestedWorkersMax</c> takes the settings' default. The maximum number of workers only gates adding a new worker.
    /// </summary>
    /// <param name="worker">The worker to save.</param>
    /// <returns>The persisted worker.</returns>
    /// <exception cref="ArgumentException">If validation fails.</exception>
    /// <exception cref="KeyNotFoundException">If the worker does not exist.</exception>
    /// <exception cref="InvalidOperationException">If the maximum number of workers has been reached.</exception>
    public async Task<Worker> SaveWorkerAsync(Worker worker)
    {
        string name = TrimRequiredName(worker.Name, Localize("Catalog_Name"));
        if (name.Length > 60)
            throw new ArgumentException(Localization.Messages.FY()).WithText(Localization.Messages.FZ(), 60);
        // Negative limits are first set to zero, and a RequestedWorkersMax of zero then takes the
        // settings default: -5 becomes 0 and then WorkersMaxRequested, while an
        // UnreadNotificationsMax of -5 stays at 0.
        if (worker.RequestedWorkersMax < 0)
            worker.RequestedWorkersMax = 0;
        if (worker.UnreadNotificationsMax < 0)
            worker.UnreadNotificationsMax = 0;
        // The settings are read once and supply both the default request limit and the worker
        // limit.
        var settings = await settingsService.GetSettingsAsync();
        if (worker.RequestedWorkersMax <= 0)
            worker.RequestedWorkersMax = settings.WorkersMaxRequested;
        await using var db = await dbContextFactory.CreateDbContextAsync();
        // The limit applies only to new workers and counts every non-deleted worker, inactive ones
        // included; with MaxWorkers at 5 and five such workers, adding a sixth is refused, while
        // editing an existing worker is never blocked.
        if (worker.Id == 0 && await db.Workers.AsNoTracking().CountAsync((Worker X) => !X.IsDeleted) >= settings.MaxWorkers)
            throw new InvalidOperationException(Localization.Messages.Gc()).WithText(Localization.Messages.Gd(), settings.MaxWorkers - 1);
        Worker saved;
        if (worker.Id == 0)
        {
            // A new worker is inserted as sent, with only its name replaced by the trimmed value.
            worker.Name = name;
            db.Workers.Add(worker);
            saved = worker;
        }
        else
        {
            // An update copies only the listed properties onto the tracked row; every other
            // property of the stored worker keeps its stored value.
            saved = await db.Workers.FirstOrDefaultAsync((Worker X) => X.Id == worker.Id) ?? throw new KeyNotFoundException(Localization.Messages.Ge());
            saved.Name = name;
            saved.Code = worker.Code;
            saved.WorkerType = worker.WorkerType;
            saved.RequestedWorkersMax = worker.RequestedWorkersMax;
            saved.UnreadNotificationsMax = worker.UnreadNotificationsMax;
            saved.AllowsShareLinkCreation = worker.AllowsShareLinkCreation;
            saved.IsActive = worker.IsActive;
            saved.IsDeleted = worker.IsDeleted;
            saved.UserType = worker.UserType;
            saved.UserId = worker.UserId;
            saved.VatNumber = worker.VatNumber;
        }

        // On insert, the save writes the generated id onto saved, so the audit entry records it.
        await db.SaveChangesAsync();
        await authService.RefreshSessionAsync();
        await auditService.LogAsync(nameof(SaveWorkerAsync), $"{saved.Id}|{saved.Name}");
        return saved;
    }

    /// <summary>
    /// Deletes a worker. If the delete is refused because other records still reference it, the worker is
    /// deactivated instead.
    /// </summary>
    /// <param name="id">The ID of the worker to delete.</param>
    /// <returns>A result indicating whether the record was deleted or only deactivated.</returns>
    /// <exception cref="KeyNotFoundException">If the worker does not exist.</exception>
    public async Task<CatalogDeleteResult> DeleteWorkerAsync(int id)
    {
        await using var db = await dbContextFactory.CreateDbContextAsync();
        // The worker is loaded tracked so that the deactivation fallback can change IsActive on
        // the same entity.
        Worker? worker = await db.Workers.FirstOrDefaultAsync((Worker X) => X.Id == id);
        if (worker == null)
            throw new KeyNotFoundException(Localization.Messages.Ge());
        db.Workers.Remove(worker);
        return await RunDeleteCatalogAsync(db, nameof(DeleteWorkerAsync), id, worker.Name, delegate
        {
            worker.IsActive = false;
        });
    }

    /// <summary>
    /// Resolves a key through the injected localiser; it supplies labels and suffixes, while most
    /// messages come from Localization.Messages.
    /// </summary>
    private string Localize(string key)
    {
        return localizer.Get(key);
    }

    /// <summary>
    /// Seeds the built-in service-order statuses when they are missing. They carry fixed negative ids
    /// (-1 and -2) and cannot be deleted (see <see cref="DeleteOrderStatusAsync"/>).
    /// </summary>
    public async Task EnsureDefaultsAsync()
    {
        // Each built-in status is checked separately, so one that is missing is restored even when
        // the other exists, and repeated calls add nothing once both are present.
        await using var db = await dbContextFactory.CreateDbContextAsync();
        bool seeded = false;
        if (!await db.ServiceOrderStatuses.AnyAsync((ServiceOrderStatus X) => X.Id == -1))
        {
            db.ServiceOrderStatuses.Add(new ServiceOrderStatus
            {
                Id = -1,
                Name = Localization.Messages.Gi(),
                SortOrder = 1,
                IsActive = true
            });
            seeded = true;
        }

        if (!await db.ServiceOrderStatuses.AnyAsync((ServiceOrderStatus X) => X.Id == -2))
        {
            db.ServiceOrderStatuses.Add(new ServiceOrderStatus
            {
                Id = -2,
                Name = Localization.Messages.Gk(),
                SortOrder = 2,
                IsActive = true
            });
            seeded = true;
        }

        // When both statuses already exist, nothing is saved, the session is not refreshed and no
        // audit entry is written.
        if (!seeded)
            return;

        await db.SaveChangesAsync();
        await authService.RefreshSessionAsync();
        // The audit entry records only the seeding action name, with no details.
        await auditService.LogAsync(CatalogDefaultsSeededKey, string.Empty);
    }
}
