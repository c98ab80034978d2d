/*
 * Finds active products with at least one promotion running at the current UTC time, with their
 * promotions and barcodes. It then loads the variants named by those promotions, with size and
 * colour data, and gives each product its matching variants.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.DTOs;
using JalneVik.Core.Entities;
namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    public async Task<List<Product>> GetActivePromotionProductsAsync()
    {
        using var context = await contextFactory.CreateDbContextAsync();

        // Both date checks use one captured instant, and a null EndDate means the promotion has no
        // end.
        var now = DateTime.UtcNow;
        var products = await context.Products
            .AsNoTracking()
            .Include(p => p.Promotions)
            .Include(p => p.Barcodes)
            .Where(p => p.IsActive && p.Promotions.Any(pr =>
                pr.IsActive && pr.StartDate <= now && (pr.EndDate == null || pr.EndDate >= now)))
            .ToListAsync();

        // Ids come from every loaded promotion of each product; promotions without a variant id
        // are skipped.
        var variantIds = products
            .SelectMany(p => p.Promotions)
            .Where(pr => pr.ProductVariantId.HasValue)
            .Select(pr => pr.ProductVariantId!.Value)
            .Distinct()
            .ToList();

        // With no ids, the second query is skipped and Variants is left unchanged.
        if (variantIds.Count > 0)
        {
            var freshVariants = await context.ProductVariants
                .AsNoTracking()
                .Include(v => v.Size)
                .Include(v => v.Size2)
                .Include(v => v.Size3)
                .Include(v => v.Color)
                .Where(v => variantIds.Contains(v.Id))
                .ToListAsync();

            foreach (var p in products)
            {
                // Replaces Variants with only the fetched ones, so a product with none gets an
                // empty list.
                p.Variants = freshVariants.Where(v => v.ProductId == p.Id).ToList();
            }
        }

        return products;
    }
}
