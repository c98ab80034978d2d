using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Common;
using JalneVik.Application.DTOs.Products;
using JalneVik.Application.Exceptions;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JalneVik.Application.Services;

/// <summary>
/// Service for managing products with Clean Layered Architecture + Excel-like Logic
/// </summary>
public partial class ProductService : IProductService
{
    /// <summary>
    /// Get active products with size, color, and pricing info
    /// Useful for populating dropdowns or catalog views
    /// </summary>
    public async Task<List<Product>> GetActiveProductsWithDetailsAsync()
    {
        using var context = await _contextFactory.CreateDbContextAsync();

        // A promotion counts as running when StartDate is at or before this instant and EndDate is
        // null or not yet passed. The same test is applied again in memory, because Include loads
        // every promotion of each product.
        var today = DateTime.UtcNow;

        // 1. น้ำ Products + Promotions + Barcodes มา
        var products = await context.Products
            .AsNoTracking()
            .Include(p => p.Promotions)
            .Include(p => p.Barcodes)
            .Where(p => p.IsActive &&
                        p.Promotions.Any(pr => pr.IsActive &&
                                               pr.StartDate <= today &&
                                               (pr.EndDate == null || pr.EndDate >= today)))
            .ToListAsync();

        // 2. หา Promotion IDs ทั้งหมด (Distinct)
        var promotionIds = products
            .SelectMany(p => p.Promotions)
            .Where(pr => pr.IsActive && pr.StartDate <= today
                && (pr.EndDate == null || pr.EndDate >= today))
            .Select(pr => pr.Id)
            .Distinct()
            .ToList();

        // 3. น้ำ Variants ดิบๆ มาก่อน (ยังไม่เจาะ Barcode)
        if (promotionIds.Count > 0)
        {
            // เราจะดึงมา include Size/Color เท่านั้น เพื่อไม่ให้ Memory เต็ม
            var productIds = products.Select(p => p.Id).ToList();
            var variants = await context.ProductVariants
                .AsNoTracking()
                .Include(v => v.Size)
                .Include(v => v.Size2)
                .Include(v => v.Size3)
                .Include(v => v.Color)
                .Where(v => productIds.Contains(v.ProductId))
                .ToListAsync();

            // 4. Map Variants แบบปกติ (In Memory)
            // ดึงเฉพาะ Variants ที่เกี่ยวข้อง
            foreach (var product in products)
            {
                product.Variants = variants
                    .Where(v => v.ProductId == product.Id)
                    .ToList();
            }
        }

        // When no product has a running promotion, the list is empty and the variant query is
        // skipped.
        return products;
    }

    /// <summary>
    /// Get single product with full details (Variants, Barcodes, Sizes, Colors, Promotions)
    /// </summary>
    public async Task<Product?> GetProductWithDetailsAsync(int productId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        
        // Each ThenInclude path restarts from Variants; repeating the collection does not load it
        // twice. Returns null when no product has this id.
        return await context.Products
            .Include(p => p.Variants)
                .ThenInclude(v => v.Size)
            .Include(p => p.Variants)
                .ThenInclude(v => v.Size2)
            .Include(p => p.Variants)
                .ThenInclude(v => v.Size3)
            .Include(p => p.Variants)
                .ThenInclude(v => v.Color)
                .ThenInclude(c => c.ColorGroup)
            .Include(p => p.Barcodes)
            .Include(p => p.Promotions)
            .FirstOrDefaultAsync(p => p.Id == productId);
    }

    /// <summary>
    /// เช็คว่า Barcode มีอยู่แล้วหรือยัง (ผ่าน raw SQL เพื่อความเร็ว)
    /// </summary>
    private async Task<bool> BarcodeExistsAsync(JalneVikDbContext context, string barcode)
    {
        var connection = context.Database.GetDbConnection();
        // Opening through the context lets EF track the open. The finally closes it again even
        // when the query throws.
        await context.Database.OpenConnectionAsync();
        try
        {
            using var cmd = connection.CreateCommand();
            // The barcode is bound as a named SQLite parameter, so its text is matched literally
            // and never becomes part of the SQL.
            cmd.CommandText = "SELECT COUNT(*) FROM ProductBarcodes WHERE Barcode = $b";
            var param = cmd.CreateParameter();
            param.ParameterName = "$b"; param.Value = barcode;
            cmd.Parameters.Add(param);
            // SQLite returns COUNT(*) as a 64-bit integer. Any stored duplicates still give true.
            var count = Convert.ToInt64(await cmd.ExecuteScalarAsync());
            return count > 0;
        }
        finally
        {
            await context.Database.CloseConnectionAsync();
        }
    }
}
