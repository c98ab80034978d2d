/*
 * Checks whether a barcode is already taken in the product barcode, unit or variant tables. It
 * opens one stocked unit of a breakable bulk product into a tracked weighed remainder. It also
 * sums stock value figures over a product query. Each public method creates and disposes its own
 * context from the factory, so calls share no tracked state. Opening saves the stock change, the
 * opened item and the movement in one SaveChangesAsync before the audit entry is written, so the
 * audit call runs only after that save returns.
 */
using Microsoft.EntityFrameworkCore;
using Localization;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;

namespace JalneVik.Application.Services;

public partial class ProductService : IProductService
{
    /// <summary>
    /// Only barcodes are compared, with three separate AnyAsync queries, one per table. The result
    /// is true if any of them matches.
    /// </summary>
    public async Task<bool> ExistsByNameOrBarcodeAndIdAsync(int? produto, string? barcode)
    {
        if (barcode == null)
            return false;
        using (JalneVikDbContext ctx = await contextFactory.CreateDbContextAsync()) {
            IQueryable<ProductBarcode> barcodes = ctx.ProductBarcodes.AsQueryable();
            IQueryable<ProductUnit> units = ctx.ProductUnits.AsQueryable();
            // Example: with produto 7, the barcodes, units and variants of product 7 are skipped.
            // Editing product 7 without changing its barcode therefore returns false.
            if (produto.HasValue)
            {
                barcodes = barcodes.Where(pb => pb.ProductId != produto.Value);
                units = units.Where(pc => pc.ProductId != produto.Value);
            }
            bool barcodeFound = await barcodes.AnyAsync(pd => pd.Barcode == barcode);
            bool unitFound = await units.AnyAsync(pe => pe.Barcode == barcode);
            IQueryable<ProductVariant> variants = ctx.ProductVariants.AsQueryable();
            if (produto.HasValue)
                variants = variants.Where(pv => pv.ProductId != produto.Value);

            bool variantFound = await variants.AnyAsync(pv => pv.Barcode == barcode);
            return barcodeFound || unitFound || variantFound;
        }
    }

    public async Task OpenNewPackageAsync(int productId, int userId)
    {
        // The signed-in user always overrides the passed userId. The argument is used only when
        // nobody is signed in, and it must then be positive.
        var currentUser = authService.CurrentUser;
        if (currentUser != null)
            userId = currentUser.Id;
        else if (userId <= 0)
            throw new UnauthorizedAccessException(localizer.Get(Messages.Lx()));
        using (JalneVikDbContext ctx = await contextFactory.CreateDbContextAsync()) {
            // Units are loaded with the product so their stock can be recomputed from the new
            // quantity below.
            Product product = await ctx.Products.Include(pr => pr.Units).FirstOrDefaultAsync(p => p.Id == productId)
                ?? throw UserErrors.WithText(new ArgumentException(Messages.jR()), Messages.jr(), Array.Empty<object>());
            if (!product.IsBreakableBulk)
                throw UserErrors.WithText(new InvalidOperationException(Messages.LY()), Messages.Ly(), Array.Empty<object>());
            // Opening consumes one whole unit, so a quantity below 1, such as 0.5, is refused
            // before anything changes.
            if (product.Quantity < decimal.One)
                throw UserErrors.WithText(new InvalidOperationException("Product requires at least 1 unit in stock before it can be opened."), Messages.Lz(), Array.Empty<object>());
            decimal balanceBefore = product.Quantity;
            product.Quantity -= decimal.One;
            // Each unit's stock is derived again, not decremented. For example, a quantity going
            // from 10 to 9 with conversion factor 3 gives InStock 3.
            if (product.Units != null) {
                foreach (ProductUnit unit in product.Units)
                    unit.InStock = product.Quantity / unit.ConversionFactor;
            }
            product.UpdatedAt = DateTime.UtcNow;
            // Without a product weight, the opened item is taken as 1000 grams, and its initial
            // and remaining weights start equal.
            OpenedProductItem openedItem = new OpenedProductItem()
            {
                ProductId = product.Id,
                InitialWeight = product.WeightInGrams ?? 1000m,
                RemainingWeight = product.WeightInGrams ?? 1000m,
                OpenedAt = DateTime.UtcNow
            };
            ctx.OpenedProductItems.Add(openedItem);
            // The movement records a change of -1 with the balances on both sides, for example 10
            // before and 9 after.
            StockMovement movement = new StockMovement()
            {
                ProductId = product.Id,
                Type = MovementType.Opened,
                Quantity = decimal.MinusOne,
                BalanceBefore = balanceBefore,
                BalanceAfter = product.Quantity,
                Reason = localizer.Get(Messages.lA(), Messages.EE()),
                Date = DateTime.UtcNow,
                UserId = userId,
                Reference = Messages.la()
            };
            ctx.StockMovements.Add(movement);
            await ctx.SaveChangesAsync(default);
            // The audit details are built after saving, so they carry the values that were just
            // saved.
            string details = JsonSerializer.Serialize(new
            {
                ProductName = product.Name,
                OldQuantity = balanceBefore,
                NewQuantity = product.Quantity,
                NewOpenedWeight = openedItem.InitialWeight
            });
            await auditService.LogExplicitAsync(userId, Messages.fa(), AuditActionType.Opening, Messages.DB(), product.Id.ToString(), localizer.Get(Messages.lB(), Messages.EE()), null, details);
        }
    }
}
