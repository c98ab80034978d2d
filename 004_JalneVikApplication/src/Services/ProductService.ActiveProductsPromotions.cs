/*
 * Reads active products and current promotions without change tracking, and each method opens and
 * disposes its own context from contextFactory.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task<List<Product>> GetAllAsync()
    {
        using var context = await contextFactory.CreateDbContextAsync();
        // Loads the four related collections together with each product, and filters and sorts
        // before ToListAsync so the database does that work.
        return await context.Products.AsNoTracking()
            .Include(p => p.Barcodes)
            .Include(p => p.Units)
            .Include(p => p.Promotions)
            .Include(p => p.OpenedItems)
            .Where(p => p.IsActive)
            .OrderBy(p => p.Name)
            .ToListAsync();
    }

    public async Task<List<Promotion>> GetActivePromotionsAsync(int productId)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        // Start is inclusive and a null EndDate means no end, so a promotion ending exactly now
        // still counts.
        return await context.Promotions.AsNoTracking()
            .Where(p => p.ProductId == productId && p.IsActive 
                && p.StartDate <= DateTime.UtcNow && (p.EndDate == null || p.EndDate >= DateTime.UtcNow))
            .ToListAsync();
    }
}
