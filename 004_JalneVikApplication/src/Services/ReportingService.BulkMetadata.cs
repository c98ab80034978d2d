/*
 * Builds a map of display metadata for stack item IDs, where positive IDs name products and
 * negative IDs name service items by their negated key. It loads all category names once, queries
 * both tables including rows hidden by query filters, and adds placeholder entries for IDs matched
 * by neither.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
#pragma warning disable CS8620 // Nullability mismatch in query expression anonymous types

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    private static async Task<System.Collections.Generic.Dictionary<int, ItemDisplayInfo>> BulkGetMetadata(IEnumerable<int> ids, JalneVikDbContext dbContext)
    {
        // Duplicates are dropped so each ID is queried and filled once; an ID of zero falls into
        // neither list and so always gets a placeholder.
        var stackIds = ids.Distinct().ToList();
        var productIds = stackIds.Where(id => id > 0).ToList();
        // A service ID of -7 is looked up as key 7 and stored back under -7.
        var serviceIds = stackIds.Where(id => id < 0).Select(id => -id).ToList();

        var categories = await dbContext.Categories.AsNoTracking().ToDictionaryAsync(c => c.Id, c => c.Name);

        // The category name is null when the item has no category or its ID is absent from the
        // loaded map.
        ItemDisplayInfo Describe(string name, int? categoryId, int? brandId, string baseUnitName) =>
            new ItemDisplayInfo(name, categoryId, categoryId.HasValue ? categories.GetValueOrDefault(categoryId.Value) : null, brandId, baseUnitName);

        // Use IgnoreQueryFilters to allow querying items in stacks that are no longer in the active inventory
        var productData = await dbContext.Products
            .IgnoreQueryFilters()
            .AsNoTracking()
            .Where(p => productIds.Contains(p.Id))
            .Select(p => new { p.Id, p.Name, p.CategoryId, p.BrandId, p.BaseUnitName })
            .ToListAsync();

        // Use IgnoreQueryFilters to allow querying services in stacks that are no longer active
        var serviceData = await dbContext.ServiceItems
            .IgnoreQueryFilters()
            .AsNoTracking()
            .Where(s => serviceIds.Contains(s.Id))
            .Select(s => new { s.Id, s.Name, s.CategoryId })
            .ToListAsync();

        var result = productData.ToDictionary(p => p.Id, p => 
            Describe(p.Name, p.CategoryId, p.BrandId, p.BaseUnitName));

        foreach (var service in serviceData)
        {
            // Services have no brand and always take the service base unit.
            result[-service.Id] = Describe(service.Name, service.CategoryId, null, BaseUnitCatalog.Service);
        }

        // Ensure every requested ID has an entry to reflect that it's a deleted item
        foreach (var id in stackIds.Where(id => !result.ContainsKey(id)))
        {
            result[id] = new ItemDisplayInfo(string.Empty, null, null, null, string.Empty);
        }

        return result;
    }
}
