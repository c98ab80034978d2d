/*
 * Removes sold quantities from stock and books exchanged variants in and out, logging every change
 * as a stock movement on the shared DbContext. ApplyReturnAsync takes stock from a variant, from a
 * plain product quantity, or from bulk goods by weight using opened packs first and then whole
 * units. ApplyExchangeAsync credits the replacement variant and debits the original variant.
 * Neither method saves; changes stay tracked in db until the caller commits.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Resources;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Validation;
namespace JalneVik.Application.Services
{
    public partial class InvoiceService : IInvoiceService
    {
        /// <summary>
        /// Takes quantity out of stock for one invoice item; with checkStock false the balance can
        /// go negative.
        /// </summary>
        private async Task ApplyReturnAsync(JalneVikDbContext db, InvoiceItem item, Invoice invoice, decimal quantity, bool checkStock, string reason, int userId)
        {
            // SourceProductId, when set, takes priority over ProductId for finding the stocked
            // product.
            var product = await db.Products.FirstOrDefaultAsync(p => p.Id == (item.SourceProductId ?? item.ProductId));
            // Missing products, untracked products and service units leave stock untouched.
            if (product != null && product.TrackStock && product.BaseUnitName != AppStrings.Common.UnitService)
            {
                var reference = AppStrings.StockMovement.InvoiceRefPrefix + invoice.InvoiceNumber;

                if (item.ProductVariantId != null)
                {
                    var variant = await StockHelper.GetProductVariantAsync(db, product, item.ProductVariantId.Value);
                    if (variant != null)
                    {
                        if (checkStock && variant.Quantity < quantity) throw UserErrors.WithText(new InvalidOperationException(), AppStrings.Invoice.ErrInsufficientStock);
                        // The variant path passes a negative delta to StockHelper, which records
                        // the movement itself.
                        StockHelper.ApplyStockMovement(db, product, variant, -quantity, MovementType.Out,
                            $"{reason}{AppStrings.StockMovement.VariantOut}{variant.DisplayName}{AppStrings.StockMovement.VariantOutEnd}", reference, userId);
                    }
                }
                else
                {
                    // Vieille admission pour contrôle du stock (utilisée pour le snapshot balance)
                    decimal oldStock = product.Quantity;

                    // --- CALCUL STOCK ---
                    // Conversion physique de la vente en défaut de produit (pour coller au poids du rayon)
                    decimal qtyInDefaultUnit = quantity * item.ConversionFactor;

                    // The weight path works in grams: wGrams is the sold quantity, converted to
                    // default units and then to grams by WeightUnit.Grams under the kilogram
                    // setting.
                    if (product.IsBreakableBulk && item.UnitType == UnitType.Weight)
                    {
                        decimal wGrams = WeightUnit.Grams(qtyInDefaultUnit, await WeightUnit.IsKilogramsAsync(this.settingsService));

                        // OpenedItems are loaded only if not already tracked, so earlier in-memory
                        // changes are kept.
                        var entry = db.Entry(product);
                        if (!entry.Collection(p => p.OpenedItems).IsLoaded)
                            await entry.Collection(p => p.OpenedItems).LoadAsync();

                        // A missing or non-positive WeightInGrams falls back to 1000 grams per
                        // whole unit.
                        decimal unitWeight = product.WeightInGrams is > 0 ? product.WeightInGrams.Value : 1000m;
                        // Packs are drawn newest first, skipping empty ones.
                        var opened = product.OpenedItems.Where(o => o.RemainingWeight > 0).OrderByDescending(o => o.OpenedAt).ToList();

                        // Available weight is the opened packs' remaining weight plus whole units
                        // times unitWeight; a negative Quantity counts as zero.
                        if (checkStock && opened.Sum(o => o.RemainingWeight) + Math.Max(0, product.Quantity) * unitWeight < wGrams)
                            throw UserErrors.WithText(new InvalidOperationException(), AppStrings.Invoice.ErrInsufficientStock);

                        decimal remaining = wGrams;
                        foreach (var od in opened)
                        {
                            if (remaining <= 0) break;
                            decimal take = Math.Min(od.RemainingWeight, remaining);
                            od.RemainingWeight -= take; remaining -= take;
                        }

                        // Each whole unit is opened as a new pack holding what is left of it.
                        // Example: unitWeight 1000, one pack at 300, Quantity 3, wGrams 1500: the
                        // pack gives 300, one unit gives 1000 (new pack at 0), another gives 200
                        // (new pack at 800), leaving Quantity 1.
                        while(remaining > 0 && product.Quantity >= 1)
                        {
                            product.Quantity -= 1; // Deduct 1 undivided unit
                            decimal take = Math.Min(unitWeight, remaining);
                            // New packs are added to the DbSet only, so they are not drawn from
                            // again in this call.
                            db.OpenedProductItems.Add(new OpenedProductItem { ProductId = product.Id, InitialWeight = unitWeight, RemainingWeight = unitWeight - take, OpenedAt = DateTime.UtcNow });
                            remaining -= take;
                        }

                        // Last fraction if unitWeight guess fails or remaining < unitWeight
                        if (remaining > 0)
                            product.Quantity -= remaining / unitWeight;
                    }
                    else
                    {
                        // Non-bulk sales deduct the converted quantity directly.
                        if (checkStock && product.Quantity < qtyInDefaultUnit)
                            throw UserErrors.WithText(new InvalidOperationException(), AppStrings.Invoice.ErrInsufficientStock);
                        product.Quantity -= qtyInDefaultUnit;
                    }

                    product.UpdatedAt = DateTime.UtcNow;
                    // Quantity is logged in default units, not grams, with BalanceBefore taken
                    // before any deduction.
                    db.StockMovements.Add(new StockMovement { ProductId = product.Id, UserId = userId, Type = MovementType.Out, Quantity = qtyInDefaultUnit, BalanceBefore = oldStock, BalanceAfter = product.Quantity, Reason = reason, Reference = reference, Date = DateTime.UtcNow });
                }
            }
        }

        /// <summary>
        /// Books an exchange: the variant named by ret.ExchangeVariantId comes into stock and, for
        /// a restocked return of a variant item, the item's variant goes out.
        /// </summary>
        private async Task ApplyExchangeAsync(JalneVikDbContext db, InvoiceReturn ret, InvoiceItem item, Invoice invoice, bool checkStock, string note, int userId)
        {
            var product = await db.Products.FirstOrDefaultAsync(p => p.Id == item.ProductId);
            if (product == null) return;

            var reference = AppStrings.StockMovement.ReturnRefPrefix + invoice.InvoiceNumber;

            ProductVariant? exchangeVariant = null;
            if (item.ProductVariantId != null && IsRestockedReturn(ret))
                exchangeVariant = await StockHelper.GetProductVariantAsync(db, product, item.ProductVariantId.Value);

            // The stock check runs before any movement, so a failure changes nothing.
            if (exchangeVariant != null && checkStock && exchangeVariant.Quantity < ret.Quantity)
                throw UserErrors.WithText(new InvalidOperationException(), AppStrings.Invoice.ErrInsufficientStock);

            // ExchangeVariantId must be set; a null value throws on .Value.
            var target = await StockHelper.GetProductVariantAsync(db, product, ret.ExchangeVariantId!.Value);
            if (target != null)
            {
                // The target variant is credited with a positive quantity as a Return movement.
                StockHelper.ApplyStockMovement(db, product, target, ret.Quantity,
                    MovementType.Return,
                    $"{note}{AppStrings.StockMovement.VariantOut}{target.DisplayName}{AppStrings.StockMovement.VariantOutEnd}",
                    reference, userId);
            }

            if (exchangeVariant != null)
            {
                // The original variant is debited by the same quantity.
                StockHelper.ApplyStockMovement(db, product, exchangeVariant, -ret.Quantity,
                    MovementType.Out,
                    $"{note}{AppStrings.StockMovement.VariantOut}{exchangeVariant.DisplayName}{AppStrings.StockMovement.VariantOutEnd}", reference, userId);
            }
        }
    }
}
