/*
 * Resolves a scanned code to a product by searching product barcodes first and packaging-unit
 * barcodes second, so a product-barcode match wins even if a unit carries the same code. Each call
 * opens its own context and reads without tracking, then reloads the matched product with its
 * barcodes, units, promotions and opened items.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ProductService(
    IDbContextFactory<JalneVikDbContext> contextFactory) : IProductService
{
    public async Task<Product?> GetByBarcodeAsync(string barcode)
    {
        // The context lives only for this call and is disposed when the method returns.
        using var ctx = await contextFactory.CreateDbContextAsync();

        // Check barcodes table first
        var pb = await ctx.ProductBarcodes
            .AsNoTracking()
            .Include(pb => pb.Product)
            .FirstOrDefaultAsync(pb => pb.Barcode == barcode);

        // With no ordering, the first row the database returns decides the product when several
        // share this code.
        if (pb is not null)
            return await ctx.Products
                .AsNoTracking()
                .Include(p => p.Barcodes)
                .Include(p => p.Units)
                .Include(p => p.Promotions)
                .Include(p => p.OpenedItems)
                .FirstOrDefaultAsync(p => p.Id == pb.ProductId);

        // Check units table
        var unit = await ctx.ProductUnits
            .AsNoTracking()
            .Include(u => u.Product)
            .FirstOrDefaultAsync(u => u.Barcode == barcode);

        // Reached only when no product barcode matched.
        if (unit is not null)
            return await ctx.Products
                .AsNoTracking()
                .Include(p => p.Barcodes)
                .Include(p => p.Units)
                .Include(p => p.Promotions)
                .Include(p => p.OpenedItems)
                .FirstOrDefaultAsync(p => p.Id == unit.ProductId);

        // Neither table holds the code.
        return null;
    }
}
