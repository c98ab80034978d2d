/*
 * Reads product stock and changes it, recording each change as a stock movement row and then an
 * audit entry. Each method creates its own short-lived database context from the factory and
 * disposes it when done. The three read methods return untracked active or single products with
 * barcodes, opened items and units loaded. AdjustStockAsync needs an authenticated user and runs
 * in a transaction. It applies the change to a variant, an opened item, a product unit or the base
 * quantity, commits, and only then writes the audit log, so a failed audit call still throws but
 * leaves the committed stock change in place.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace JalneVik.Application.Services
{
    /// <summary>
    /// Holds no per-call state: every public method works on a fresh context, so instances can be
    /// shared across concurrent callers without sharing change tracking.
    /// </summary>
    public class InventoryService : IInventoryService
    {
        private readonly Core.Interfaces.IStringLocalizer _localizer;
        /// <summary>
        /// The factory is used instead of an injected context so each operation gets its own unit
        /// of work and disposes it at the end of the method.
        /// </summary>
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService _auditService;
        private readonly IAuthService _authService;

        public InventoryService(
            IDbContextFactory<JalneVikDbContext> contextFactory, 
            IAuditService auditService, 
            IAuthService authService,
            Core.Interfaces.IStringLocalizer localizer)
        {
            _localizer = localizer;
            _contextFactory = contextFactory;
            _auditService = auditService;
            _authService = authService;
        }

        /// <summary>
        /// Returns only active products sorted by name; AsNoTracking means edits to the returned
        /// objects are never saved by this context.
        /// </summary>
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

        /// <summary>
        /// Unlike the summary, this does not filter on IsActive, so inactive products are returned
        /// too; yields null when no product has the given id.
        /// </summary>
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
        /// The threshold is inclusive and compares the product's base Quantity: with the default 5,
        /// a product at exactly 5 is included; results come emptiest first.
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

        /// <summary>
        /// Adjustment sets the target balance to quantity, In and OpenInventory add it, Out and
        /// Damage subtract it, and any other type leaves balances unchanged but still records a
        /// movement. The target is chosen in this order: a positive variant id, then a non-zero
        /// opened item id (-1 creates a new item), then a positive unit id, otherwise the product's
        /// base quantity.
        /// </summary>
        public async Task AdjustStockAsync(int productId, double quantity, MovementType type, string reason, int? productUnitId = null, int? openedItemId = null, int? productVariantId = null)
        {
            // The user is resolved before any database work, so an unauthenticated call opens no
            // context or transaction.
            var user = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get("Sys_UserNotAuthenticated"));
            using var context = await _contextFactory.CreateDbContextAsync();
            using var transaction = await context.Database.BeginTransactionAsync();
            // Lets the catch block tell a failure before commit, which must roll back, from a
            // failure in the audit call after commit, which must not.
            var committed = false;
            try
            {
                // Units and OpenedItems are loaded with tracking because the branches below modify
                // them and rely on SaveChangesAsync to persist those edits.
                var product = await context.Products.Include(p => p.Units).Include(p => p.OpenedItems).FirstOrDefaultAsync(p => p.Id == productId) 
                    ?? throw new Exception("Err_ProductNotFound");

                // A product with variants can only be adjusted through one of its variants; a
                // missing, zero or negative variant id is rejected here.
                if (product.HasVariants && (!productVariantId.HasValue || productVariantId.Value <= 0))
                {
                    throw new InvalidOperationException("Err_VariantRequired");
                }

                if (productVariantId.HasValue && productVariantId.Value > 0)
                {
                    var variant = await VariantHelper.LoadVariantAsync(context, product, productVariantId.Value)
                                  ?? throw new Exception("Err_VariantNotFound");

                    // The balance uses the signed value while the movement row stores its absolute
                    // value, so In with -3 lowers the variant by 3 yet records a quantity of 3.
                    decimal quantityAbs = (decimal)quantity;
                    var balanceBefore = variant.Quantity;
                    switch (type)
                    {
                        case MovementType.Adjustment: variant.Quantity = quantityAbs; break;
                        case MovementType.In:
                        case MovementType.OpenInventory: variant.Quantity += quantityAbs; break;
                        case MovementType.Out:
                        case MovementType.Damage: variant.Quantity -= quantityAbs; break;
                    }
                    variant.UpdatedAt = DateTime.UtcNow;
                    // The parent product's totals are recomputed from the variants of this product
                    // that the context is currently tracking, which includes the one just changed.
                    VariantHelper.RefreshParentAggregates(product, context.ProductVariants.Local.Where(v => v.ProductId == product.Id));
                    product.UpdatedAt = DateTime.UtcNow;

                    context.StockMovements.Add(new StockMovement
                    {
                        ProductId = product.Id,
                        ProductVariantId = variant.Id,
                        Type = type,
                        Quantity = Math.Abs(quantityAbs),
                        BalanceBefore = balanceBefore,
                        BalanceAfter = variant.Quantity,
                        Reason = reason,
                        Date = DateTime.UtcNow,
                        UserId = user.Id
                    });
                    // Saving and committing before the audit call keeps the stock change durable
                    // even if logging fails afterwards.
                    await context.SaveChangesAsync();
                    await transaction.CommitAsync();
                    committed = true;

                    string variantDesc = product.Name + " (" + variant.DisplayName + ")";
                    await _auditService.LogAsync(
                        type == MovementType.Damage ? AuditActionType.StockDamaged : 
                        type == MovementType.In ? AuditActionType.StockAdded :
                        type == MovementType.Out ? AuditActionType.StockRemoved :
                        AuditActionType.StockAdjusted,
                        "Cat_Inventory",
                        product.Id.ToString(),
                        string.Format(_localizer.Get("Desc_ActionOf", "Localization"), variantDesc),
                        null,
                        JsonSerializer.Serialize(new { ProductName = product.Name, VariantId = variant.Id, VariantName = variantDesc, Type = type.ToString(), Quantity = quantity, BalanceBefore = balanceBefore, BalanceAfter = variant.Quantity, Reason = reason, Date = DateTime.UtcNow })
                    );
                    // Returning here skips the unit InStock refresh and the opened-item, unit and
                    // base branches, so a variant movement touches only the variant and the parent
                    // aggregates.
                    return;
                }

                decimal quantityChange = (decimal)quantity;
                decimal realBalanceBefore = 0;
                decimal realBalanceAfter = 0;

                string effectiveName = product.Name;

                // An id of null or 0 skips this branch; -1 asks for a new opened item, any other
                // value must match an item already on the product.
                if (openedItemId.HasValue && openedItemId.Value != 0)
                {
                    OpenedProductItem? item;
                    if (openedItemId.Value == -1)
                    {
                        item = new OpenedProductItem
                        {
                            ProductId = product.Id,
                            RemainingWeight = 0,
                            OpenedAt = DateTime.UtcNow
                        };
                        product.OpenedItems.Add(item);
                        // The save assigns the new item's database Id, which the movement link and
                        // display name below need; it runs inside the transaction, so a later
                        // rollback discards the item.
                        await context.SaveChangesAsync(); // Need ID
                    }
                    else
                    {
                        item = product.OpenedItems.FirstOrDefault(oi => oi.Id == openedItemId.Value);
                        if (item == null) throw new Exception("Err_OpenItemNotFound");
                    }

                    // In this branch balances are the item's remaining weight, and
                    // product.Quantity is not changed.
                    realBalanceBefore = item.RemainingWeight;

                    // An adjustment zeroes every other opened item of the product, so the chosen
                    // item then holds the entire opened remainder.
                    if (type == MovementType.Adjustment)
                    {
                        foreach (var otherOpenInLoop in product.OpenedItems.Where(oi => oi.Id != item.Id))
                        {
                            otherOpenInLoop.RemainingWeight = 0;
                        }
                        item.RemainingWeight = quantityChange;
                    }
                    else
                    {
                        switch (type)
                        {
                            case MovementType.In:
                            case MovementType.OpenInventory: item.RemainingWeight += quantityChange; break;
                            case MovementType.Out:
                            case MovementType.Damage: item.RemainingWeight -= quantityChange; break;
                        }
                    }
                    realBalanceAfter = item.RemainingWeight;

                    // Replaces -1 with the real id so the movement points at the newly created
                    // item.
                    openedItemId = item.Id;
                    effectiveName = string.Format(_localizer.Get("Name_OpenedProductWithId"), product.Name, item.Id);
                }
                else if (productUnitId.HasValue && productUnitId.Value > 0)
                {
                    // The quantity is given in this unit, and ConversionFactor is the number of
                    // base units per unit. Example: factor 12, base 24, In 2 gives before 2, delta
                    // 24, base 48, after 4. A zero factor makes the decimal division throw, which
                    // rolls the transaction back.
                    var unit = product.Units.FirstOrDefault(u => u.Id == productUnitId.Value) ?? throw new Exception("Err_UnitNotFound");
                    
                    realBalanceBefore = product.Quantity / unit.ConversionFactor;

                    if (type == MovementType.Adjustment)
                    {
                        product.Quantity = quantityChange * unit.ConversionFactor;
                    }
                    else
                    {
                        decimal deltaBase = quantityChange * unit.ConversionFactor;
                        switch (type)
                        {
                            case MovementType.In:
                            case MovementType.OpenInventory: product.Quantity += deltaBase; break;
                            case MovementType.Out:
                            case MovementType.Damage: product.Quantity -= deltaBase; break;
                        }
                    }
                    realBalanceAfter = product.Quantity / unit.ConversionFactor;
                    effectiveName = product.Name + " (" + unit.UnitName + ")";
                }
                else
                {
                    // With no variant, opened item or unit, the quantity applies directly to the
                    // base stock.
                    realBalanceBefore = product.Quantity;

                    if (type == MovementType.Adjustment)
                    {
                        product.Quantity = quantityChange;
                    }
                    else
                    {
                        switch (type)
                        {
                            case MovementType.In:
                            case MovementType.OpenInventory: product.Quantity += quantityChange; break;
                            case MovementType.Out:
                            case MovementType.Damage: product.Quantity -= quantityChange; break;
                        }
                    }
                    realBalanceAfter = product.Quantity;
                }

                // Every unit's InStock is recomputed from the base quantity, even after an
                // opened-item change that left the base unchanged; for example base 30 with factor
                // 6 gives 5.
                if (product.Units != null)
                {
                    foreach (var u in product.Units)
                    {
                        u.InStock = product.Quantity / u.ConversionFactor;
                    }
                }

                product.UpdatedAt = DateTime.UtcNow;

                // ProductUnitId is stored as passed even when the opened-item branch was used, so
                // a movement can carry both links.
                var movement = new StockMovement
                {
                    ProductId = product.Id,
                    ProductUnitId = productUnitId,
                    OpenedProductItemId = openedItemId,
                    Type = type,
                    Quantity = Math.Abs(quantityChange),
                    BalanceBefore = realBalanceBefore,
                    BalanceAfter = realBalanceAfter,
                    Reason = reason,
                    Date = DateTime.UtcNow,
                    UserId = user.Id
                };
                context.StockMovements.Add(movement);
                await context.SaveChangesAsync();
                await transaction.CommitAsync();
                committed = true;

                // OpenInventory, and any type not listed, is audited as an adjustment.
                var auditAction = type switch {
                    MovementType.Damage => AuditActionType.StockDamaged,
                    MovementType.Adjustment => AuditActionType.StockAdjusted,
                    MovementType.In => AuditActionType.StockAdded,
                    MovementType.Out => AuditActionType.StockRemoved,
                    _ => AuditActionType.StockAdjusted
                };

                // The details keep the caller's signed quantity, unlike the movement row, which
                // stores its absolute value.
                string details = System.Text.Json.JsonSerializer.Serialize(new
                {
                    ProductName = product.Name,
                    ProductUnitId = productUnitId,
                    UnitName = effectiveName,
                    Type = type.ToString(),
                    Quantity = quantity,
                    BalanceBefore = realBalanceBefore,
                    BalanceAfter = realBalanceAfter,
                    Reason = reason,
                    Date = DateTime.UtcNow
                });

                await _auditService.LogAsync(
                    auditAction,
                    "Cat_Inventory",
                    product.Id.ToString(),
                    string.Format(_localizer.Get("Desc_ActionOf", "Localization"), effectiveName),
                    null, details);
            }
            catch (Exception)
            {
                // The transaction is rolled back if it was not yet committed, and the original
                // exception is rethrown to the caller.
                if (!committed) await transaction.RollbackAsync();
                throw;
            }
        }
    }
}
