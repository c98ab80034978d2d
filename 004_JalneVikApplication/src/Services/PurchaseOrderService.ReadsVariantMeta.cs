/*
 * Reads purchase orders and checks variant data on order items, each read using its own
 * short-lived context from the factory. GetAllAsync returns untracked orders with supplier and
 * items, newest first. GetByIdAsync loads one order with its items' full product graph.
 * AssignVariantMeta works on an open context, changing the given items in place and throwing
 * ArgumentException on the first invalid item.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Extensions;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class PurchaseOrderService : IPurchaseOrderService
{
    // GRUPA 1: CRUD
    public async Task<IEnumerable<PurchaseOrder>> GetAllAsync()
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.PurchaseOrders.AsNoTracking()
            .Include(x => x.Supplier)
            .Include(x => x.Items)
            .OrderByDescending(x => x.OrderDate)
            .ToListAsync();
    }

    public async Task<PurchaseOrder> GetByIdAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // Each repeated Include on Items starts a new path so that another branch under the item
        // or product is loaded. The result is null when no order has this id.
        return await context.PurchaseOrders.AsNoTracking()
            .Include(x => x.Supplier)
            .Include(x => x.Items).ThenInclude(i => i.Product).ThenInclude(p => p.Images)
            .Include(x => x.Items).ThenInclude(i => i.Product.Brand)
            .Include(x => x.Items).ThenInclude(i => i.Product.Category)
            .Include(x => x.Items).ThenInclude(i => i.Product.Units)
            .Include(x => x.Items).ThenInclude(i => i.Product.BaseUnit)
            .Include(x => x.Items).ThenInclude(i => i.Product.Vat)
            .Include(x => x.Items).ThenInclude(i => i.Product.Taxes)
            .Include(x => x.Items).ThenInclude(i => i.Product.Prices).ThenInclude(p => p.Currency)
            .Include(x => x.Items).ThenInclude(i => i.Product.Sizes)
            .Include(x => x.Items).ThenInclude(i => i.Product.Colors)
            .Include(x => x.Items).ThenInclude(i => i.ProductSize)
            .Include(x => x.Items).ThenInclude(i => i.ProductColor)
            .Include(x => x.Items).ThenInclude(i => i.ProductUnit)
            .FirstOrDefaultAsync(x => x.Id == id);
    }

    private static async Task AssignVariantMeta(IEnumerable<PurchaseOrderItem> items, JalneVikDbContext context)
    {
        if (items == null) return;

        foreach (var item in items)
        {
            // The navigation is cleared on every item so only the id is kept; size and colour
            // names are copied into the item's own fields below.
            item.ProductVariant = null;

            // Zero or negative ids count as no variant and become null. This is rejected only when
            // the product is marked as having variants; an unknown product passes.
            if (item.ProductVariantId == null || item.ProductVariantId <= 0)
            {
                item.ProductVariantId = null;
                var isVariantProduct = await context.Products
                    .AnyAsync(p => p.Id == item.ProductId && p.HasVariants);
                if (isVariantProduct)
                    throw new ArgumentException("Variantlı məhsul üçün variant seçilməlidir.");
            }
            else
            {
                // The variant must belong to the same product and must not be soft-deleted. Items
                // processed before a failure stay modified.
                var variant = await context.ProductVariants
                    .Include(v => v.Size)
                    .Include(v => v.Size2)
                    .Include(v => v.Size3)
                    .Include(v => v.Color)
                    .FirstOrDefaultAsync(v => v.Id == item.ProductVariantId.Value && v.ProductId == item.ProductId && !v.IsDeleted);

                if (variant == null)
                    throw new ArgumentException(
                        $"ProductVariantId {item.ProductVariantId} Product {item.ProductId} üçün tapılmadı.");

                // An empty size name is stored as null. The colour name is null when the variant
                // has no colour.
                item.VariantSizeName = string.IsNullOrEmpty(variant.SizeName) ? null : variant.SizeName;
                item.VariantColorName = variant.Color?.Name;

                // Variant items drop any unit choice and use factor 1, so a quantity of 5 stays 5.
                item.ProductUnitId = null;
                item.ConversionFactor = 1m;
            }
        }
    }
}
