/*
 * Adjusts and reads product stock. The read methods open a short-lived context from the factory,
 * load products untracked with their barcodes, opened items and units, and return them as a list
 * or a single product. AdjustStockAsync first requires a signed-in user. Inside one transaction it
 * changes the balance of a single target: an opened item, a unit, or the base quantity. It then
 * recomputes every unit's InStock, records a StockMovement with the balances before and after, and
 * commits. The audit entry is written only after the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Interfaces;

using System.Text.Json;

namespace JalneVik.Application.Services
{
    public class InventoryService : IInventoryService
    {
        private readonly IStringLocalizer   _localizer;
        /// <summary>
        /// Every method creates and disposes its own context from this factory, so no tracked state
        /// is kept between calls.
        /// </summary>
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService      _auditService;
        private readonly IAuthService       _authService;

        public InventoryService(
            IDbContextFactory<JalneVikDbContext> contextFactory,
            IAuditService  auditService,
            IAuthService   authService,
            IStringLocalizer localizer)
        {
            _localizer   = localizer;
            _contextFactory = contextFactory;
            _auditService   = auditService;
            _authService    = authService;
        }

        public async Task<IEnumerable<Product>> GetInventorySummaryAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.Products.AsNoTracking()
                .Include(p => p.Barcodes)
                .Include(p => p.OpenedItems)
                .Include(p => p.Units)
                .Where(p => p.IsActive)
                .OrderBy(p => p.Name)
                .ToListAsync();
        }

        public async Task<Product?> GetProductInventoryAsync(int productId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.Products.AsNoTracking()
                .Include(p => p.Barcodes)
                .Include(p => p.OpenedItems)
                .Include(p => p.Units)
                .FirstOrDefaultAsync(p => p.Id == productId);
        }

        /// <summary>
        /// The threshold is inclusive: with the default of 5, a product holding exactly 5 is
        /// listed. Results are ordered from the lowest quantity up.
        /// </summary>
        public async Task<IEnumerable<Product>> GetLowStockProductsAsync(int threshold = 5)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.Products.AsNoTracking()
                .Include(p => p.Barcodes)
                .Include(p => p.OpenedItems)
                .Include(p => p.Units)
                .Where(p => p.IsActive && p.Quantity <= threshold)
                .OrderBy(p => p.Quantity)
                .ToListAsync();
        }

        public async Task AdjustStockAsync(int productId, double quantity, MovementType type, string reason, int? productUnitId = null, int? openedItemId = null)
        {
            // With no current user this throws before any context or transaction is opened, so
            // nothing is written.
            var currentUser = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get("Inventory_Legacy_187"));

            using var context = await _contextFactory.CreateDbContextAsync();
            using var transaction = await context.Database.BeginTransactionAsync();
            // This flag lets the catch tell the two failure cases apart. A failure before the
            // commit rolls back and rethrows. A failure after it, in the audit call, leaves the
            // committed stock change in place.
            var committed = false;
            try
            {
                var product = await context.Products.Include(p => p.Units).Include(p => p.OpenedItems).FirstOrDefaultAsync(p => p.Id == productId);
                if (product == null) throw new Exception("Product not found");

                // The cast throws OverflowException for NaN, infinity or out-of-range values. That
                // happens inside the try, so the transaction is rolled back.
                decimal quantityDecimal = (decimal)quantity;
                decimal previousBalance;
                decimal currentBalance;
                string targetName = product.Name;

                // The target is chosen in order. A nonzero openedItemId wins even if productUnitId
                // is set. Otherwise a positive productUnitId selects a unit. Otherwise the base
                // product quantity changes.
                if (openedItemId != null && openedItemId != 0)
                {
                    OpenedProductItem? openedItem;
                    // The new item starts at weight 0 and is saved at once so it gets a database
                    // id. That id is used for the movement and the label. The save is inside the
                    // transaction, so a later failure rolls it back too.
                    if (openedItemId == -1) // -1 means a new opened item is created
                    {
                        openedItem = new OpenedProductItem
                        {
                            ProductId = product.Id,
                            RemainingWeight = 0,
                            OpenedAt = DateTime.UtcNow
                        };
                        product.OpenedItems.Add(openedItem);
                        await context.SaveChangesAsync();
                    }
                    else
                    {
                        openedItem = product.OpenedItems.FirstOrDefault(o => o.Id == openedItemId);
                        if (openedItem == null) throw new Exception("Opened item not found");
                    }

                    previousBalance = openedItem.RemainingWeight;
                    // Adjustment sets this item's weight and zeroes every other opened item of the
                    // product. For example, items at 0.4 and 0.7, with the second adjusted to 1.2,
                    // end as 0 and 1.2. This path never changes product.Quantity.
                    if (type == MovementType.Adjustment)
                    {
                        foreach (var o in product.OpenedItems.Where(o => o.Id != openedItem.Id))
                        {
                            o.RemainingWeight = 0;
                        }

                        openedItem.RemainingWeight = quantityDecimal;
                    }
                    else
                    {
                        // Movement types not listed here leave the balance unchanged, yet a
                        // movement is still recorded with equal before and after values.
                        switch (type)
                        {
                            case MovementType.In:
                            case MovementType.Return:
                                openedItem.RemainingWeight += quantityDecimal;
                                break;
                            case MovementType.Out:
                            case MovementType.OutDamagedOrExpired:
                                openedItem.RemainingWeight -= quantityDecimal;
                                break;
                        }
                    }
                    currentBalance = openedItem.RemainingWeight;
                    // This replaces the -1 marker with the real id before it is stored on the
                    // movement.
                    openedItemId = openedItem.Id;

                    targetName = string.Format(_localizer.Get("Inventory_Legacy_188"), product.Name, openedItem.Id);
                }
                else if (productUnitId != null && productUnitId > 0)
                {
                    var unit = product.Units.FirstOrDefault(u => u.Id == productUnitId);
                    if (unit == null) throw new Exception("Unit not found");

                    // Balances on this path are in the unit's terms. Base quantity 24 with factor
                    // 12 gives a previous balance of 2. An In of 1 adds 12 to the base, so the
                    // current balance is 3. A factor of 0 throws DivideByZeroException and rolls
                    // back.
                    previousBalance = product.Quantity / unit.ConversionFactor;
                    
                    if (type == MovementType.Adjustment)
                        product.Quantity = quantityDecimal * unit.ConversionFactor;
                    else
                    {
                        decimal qtyInBase = quantityDecimal * unit.ConversionFactor;
                        switch (type)
                        {
                            case MovementType.In:
                            case MovementType.Return:
                                product.Quantity += qtyInBase;
                                break;
                            case MovementType.Out:
                            case MovementType.OutDamagedOrExpired:
                                product.Quantity -= qtyInBase;
                                break;
                        }
                    }
                    currentBalance = product.Quantity / unit.ConversionFactor;
                    targetName = product.Name + " [" + unit.UnitName + "]";
                }
                else
                {
                    previousBalance = product.Quantity;
                    
                    if (type == MovementType.Adjustment)
                        product.Quantity = quantityDecimal;
                    else
                    {
                        switch (type)
                        {
                            case MovementType.In:
                            case MovementType.Return:
                                product.Quantity += quantityDecimal;
                                break;
                            case MovementType.Out:
                            case MovementType.OutDamagedOrExpired:
                                product.Quantity -= quantityDecimal;
                                break;
                        }
                    }
                    currentBalance = product.Quantity;
                }

                // Update Units InStock stats if they exist
                if (product.Units != null)
                {
                    // Every unit's InStock is recomputed from the base quantity, whichever target
                    // changed. For example, quantity 30 with factor 12 gives 2.5.
                    foreach (var unit in product.Units)
                    {
                        unit.InStock = product.Quantity / unit.ConversionFactor;
                    }
                }

                product.UpdatedAt = DateTime.UtcNow;

                // Quantity is stored as an absolute value, and the direction comes from Type.
                // BalanceBefore and BalanceAfter are in the target's terms: opened-item weight,
                // unit count, or base quantity.
                var movement = new StockMovement
                {
                    ProductId = product.Id,
                    ProductUnitId = productUnitId,
                    OpenedProductItemId = openedItemId,
                    Type = type,
                    Quantity = Math.Abs(quantityDecimal),
                    BalanceBefore = previousBalance,
                    BalanceAfter = currentBalance,
                    Reason = reason,
                    Date = DateTime.UtcNow,
                    UserId = currentUser.Id
                };

                context.StockMovements.Add(movement);
                // A single save writes the product, units, opened items and movement together, and
                // only then is the transaction committed.
                await context.SaveChangesAsync();
                await transaction.CommitAsync();
                committed = true;

                // Audit Stock Adjustment
                var auditType = type switch 
                {
                    MovementType.OutDamagedOrExpired => AuditActionType.InventoryOut,
                    MovementType.Adjustment          => AuditActionType.StockAdjustment,
                    MovementType.In                  => AuditActionType.StockAdjustment,
                    MovementType.Out                 => AuditActionType.InventoryOut,
                    _                          => AuditActionType.StockAdjustment
                };

                // The message uses the "en" text of the localized format. The JSON details keep
                // the original signed double quantity, not the absolute value stored on the
                // movement.
                await _auditService.LogAsync(
                    auditType,
                    "Product",
                    product.Id.ToString(),
                    string.Format(_localizer.Get("Inventory_Legacy_189", "en"), targetName),
                    null,
                    JsonSerializer.Serialize(new { 
                        productName = product.Name,
                        productUnitId,
                        targetName,
                        type = type.ToString(),
                        quantity,
                        previousBalance,
                        currentBalance,
                        reason,
                        Date = DateTime.UtcNow
                    }),
                    null
                );
            }
            catch (Exception)
            {
                // Once committed, the stock change stands and an audit failure is not reported.
                if (committed) return;
                // The rollback undoes everything saved in this transaction, including a newly
                // created opened item, and then the original exception is rethrown.
                await transaction.RollbackAsync();
                throw;
            }
        }
    }
}
