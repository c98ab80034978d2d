/*
 * Resolves a barcode to a product by checking product barcodes first, then unit barcodes, and
 * reloading the matched product with its related collections in a second query.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task<Product?> FindByBarcodeAsync(string barcode)
    {
        // The context is disposed when the method returns, so the untracked product comes back
        // detached with its collections already loaded.
        using var db = await _contextFactory.CreateDbContextAsync();
        var b = await db.ProductBarcodes.AsNoTracking().Include(bc => bc.Product).FirstOrDefaultAsync(bc => bc.Barcode == barcode);
        if (b != null)
            return await db.Products.AsNoTracking()
                .Include(p => p.Barcodes).Include(p => p.Units)
                .Include(p => p.Promotions).Include(p => p.OpenedItems)
                .FirstOrDefaultAsync(p => p.Id == b.ProductId);

        // Reached only when no product barcode matches, so a code present in both tables resolves
        // through the product barcode.
        var u = await db.ProductUnits.AsNoTracking().Include(unit => unit.Product).FirstOrDefaultAsync(unit => unit.Barcode == barcode);
        if (u != null)
            return await db.Products.AsNoTracking()
                .Include(p => p.Barcodes).Include(p => p.Units)
                .Include(p => p.Promotions).Include(p => p.OpenedItems)
                .FirstOrDefaultAsync(p => p.Id == u.ProductId);

        return null;
    }
}
