/*
 * Builds one no-tracking product query with related collections loaded, narrows it by the flags
 * and search text, then returns either a ranked, limited list or every match sorted by name.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task<List<Product>> SearchAdvancedAsync(string? searchText, int? limit, bool includeInactive, bool onlyActive, bool includeDeleted)
    {
        using var db = await contextFactory.CreateDbContextAsync();
        IQueryable<Product> q = db.Products.AsQueryable();
        // When includeDeleted is true, the context's default query filters are dropped for this query.
        if (includeDeleted) q = q.IgnoreQueryFilters();
        q = q.AsNoTracking().Include(p => p.Barcodes).Include(p => p.Units).Include(p => p.Promotions).Include(p => p.OpenedItems)
             .Where(p => p.Reference != AppDesign.SkipProductRef && p.Reference != AppDesign.SkipProductFullRef);
        if (!includeInactive) q = q.Where(p => p.IsActive);
        // Null or blank text adds no text filter, so only the flags narrow the result.
        var search = searchText?.Trim() ?? string.Empty;
        if (!string.IsNullOrWhiteSpace(search))
            q = q.Where(p => EF.Functions.Like(p.Name, AppDesign.LikePattern(search)) || (p.Reference != null && EF.Functions.Like(p.Reference, AppDesign.LikePattern(search))) ||
                             p.Barcodes.Any(bc => EF.Functions.Like(bc.Barcode, AppDesign.LikePattern(search))) || p.Units.Any(u => u.Barcode != null && EF.Functions.Like(u.Barcode, AppDesign.LikePattern(search))));
        // With onlyActive, keeps only products with an active promotion running at the current UTC
        // time; a null end date never expires.
        if (onlyActive)
        { var now = DateTime.UtcNow; q = q.Where(p => p.Promotions.Any(pr => pr.IsActive && pr.StartDate <= now && (pr.EndDate == null || pr.EndDate >= now))); }
        if (limit.HasValue && !string.IsNullOrWhiteSpace(search))
        {
            // Exact barcode, reference or name matches rank 0, contains-pattern hits on name or
            // barcode rank 1, others 2; the cast for ThenBy holds because OrderBy was just
            // applied.
            q = q.OrderBy(p => p.Barcodes.Any(bc => bc.Barcode == search) ? 0 : (p.Reference == search || p.Name == search ? 0 : (EF.Functions.Like(p.Name, AppDesign.LikeContainsPattern(search)) || p.Barcodes.Any(bc => EF.Functions.Like(bc.Barcode, AppDesign.LikeContainsPattern(search)))) ? 1 : 2));
            var lim = await ((IOrderedQueryable<Product>)q).ThenBy(p => p.Name).Take(limit.Value).ToListAsync();
            return lim;
        }
        var list = await q.OrderBy(p => p.Name).ToListAsync();
        return list;
    }
}
