/*
 * Resolves a batch of sold item IDs into ProductInfo entries for reports. Positive IDs are matched
 * against products and negative IDs, once negated, against service items, with both queries
 * bypassing query filters. A map of all category names is loaded first and shared by a local
 * factory. Products fill the result, services are added under their negative keys, and any ID
 * still missing gets a blank entry.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    /// <summary>
    /// Translates a batch of product/service IDs (items that may have been deleted) into
    /// readable names + categories, using batched lookups instead of a per-ID N+1 DB query.
    /// Service IDs are stored as negative numbers. IDs that no longer exist in either table
    /// get an empty entry so historical reports still render.
    /// </summary>
    private async Task<Dictionary<int, ProductInfo>> LoadProductLookupAsync(

        JalneVikDbContext db, IEnumerable<int> ids)

    {
        // An ID of 0 lands in neither list, so it always ends up with a blank entry.
        var distinctIds = ids.Distinct().ToList();
        var productIds = distinctIds.Where(id => id > 0).ToList();
        // Negation turns -7 into service row 7, and the loop at 59 negates it back so the key
        // matches the caller's ID.
        var serviceIds = distinctIds.Where(id => id < 0).Select(id => -id).ToList();

        // Loads every category at once with no ID filter, so the factory can resolve names in
        // memory.
        var categories = await db.Categories.AsNoTracking().ToDictionaryAsync(c => c.Id, c => c.Name);

        var products = await db.Products.AsNoTracking().IgnoreQueryFilters()
            .Where(p => productIds.Contains(p.Id))
            .Select(p => new { p.Id, p.Name, p.CategoryId, p.BrandId, p.BaseUnitName })
            .ToListAsync();

        var services = await db.ServiceItems.AsNoTracking().IgnoreQueryFilters()
            .Where(s => serviceIds.Contains(s.Id))
            .Select(s => new { s.Id, s.Name, s.CategoryId })
            .ToListAsync();

        // If the category ID is null or absent from the map, the category name is empty.
        ProductInfo CreateProduct(string name, int? categoryId, int? brandId, string baseUnitName) =>
            new ProductInfo(
                name,
                categoryId,
                categoryId.HasValue && categories.TryGetValue(categoryId.Value, out var categoryName) ? categoryName : string.Empty,
                brandId,
                baseUnitName);

        var result = products.ToDictionary(p => p.Id, p => CreateProduct(
            p.Name,
            p.CategoryId,
            p.BrandId,
            p.BaseUnitName));

        foreach (var s in services)
        {
            result[-s.Id] = CreateProduct(
                s.Name,
                s.CategoryId,
                null,
                string.Empty);
        }

        // Runs after both tables are read, so only IDs that neither matched get a blank entry.
        foreach (var id in distinctIds.Where(id => !result.ContainsKey(id)))
        {
            result[id] = new ProductInfo(
                string.Empty,
                null,
                null,
                null,
                string.Empty);
        }

        return result;
    }
}
