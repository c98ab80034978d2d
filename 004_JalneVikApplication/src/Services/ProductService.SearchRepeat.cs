/*
 * Searches products through a context created per call, composing one no-tracking EF Core query
 * from optional flags. It filters by status, text and current promotions, then either ranks by
 * match quality with a limit or orders by name.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task<List<Product>> SearchAsync(string term, int? limit, bool ignoreQueryFilters = false, bool activeOnly = true, bool includePromoColumns = false)
    {
        // The context is disposed on return, so returned entities are detached.
        using var db = await _dbFactory.CreateDbContextAsync();

        var q = db.Products
            .AsQueryable();
            
        if (ignoreQueryFilters) q = q.IgnoreQueryFilters();
            
        q = q.AsNoTracking()
            .Include(p => p.Barcodes)
            .Include(p => p.Units)
            .Include(p => p.Promotions)
            .Include(p => p.OpenedItems)
            .Where(p => p.Reference != "9511" && p.Reference != "9512");
            
        if (activeOnly)
        {
            q = q.Where(p => p.IsActive);
        }

        // A null or blank term skips text filtering, and the limit is then ignored.
        var t = term?.Trim() ?? string.Empty;
        if (!string.IsNullOrWhiteSpace(t))
        {
            // Substring match on name, reference, product barcodes or unit barcodes; for example,
            // "12" matches barcode "5012345".
            q = q.Where(p => EF.Functions.Like(p.Name, $"%{t}%") || (p.Reference != null && EF.Functions.Like(p.Reference, $"%{t}%")) || p.Barcodes.Any(b => EF.Functions.Like(b.Barcode, $"%{t}%")) || p.Units.Any(u => u.Barcode != null && EF.Functions.Like(u.Barcode, $"%{t}%")));
        }

        if (includePromoColumns)
        {
            // One captured instant is used for every promotion; a null EndDate means open-ended.
            var now = DateTime.UtcNow;
            q = q.Where(p => p.Promotions.Any(promo => promo.IsActive && promo.StartDate <= now && (promo.EndDate == null || promo.EndDate >= now)));
        }

        if (limit.HasValue && !string.IsNullOrWhiteSpace(t))
        {
            // Rank 0 is an exact barcode, reference or name match, 1 is a name or barcode prefix,
            // and 2 is anything else. Ties are broken by name.
            return await q
                .OrderBy(p => p.Barcodes.Any(b => b.Barcode == t) || p.Reference == t || p.Name == t ? 0 : (EF.Functions.Like(p.Name, $"{t}%") || p.Barcodes.Any(b => EF.Functions.Like(b.Barcode, $"{t}%")) ? 1 : 2))
                .ThenBy(p => p.Name)
                .Take(limit.Value)
                .ToListAsync();
        }

        return await q.OrderBy(p => p.Name).ToListAsync();
    }
}
