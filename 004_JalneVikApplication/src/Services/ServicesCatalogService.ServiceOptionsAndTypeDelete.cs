/*
 * Validates and merges edits to a service's priced options and their parts onto a tracked entity,
 * and removes equipment types. ApplyServiceChangesAsync checks the incoming payload against the
 * products table. It then updates or adds options and parts in place and marks the missing ones
 * for removal. It never saves, so its changes take effect only when the caller saves the same
 * context. TryDeleteServiceTypeAsync checks the permission first, then either soft-deletes and
 * audits the type or defers to RunDeleteCatalogAsync when service orders refer to it.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Core.Constants;

namespace JalneVik.Application.Services;

public partial class ServicesCatalogService : IServicesCatalogService
{
    /// <summary>
    /// Applies an incoming service's options and their parts onto the tracked
    /// service. Options are matched by <c>Id</c> (0 = new) and parts by product;
    /// options/parts absent from the payload are removed.
    /// </summary>
    private static async Task ApplyServiceChangesAsync(JalneVikDbContext context, ServiceItem existing, ServiceItem incoming)
    {
        // Names are trimmed before they are added, and they are compared case-insensitively, so
        // "Wash" and " wash" count as duplicates.
        var nameSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        var partProductIds = incoming.Options.SelectMany(o => o.Parts)
            .Select(p => p.ProductId).Distinct().ToList();
        // Part ids are distinct, so the count equals the list length only when every id exists;
        // with ids {4,7,9} and 9 missing, the count is 2, not 3, and the call throws. A payload
        // with no parts passes, since 0 equals 0.
        var servicePartCount = await context.Products
            .CountAsync(p => partProductIds.Contains(p.Id));

        if (servicePartCount != partProductIds.Count)
        {
            throw UserErrors.WithText(new ArgumentException("Every part in a service type's options must be a sticker or a Service product"), CoreLocalizedTexts.InvalidServicePart);
        }

        // Holds the ids of existing options that are kept. New options still have Id 0, so they
        // are never added here, and the removal pass at the end skips Id 0.
        var optionIds = new HashSet<int>();

        // Sort order follows payload order, so three options get 0, 1 and 2.
        var sort = 0;

        foreach (var option in incoming.Options)
        {
            var name = (option.Name ?? string.Empty).Trim();

            if (name.Length == 0)
            {
                throw UserErrors.WithText(new ArgumentException("Service option name is required"), CoreLocalizedTexts.ServiceOptionNameRequired);
            }

            if (!nameSet.Add(name))
            {
                throw UserErrors.WithText(new ArgumentException($"Service option name '{name}' appears more than once on this service type"), CoreLocalizedTexts.DuplicateServiceOptionName, name);
            }

            if (option.Price < 0)
            {
                throw UserErrors.WithText(new ArgumentException("Option price cannot be negative"), CoreLocalizedTexts.NegativeOptionPrice);
            }

            // The bound is inclusive, so exactly 10,000,000 is accepted.
            if (option.Price > 10_000_000m)
            {
                throw UserErrors.WithText(new ArgumentException("Option price cannot exceed 10,000,000"), CoreLocalizedTexts.OptionPriceCeiling);
            }

            if (option.Parts.Any(p => p.Quantity <= 0))
            {
                throw UserErrors.WithText(new ArgumentException("Part quantity must be greater than zero"), CoreLocalizedTexts.PartQuantityRequired);
            }

            // Duplicates are checked only within one option, so the same product may appear on
            // different options.
            if (option.Parts.Select(p => p.ProductId).Distinct().Count() != option.Parts.Count)
            {
                throw UserErrors.WithText(new ArgumentException("A service option cannot list the same part more than once"), CoreLocalizedTexts.DuplicatePartOnOption);
            }

            // An id that is not found among this service's options is treated as a new option
            // rather than rejected.
            var dbOption = option.Id == 0 ? null : existing.Options.FirstOrDefault(o => o.Id == option.Id);

            if (dbOption == null)
            {
                dbOption = new ServiceOption();
                existing.Options.Add(dbOption);
            }

            dbOption.Name = name;
            dbOption.Price = option.Price;
            dbOption.SortOrder = sort++;

            if (dbOption.Id != 0)
            {
                optionIds.Add(dbOption.Id);
            }

            var partIds = new HashSet<int>();

            foreach (var part in option.Parts)
            {
                // Parts are matched by product, so an existing row keeps its Id and only its
                // quantity is updated.
                var dbPart = dbOption.Parts.FirstOrDefault(p => p.ProductId == part.ProductId);

                if (dbPart == null)
                {
                    dbPart = new ServiceOptionPart { ProductId = part.ProductId };
                    dbOption.Parts.Add(dbPart);
                }

                dbPart.Quantity = part.Quantity;

                if (dbPart.Id != 0)
                {
                    partIds.Add(dbPart.Id);
                }
            }

            // The list is snapshotted with ToList before rows are marked for deletion.
            foreach (var removed in dbOption.Parts.Where(p => p.Id != 0 && !partIds.Contains(p.Id)).ToList())
            {
                context.ServiceOptionParts.Remove(removed);
            }
        }

        foreach (var removed in existing.Options.Where(o => o.Id != 0 && !optionIds.Contains(o.Id)).ToList())
        {
            context.ServiceOptions.Remove(removed);
        }
    }

    /// <summary>
    /// See <see cref="IServicesCatalogService.TryDeleteServiceTypeAsync"/>.
    /// While any ServiceOrder references the asset type, the shared catalog
    /// delete path decides; otherwise it is soft-deleted and audited.
    /// </summary>
    public async Task<CatalogDeleteResult> DeleteAssetTypeAsync(int serviceTypeId)
    {
        PermissionGuard.EnsurePermission(authService, localizer, PermissionKeys.ServicesCatalogManage);

        using var context = await dbContextFactory.CreateDbContextAsync();
        // A missing or already-deleted type returns Deleted, so repeated calls succeed.
        var serviceType = await context.AssetTypes.FirstOrDefaultAsync(s => s.Id == serviceTypeId && !s.IsDeleted);

        if (serviceType == null)
        {
            return CatalogDeleteResult.Deleted;
        }

        if (await context.ServiceOrders.AnyAsync(o => o.AssetTypeId == serviceTypeId))
        {
            // The soft-delete is passed as a callback, and the shared path's result is returned
            // unchanged.
            return await RunDeleteCatalogAsync(context, "ServiceItem", serviceTypeId, serviceType.Name, () => serviceType.IsDeleted = true);
        }

        serviceType.IsDeleted = true;
        // The save happens before the audit entry, so a failed save logs nothing.
        await context.SaveChangesAsync();
        await auditService.LogAsync(AuditActionType.ServiceTypeDeleted, "ServiceItem", serviceTypeId.ToString(), $"Deleted service type {serviceType.Name}.");

        return CatalogDeleteResult.Deleted;
    }
}
