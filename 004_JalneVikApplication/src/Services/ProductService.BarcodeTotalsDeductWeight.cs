/*
 * Holds three product operations: checking whether a barcode is already used, totalling a filtered
 * product list, and opening one whole unit of a breakable bulk product. BarcodeExistsAsync and
 * DeductWeightAsync each create their own context from the factory and dispose it on return.
 * GetProductListTotalsAsync instead runs the query it is given, so that query must still be bound
 * to a live context. DeductWeightAsync saves its stock changes before writing the audit entry, so
 * the audit happens only after the deduction is committed.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;
using JalneVik.Application.DTOs;
using JalneVik.Application.Extensions;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Exceptions;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using System.Text.Json;

namespace JalneVik.Application.Services
{
    /// <summary>
    /// ProductService — Fully updated for multi-unit, promotion, Sale Price engine.
    /// </summary>
    public partial class ProductService : IProductService
    {
        /// <summary>
        /// Returns true when the barcode matches a row in any of the three barcode sources: product
        /// barcodes, unit barcodes or variant barcodes. Passing excludeProductId lets an edit
        /// ignore the product's own rows, so the product does not collide with itself.
        /// </summary>
        public async Task<bool> BarcodeExistsAsync(string barcode, int? excludeProductId = null)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var barcodeQuery = context.ProductBarcodes.AsQueryable();
            var unitQuery = context.ProductUnits.AsQueryable();

            if (excludeProductId.HasValue)
            {
                barcodeQuery = barcodeQuery.Where(b => b.ProductId != excludeProductId.Value);
                unitQuery = unitQuery.Where(u => u.ProductId != excludeProductId.Value);
            }

            // The three lookups run one after another as separate queries.
            bool existsInBarcodes = await barcodeQuery
                .AnyAsync(b => b.Barcode == barcode);

            bool existsInUnits = await unitQuery
                .AnyAsync(u => u.Barcode == barcode);

            var variantQuery = context.ProductVariants.AsQueryable();
            if (excludeProductId.HasValue)
            {
                variantQuery = variantQuery.Where(v => v.ProductId != excludeProductId.Value);
            }

            bool existsInVariants = await variantQuery
                .AnyAsync(v => v.Barcode == barcode);

            // The non-short-circuit | gives the same result as || here, because all three values
            // are already computed.
            return existsInBarcodes | existsInUnits | existsInVariants;
        }
        public async Task<ProductListTotals> GetProductListTotalsAsync(IQueryable<Product> query, bool isNonStaff)
        {
            // Loads every product that matches the query into memory, with its promotions and
            // opened items, and computes all totals client-side.
            var products = await query
                .Include(p => p.Promotions)
                .Include(p => p.OpenedItems)
                .ToListAsync();

            decimal investment = 0, sales = 0, remnantsTotalGrams = 0;
            int lowStock = 0;

            foreach (var p in products)
            {
                // LowStockCount — قارن Quantity (الكمية الرئيسية بالوحدة الأساسية) مع MinStockLevel.
                // البديل (كمية الفتح) يصنع تناقضاً: منتج بفتح متبقي يُعدّ "كافياً" حتى لو مخزونه صفر.
                if (p.Quantity <= p.MinStockLevel) lowStock++;

                // Weight remnants — من OpenedProductItem.RemainingWeight
                decimal rem = (p.OpenedItems != null && p.IsBreakableBulk)
                    ? p.OpenedItems.Sum(x => x.RemainingWeight)
                    : 0;
                remnantsTotalGrams += rem;

                // Non-staff totals use the wholesale price when it is positive and otherwise fall
                // back to retail.
                decimal effectivePrice = isNonStaff
                    ? (p.EffectiveWholesalePrice > 0 ? p.EffectiveWholesalePrice : p.EffectiveRetailPrice)
                    : p.EffectiveRetailPrice;

                decimal pItemInvestment = p.Quantity * p.PurchasePrice;
                decimal pItemSales = p.Quantity * effectivePrice;

                // Converts leftover grams into fractions of a unit. For example, WeightInGrams
                // 1000 and 2500 remaining grams add 2.5 units at both purchase price and effective
                // price. When WeightInGrams is null or zero, the remnants still count toward the
                // weight total but add no money value.
                if (p.IsBreakableBulk)
                {
                    // كل الكيلوغرامات المتبقية في كل الفتحات، لا واحتساب فتحة واحدة لكل منتج.
                    if (p.WeightInGrams is { } unitGrams && unitGrams > 0)
                    {
                        decimal totalRemKg = rem / unitGrams;
                        pItemInvestment += totalRemKg * p.PurchasePrice;
                        pItemSales += totalRemKg * effectivePrice;
                    }
                }

                // Money totals are rounded to 2 decimals only at the end. WeightRemnantsKg is left
                // unrounded.
                investment += pItemInvestment;
                sales += pItemSales;
            }

            // WeightRemnantsKg — بالغرام إلى كيلوغرام (1000) وليس بصعود فتحات الباركود.
            return new ProductListTotals
            {
                TotalInvestment = Math.Round(investment, 2),
                TotalSalesValue = Math.Round(sales, 2),
                NetProfit = Math.Round(sales - investment, 2),
                LowStockCount = lowStock,
                WeightRemnantsKg = remnantsTotalGrams / 1000m
            };
        }

        public async Task DeductWeightAsync(int productId, int userId = 0)
        {
            // A session user overrides the userId argument. Without a session, the caller must
            // supply a positive userId.
            var currentUser = _sessionService.CurrentUser;
            if (currentUser != null) userId = currentUser.Id;
            else if (userId <= 0) throw new UnauthorizedAccessException(_localizationService.Get("Common.Unauthorized"));

            using var context = await _contextFactory.CreateDbContextAsync();
            // Units are loaded because their InStock is recomputed below. The errors thrown here
            // carry localization keys as their messages.
            var product = await context.Products.Include(p => p.Units).FirstOrDefaultAsync(p => p.Id == productId);
            if (product == null) throw new ArgumentException("Products.NotFound");
            if (!product.IsBreakableBulk) throw new InvalidOperationException("Products.NotBreakableBulk");

            // At least one whole unit must be in stock, so a quantity of 0.5 is rejected.
            if (product.Quantity < 1m)
                throw new InvalidOperationException("Products.NoUnitsToOpen");

            decimal oldQty = product.Quantity;

            // AC #31: Deduct 1 whole unit instead of intercepting weight deduction at checkout
            product.Quantity -= 1m;

            if (product.Units != null)
            {
                foreach (var unit in product.Units)
                {
                    // Each unit's stock is re-expressed from the base quantity. For example, 11
                    // remaining with a conversion factor of 5 gives 2.2.
                    unit.InStock = product.Quantity / unit.ConversionFactor;
                }
            }
            product.UpdatedAt = DateTime.UtcNow;

            // The opened item starts full, at the product's unit weight or 1000 grams when that
            // weight is unset.
            var openedItem = new OpenedProductItem
            {
                ProductId = product.Id,
                InitialWeight = product.WeightInGrams ?? 1000m,
                RemainingWeight = product.WeightInGrams ?? 1000m,
                OpenedAt = DateTime.UtcNow
            };
            context.OpenedProductItems.Add(openedItem);

            // Records the one-unit decrease with its before and after balances.
            var movement = new StockMovement
            {
                ProductId = product.Id,
                Type = JalneVik.Core.Enums.MovementType.AdjustmentDecrease, // Change to show deducted units
                Quantity = -1m,
                BalanceBefore = oldQty,
                BalanceAfter = product.Quantity,
                Reason = _localizationService.Get("Reasons.WeightDeductionPOS", "Common.System"),
                Date = DateTime.UtcNow,
                UserId = userId,
                Reference = "WEIGHT-DEDUCT"
            };
            context.StockMovements.Add(movement);

            // A single save commits the quantity, the unit stocks, the opened item and the
            // movement together.
            await context.SaveChangesAsync();

            // The audit call runs after the commit, so if it throws, the deduction stays saved.
            string oldValues = JsonSerializer.Serialize(new { product.Name, OldQty = oldQty, NewQty = product.Quantity, RemainingSubWeight = openedItem.InitialWeight });
            await _auditService.LogExplicitAsync(userId, "Products", AuditActionType.StockAdjusted, "Product", product.Id.ToString(), _localizationService.Get("Audit.DeductWeight", "Common.System"), null, oldValues);
        }
    }
}
