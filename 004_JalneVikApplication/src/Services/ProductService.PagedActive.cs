/*
 * Returns one page of active products, with their barcodes, units, promotions and opened items
 * loaded, plus the total number of matches. An optional trimmed search filters the products before
 * paging. The count and the page come from the same filtered query.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs.Products;
using JalneVik.Application.Exceptions;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Exceptions;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task<(List<Product> Items, int TotalCount)> GetPagedAsync(int page, int pageSize, string? search = null)
    {
        // Each call opens its own context and disposes it on return, so the products it returns
        // are untracked.
        using var db = await contextFactory.CreateDbContextAsync();
        var query = db.Products.AsNoTracking()
            .Include(p => p.Barcodes)
            .Include(p => p.Units)
            .Include(p => p.Promotions)
            .Include(p => p.OpenedItems)
            .Where(p => p.IsActive);

        // A null, empty or whitespace-only search applies no filter.
        if (!string.IsNullOrWhiteSpace(search))
        {
            var pattern = search.Trim();
            query = query.Where(p =>
                EF.Functions.Like(p.Name, $"%{pattern}%") ||
                (p.Reference != null && EF.Functions.Like(p.Reference, $"%{pattern}%")) ||
                p.Barcodes.Any(b => EF.Functions.Like(b.Barcode, $"%{pattern}%")) ||
                p.Units.Any(u => u.Barcode != null && EF.Functions.Like(u.Barcode, $"%{pattern}%")));
        }

        // The count runs before Skip and Take, so it covers every match rather than one page.
        var totalCount = await query.CountAsync();

        // Pages start at 1: page 3 with pageSize 20 skips 40 rows and returns rows 41 to 60 in
        // name order.
        var items = await query
            .OrderBy(p => p.Name)
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .ToListAsync();

        return (items, totalCount);
    }
}
