/*
 * Each query opens its own short-lived context from the factory and reads active products
 * untracked, with barcodes and units loaded. One returns all low-stock matches by name. The other
 * filters by an optional keyword, counts the matches, then returns one page, newest Id first.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task<List<Product>> GetLowStockAsync()
    {
        using var db = await contextFactory.CreateDbContextAsync();
        return await db.Products.AsNoTracking()
            .Include(p => p.Barcodes)
            .Include(p => p.Units)
            .Where(p => p.IsActive && p.TrackStock && p.Quantity <= p.MinStockLevel)
            .OrderBy(p => p.Name)
            .ToListAsync();
    }

    public async Task<(List<Product> Products, int Total)> SearchAsync(string keyword, int page, int pageSize)
    {
        using var db = await contextFactory.CreateDbContextAsync();
        var q = db.Products.AsNoTracking()
            .Include(p => p.Barcodes)
            .Include(p => p.Units)
            .Where(p => p.IsActive);

        if (!string.IsNullOrWhiteSpace(keyword))
        {
            var lower = keyword.ToLower();
            // Name and barcode are matched ignoring case, while the price's string form is matched
            // against the unchanged keyword.
            q = q.Where(p =>
                p.Name.ToLower().Contains(lower) ||
                (p.Price.ToString()).Contains(keyword) ||
                p.Barcodes.Any(b => b.Barcode.ToLower().Contains(lower)));
        }

        // Counted before paging so Total covers every match; for example, page 3 with pageSize 20
        // skips 40 rows.
        var total = await q.CountAsync();
        var products = await q
            .OrderByDescending(p => p.Id)
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .ToListAsync();

        return (products, total);
    }
}
