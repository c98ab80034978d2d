/*
 * Adds products and switches weighed stock between two piece modes. AddAsync validates the
 * product, checks its barcodes, saves it as active with a UTC creation time and writes a JSON
 * audit entry. UpdateConversionFactorsAsync rescales matching products and their stock movements
 * by 1000 inside one transaction. Each method creates its own short-lived context from the
 * factory, so the two share no tracked entities.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using FluentValidation;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Constants;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.Interfaces;

namespace JalneVik.Application.Services
{
    public partial class ProductService : IProductService
    {
        public async Task<Product> AddAsync(Product Product)
        {
            // Validation runs before any context is opened, so a failure throws
            // ValidationException with the collected errors and nothing reaches the database.
            var result = await validator.ValidateAsync(Product);
            if (!result.IsValid)
            {
                throw new ValidationException(result.Errors);
            }

            EnsureUniqueVariantBarcodes(Product, null);

            using var dbContext = await contextFactory.CreateDbContextAsync();
            await SaveProductAsync(dbContext, Product);
            
            // These values are set by the service and replace whatever the caller supplied.
            Product.CreatedAt = DateTime.UtcNow;
            Product.IsActive = true;

            dbContext.Products.Add(Product);
            // The audit entry is built only after this save, so it reads Product.Id after the save
            // has completed.
            await dbContext.SaveChangesAsync();

            // Audit Log
            var data = new 
            {
                Product.Name,
                Barcode = Product.Barcodes.FirstOrDefault()?.Barcode ?? "",
                Product.RetailPrice,
                Product.WholesalePrice,
                Product.PurchasePrice,
                InitialQty = Product.Quantity,
                Units = Product.Units.Count,
                Product.IsActive
            };
            
            // Logging happens after the product is saved, so if this call throws, the product
            // stays stored and the exception still reaches the caller.
            await auditService.LogAsync(
                AuditActionType.ProductCreated,
                Tables.Products,
                Product.Id.ToString(),
                localizer.Get(Users.Name, Users.ID),
                null,
                JsonSerializer.Serialize(data),
                null);

            return Product;
        }

        public async Task UpdateConversionFactorsAsync(string SourceUnit, string TargetUnit)
        {
            // Identical units return early, before any context or transaction is created.
            if (SourceUnit == TargetUnit)
            {
                return;
            }

            using var dbContext = await contextFactory.CreateDbContextAsync();
            using var transaction = await dbContext.Database.BeginTransactionAsync();
            try
            {
                // Any other pair leaves both flags false. The loops then change nothing, and the
                // transaction still commits an empty save.
                var isMLtoL = (SourceUnit == ProductModes.PieceMl && TargetUnit == ProductModes.Piece);
                var isLtoML = (SourceUnit == ProductModes.Piece && TargetUnit == ProductModes.PieceMl);

                // Only products sold by weight that are not breakable bulk are rescaled.
                var allProducts = await dbContext.Products
                    .Where(p => p.IsSoldByWeight && !p.IsBreakableBulk)
                    .ToListAsync();

                foreach (var p in allProducts)
                {
                    if (isLtoML)
                    {
                        // Quantities grow by 1000 while prices shrink by 1000, so stock value is
                        // unchanged. For example, a quantity of 2 at a price of 5000 becomes 2000
                        // at 5, and both come to 10000.
                        p.Quantity *= 1000;
                        p.MinStockLevel *= 1000;
                        p.PurchasePrice /= 1000;
                        p.RetailPrice /= 1000;
                        // A missing wholesale price stays null instead of being scaled.
                        p.WholesalePrice = p.WholesalePrice.HasValue ? p.WholesalePrice.Value / 1000 : null;
                    }
                    else if (isMLtoL)
                    {
                        p.Quantity /= 1000;
                        p.MinStockLevel /= 1000;
                        p.PurchasePrice *= 1000;
                        p.RetailPrice *= 1000;
                        p.WholesalePrice = p.WholesalePrice.HasValue ? p.WholesalePrice.Value * 1000 : null;
                    }
                }

                // تحويل حركات الجرد
                var productIds = allProducts.Select(p => p.Id).ToList();
                // This skips the movement query when no product matched.
                if (productIds.Any())
                {
                    var movements = await dbContext.StockMovements
                        .Where(m => productIds.Contains(m.ProductId))
                        .ToListAsync();

                    // Movements are scaled in the same direction as their products, so their
                    // balances stay on the same scale as the product quantities.
                    foreach (var m in movements)
                    {
                        if (isLtoML)
                        {
                            m.Quantity *= 1000;
                            m.BalanceBefore *= 1000;
                            m.BalanceAfter *= 1000;
                        }
                        else if (isMLtoL)
                        {
                            m.Quantity /= 1000;
                            m.BalanceBefore /= 1000;
                            m.BalanceAfter /= 1000;
                        }
                    }
                }

                // All product and movement changes go out in one save and are committed together.
                await dbContext.SaveChangesAsync();
                await transaction.CommitAsync();
            }
            catch
            {
                // The transaction is rolled back before rethrowing, so a partial rescale is never
                // committed.
                await transaction.RollbackAsync();
                throw;
            }
        }
    }
}
