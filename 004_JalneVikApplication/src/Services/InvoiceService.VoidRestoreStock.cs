/*
 * Voids an invoice, and separately reduces product stock for a list of invoice items.
 * VoidInvoiceAsync loads the invoice with its items, rejects missing or already cancelled
 * invoices, and passes it to SaveInvoiceAsync and then to the service-order reopening step. Only
 * after that does it mark the invoice Cancelled, save, settle the customer ledger and write an
 * audit entry. RestoreStockAsync works per item: variant lines go through StockHelper,
 * loose-weight pack lines consume opened packs, and other lines subtract base quantity. It records
 * one movement per non-variant item and saves everything once at the end.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Shared;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;
using System.Text.Json;
using Validation;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    /// <summary>
    /// Every step uses one context, so the two saves and the ledger step all see the same tracked
    /// invoice.
    /// </summary>
    public async Task VoidInvoiceAsync(int invoiceId, int userId, int? approvedById, string reason)
    {
        AccessGuard.A(authService, localizer, "Invoices.Void");
        using var db = await contextFactory.CreateDbContextAsync();

        // Items are loaded with the invoice so the later calls that receive the invoice have them
        // without another query.
        var invoice = await db.Invoices.Include(i => i.Items)
            .FirstOrDefaultAsync(i => i.Id == invoiceId);
        if (invoice == null)
            throw UserErrors.WithText(new ArgumentException("Invoice not found"), "Invoice.NotFound");
        // A second void is rejected here, before any data is changed.
        if (invoice.Status == InvoiceStatus.Cancelled)
            throw UserErrors.WithText(new InvalidOperationException("Invoice is already cancelled"), "Invoice.AlreadyCancelled");

        // SaveInvoiceAsync receives a plain note text and a localized message, and runs while the
        // invoice still has its old status.
        await SaveInvoiceAsync(db, invoice, userId, approvedById,
            "Void invoice " + invoice.InvoiceNumber + ": " + reason,
            string.Format(localizer.Get("Invoice.VoidedFmt", "Invoice {0} voided: {1}"), invoice.InvoiceNumber, reason));

        // If no user is signed in, a null name is passed on.
        var currentUserName = authService.CurrentUser?.FullName;
        // The settings are read with true and false as fallbacks, and the reopening call also gets
        // a literal false between them.
        var restoreStock = await settingsService.GetSettingAsync<bool>("ServiceOrders.RestoreStockOnInvoiceVoid", true);
        var reopenOrders = await settingsService.GetSettingAsync<bool>("ServiceOrders.ReopenOnInvoiceVoid", false);
        await ServiceOrderService.ReopenAfterInvoiceCancelledAsync(db, invoice, userId, currentUserName, reason,
            approvedById, restoreStock, false, reopenOrders);

        // Cancelled is set only after the service-order step, and this save persists it together
        // with that step's tracked changes.
        invoice.Status = InvoiceStatus.Cancelled;
        await db.SaveChangesAsync();

        // Invoices with no customer skip ledger settlement. If settlement fails, the cancellation
        // is already saved.
        if (invoice.CustomerId.HasValue)
        {
            await CustomerLedger.SettleAsync(db, invoice.CustomerId.Value);
            await db.SaveChangesAsync();
        }

        // Details are stored as JSON, with the payment type written as its enum name.
        var details = JsonSerializer.Serialize(new
        {
            Reason = reason,
            OriginalTotal = invoice.Total,
            VoidedBy = userId,
            PaymentType = invoice.PaymentType.ToString()
        });
        // The audit entry is written last, so a failure in any earlier step leaves no audit
        // record.
        await auditService.LogExplicitAsync(userId, "Invoices", AuditActionType.InvoiceVoided, "Invoice",
            invoice.Id.ToString(), localizer.Get("Audit.InvoiceVoided", "Invoice voided"), null, details, null);
    }

    private async Task RestoreStockAsync(JalneVikDbContext db, List<InvoiceItem> items, int userId)
    {
        foreach (InvoiceItem item in items)
        {
            Product? product = await db.Products.Include(p => p.Units).Include(p => p.OpenedItems)
                .FirstOrDefaultAsync(p => p.Id == item.ProductId);
            // Unknown products and products that do not track stock are skipped without a
            // movement.
            if (product == null || !product.TrackStock)
                continue;

            if (item.ProductVariantId.HasValue && item.ProductVariantId.Value > 0)
            {
                var variant = await StockHelper.A(db, product, item.ProductVariantId.Value);
                // If no variant comes back, the line is skipped with no stock change and no
                // movement.
                if (variant != null)
                {
                    StockHelper.A(db, product, variant, -item.Quantity,
                        MovementType.ReturnIn,
                        string.Format(localizer.Get("Stock.InvoiceCancelledReturnOutFmt", "Return to stock (invoice cancellation: {0} {1})"),
                            item.Quantity, product.BaseUnitName) + "; " + variant.DisplayName,
                        "Invoice#", userId);
                }
                continue;
            }

            if (product.TrackStock)
            {
                // Items whose base unit is Meter are skipped entirely, with no movement.
                if (product.BaseUnitName == UnitOfMeasure.Meter)
                    continue;

                decimal balanceBefore = product.Quantity;
                // Both values are taken before any change, so the movement records the requested
                // quantity even where the bulk path subtracts a different amount.
                decimal movementQuantity = item.Quantity * item.ConversionFactor;

                if (product.IsBreakableBulk && item.UnitType == UnitType.Pack)
                {
                    var soldKg = item.Quantity;
                    var isKgMode = await WeightUnit.IsKilogramsAsync(settingsService);
                    // Example in grams: 1500 to take, and opened packs of 400 then 800, oldest
                    // first. Both packs drop to 0, which leaves 300 still to take.
                    var remainingToRestoreGrams = WeightUnit.Grams(soldKg, isKgMode);

                    var oldestFirst = product.OpenedItems
                        .Where(o => o.RemainingWeight > 0)
                        .OrderBy(o => o.OpenedAt)
                        .ToList();

                    foreach (var open in oldestFirst)
                    {
                        if (remainingToRestoreGrams <= 0) break;
                        if (open.RemainingWeight >= remainingToRestoreGrams)
                        {
                            open.RemainingWeight -= remainingToRestoreGrams;
                            remainingToRestoreGrams = 0;
                        }
                        else
                        {
                            remainingToRestoreGrams -= open.RemainingWeight;
                            open.RemainingWeight = 0;
                        }
                    }

                    // Any leftover rolls a new opened item, mirroring the sell-side overflow path.
                    while (remainingToRestoreGrams > 0 && product.Quantity >= 1)
                    {
                        product.Quantity -= 1;
                        var seedWeight = product.WeightInGrams ?? 1000m;
                        var newOpen = new OpenedProductItem
                        {
                            ProductId = product.Id,
                            InitialWeight = seedWeight,
                            RemainingWeight = seedWeight,
                            OpenedAt = DateTime.UtcNow,
                        };
                        if (newOpen.RemainingWeight >= remainingToRestoreGrams)
                        {
                            newOpen.RemainingWeight -= remainingToRestoreGrams;
                            remainingToRestoreGrams = 0;
                        }
                        else
                        {
                            remainingToRestoreGrams -= newOpen.RemainingWeight;
                            newOpen.RemainingWeight = 0;
                        }
                        db.OpenedProductItems.Add(newOpen);
                    }

                    // When whole packs run out, the rest is subtracted as a fraction of a pack.
                    // For example, 300 g of a 1000 g pack subtracts 0.3, and a missing or
                    // non-positive weight counts as 1000.
                    if (remainingToRestoreGrams > 0)
                    {
                        var kgLeft = remainingToRestoreGrams / (product.WeightInGrams.GetValueOrDefault() > 0 ? product.WeightInGrams.Value : 1000m);
                        product.Quantity -= kgLeft;
                    }
                }
                else
                {
                    // Lines sold in a unit are converted to the base unit, so 2 boxes with a
                    // factor of 12 subtract 24. Lines without a unit subtract their raw quantity.
                    if (item.ProductUnitId.HasValue && item.ProductUnitId.Value > 0)
                    {
                        product.Quantity -= item.Quantity * item.ConversionFactor;
                    }
                    else
                    {
                        product.Quantity -= item.Quantity;
                    }

                    if (product.Units != null)
                    {
                        // Each unit's InStock is recomputed from the new base quantity; for
                        // example, 24 divided by a factor of 12 gives 2.
                        foreach (var u in product.Units)
                            u.InStock = product.Quantity / u.ConversionFactor;
                    }
                }

                product.UpdatedAt = DateTime.UtcNow;
                // BalanceAfter reads Quantity after the subtraction, so it reflects the actual
                // change even when that differs from the recorded Quantity.
                db.StockMovements.Add(new StockMovement
                {
                    ProductId = product.Id,
                    Type = MovementType.ReturnIn,
                    Quantity = movementQuantity,
                    BalanceBefore = balanceBefore,
                    BalanceAfter = product.Quantity,
                    Reason = string.Format(localizer.Get("Stock.InvoiceCancelledReturnOutFmt", "Return to stock (invoice cancellation: {0} {1})"), item.Quantity,
                        string.IsNullOrEmpty(item.UnitName) || item.UnitName == UnitOfMeasure.Piece || item.UnitName == UnitOfMeasure.Pack ? (item.BaseUnitName ?? product.BaseUnitName) : item.UnitName),
                    Date = DateTime.UtcNow,
                    UserId = userId,
                    Reference = "Invoice#"
                });
            }
        }

        // Changes from all lines are saved together in this single call.
        await db.SaveChangesAsync();
    }
}
