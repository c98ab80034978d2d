/*
 * Removes sold quantities from stock for invoice lines and cancels saved invoices.
 * DeductStockAsync loads each line's product with its units and opened items. Variant lines go to
 * ProductVariantStock. Bulk weight lines consume opened packages, and all other lines subtract
 * base-unit quantity; each non-variant line records a StockMovement. CancelInvoiceAsync checks
 * permission, reverses the invoice's entries, may reopen service orders, marks the invoice
 * cancelled, settles the customer ledger and writes an audit record.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Helpers;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;
using System.Text.Json;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    /// <summary>
    /// Works on the caller's context and saves only once after the loop, so every line's changes
    /// are committed together or left pending.
    /// </summary>
    private async Task DeductStockAsync(JalneVikDbContext db, List<InvoiceItem> items, int userId)
    {
        foreach (var item in items)
        {
            var product = await db.Products
                .Include(p => p.Units)
                .Include(p => p.OpenedItems)
                .FirstOrDefaultAsync(p => p.Id == item.ProductId);

            // Variant lines of tracked products are passed to ProductVariantStock.Adjust with a
            // negative quantity. The continue skips the base-product path below, so the product is
            // not deducted twice.
            if (product != null && product.TrackStock && item.ProductVariantId.HasValue && item.ProductVariantId.Value > 0)
            {
                var variant = await ProductVariantStock.FindAsync(db, product, item.ProductVariantId.Value);
                // A variant id that does not resolve skips the line without any deduction.
                if (variant == null)
                    continue;

                ProductVariantStock.Adjust(
                    db,
                    product,
                    variant,
                    -item.Quantity,
                    MovementType.Sale,
                    string.Concat(
                        string.Format(_strings.Get("stock.reason.sale", ""), item.Quantity, product.BaseUnitName),
                        " (",
                        variant.DisplayName,
                        ")"),
                    "Sale",
                    userId);
                continue;
            }

            if (product == null || !product.TrackStock)
                continue;

            if (product.BaseUnitName == "service")
                continue;

            // The balance is captured before any change so the movement can show before and after.
            // The base quantity is the line quantity times its conversion factor, e.g. 3 boxes
            // with factor 12 gives 36.
            var balanceBefore = product.Quantity;
            var baseQuantity = item.Quantity * item.ConversionFactor;

            if (product.IsBreakableBulk && item.UnitType == UnitType.Weight)
            {
                var soldWeight = item.Quantity;
                // The sold weight is converted to grams according to the kilogram setting.
                var remainingGrams = WeightUnit.Grams(soldWeight, await WeightUnit.IsKilogramsAsync(_settings));

                // Opened packages are drained oldest first. Selling 1500 g against packages with
                // 400 g and 800 g empties both and leaves 300 g to cover.
                foreach (var opened in product.OpenedItems
                             .Where(o => o.RemainingWeight > 0)
                             .OrderBy(o => o.OpenedAt)
                             .ToList())
                {
                    if (remainingGrams <= 0)
                        break;

                    if (opened.RemainingWeight >= remainingGrams)
                    {
                        opened.RemainingWeight -= remainingGrams;
                        remainingGrams = 0;
                    }
                    else
                    {
                        remainingGrams -= opened.RemainingWeight;
                        opened.RemainingWeight = 0;
                    }
                }

                // Any shortfall opens whole units, each removing 1 from Quantity and adding a
                // package of WeightInGrams, or 1000 g when unset. With 300 g left and 1000 g
                // units, one unit opens and keeps 700 g.
                while (remainingGrams > 0 && product.Quantity >= 1)
                {
                    product.Quantity -= 1;
                    var newlyOpened = new OpenedProductItem
                    {
                        ProductId = product.Id,
                        InitialWeight = product.WeightInGrams ?? 1000,
                        RemainingWeight = product.WeightInGrams ?? 1000,
                        OpenedAt = DateTime.UtcNow
                    };

                    if (newlyOpened.RemainingWeight >= remainingGrams)
                    {
                        newlyOpened.RemainingWeight -= remainingGrams;
                        remainingGrams = 0;
                    }
                    else
                    {
                        remainingGrams -= newlyOpened.RemainingWeight;
                        newlyOpened.RemainingWeight = 0;
                    }

                    db.OpenedProductItems.Add(newlyOpened);
                }

                // Once whole units run out, leftover grams are subtracted as a fraction of a unit,
                // e.g. 250 g of a 500 g unit removes 0.5.
                if (remainingGrams > 0)
                {
                    var unitWeight = product.WeightInGrams > 0 ? product.WeightInGrams.Value : 1000;
                    product.Quantity -= remainingGrams / unitWeight;
                }
            }
            else
            {
                var quantity = item.Quantity;
                // Lines sold in a product unit are converted to base units, and plain lines
                // subtract the raw quantity.
                if (item.ProductUnitId.HasValue && item.ProductUnitId.Value > 0)
                    product.Quantity -= item.Quantity * item.ConversionFactor;
                else
                    product.Quantity -= quantity;

                if (product.Units != null)
                {
                    // Each unit's InStock is recomputed from the new base quantity, e.g. 36 base
                    // units with factor 12 gives 3.
                    foreach (var unit in product.Units)
                        unit.InStock = product.Quantity / unit.ConversionFactor;
                }
            }

            product.UpdatedAt = DateTime.UtcNow;

            var movement = new StockMovement
            {
                ProductId = product.Id,
                Type = MovementType.Sale,
                Quantity = baseQuantity,
                BalanceBefore = balanceBefore,
                BalanceAfter = product.Quantity
            };
            // Uses the line's own unit name unless it is empty, "pcs" or "base". In that case it
            // falls back to the line's base unit name, then the product's.
            var unitName = string.IsNullOrEmpty(item.UnitName) || item.UnitName == "pcs" || item.UnitName == "base"
                ? item.BaseUnitName ?? product.BaseUnitName
                : item.UnitName;
            movement.Reason = string.Format(_strings.Get("stock.reason.sale", ""), item.Quantity, unitName);
            movement.Date = DateTime.UtcNow;
            movement.UserId = userId;
            movement.Reference = "Sale";
            db.StockMovements.Add(movement);
        }

        await db.SaveChangesAsync();
    }

    public async Task CancelInvoiceAsync(int invoiceId, int userId, int? shiftId, string reason)
    {
        // Permission is checked before a context is created or any data is read.
        PermissionGuard.EnsureCurrent(_session, _strings, "CANCEL_INVOICE");

        using var db = await _db.CreateDbContextAsync();

        var invoice = await db.Invoices.Include(i => i.Items).FirstOrDefaultAsync(i => i.Id == invoiceId)
            ?? throw new ArgumentException("التشغيلة المحفوظة غير موجودة.");

        // Rejecting an already cancelled invoice keeps its entries from being reversed a second
        // time.
        if (invoice.Status == InvoiceStatus.Cancelled)
            throw new InvalidOperationException("Invoice is already cancelled.");

        await ReverseInvoiceEntriesAsync(
            db,
            invoice,
            userId,
            shiftId,
            string.Concat("Cancel invoice ", invoice.InvoiceNumber, " - ", reason),
            string.Format(_strings.Get("audit.msg.invoice.cancel.fmt", ""), invoice.InvoiceNumber, reason));

        // The reopen and settlement-reset choices come from settings that default to true and
        // false.
        await ServiceOrderService.ReopenAfterInvoiceCancelledAsync(
            db,
            invoice,
            userId,
            _session.CurrentUser?.FullName,
            reason,
            shiftId,
            await _settings.GetSettingAsync<bool>("ServiceOrders.ReopenOnInvoiceCancel", true),
            false,
            await _settings.GetSettingAsync<bool>("ServiceOrders.ResetSettlementOnInvoiceCancel", false));

        // The cancelled status is saved only after the reversal and service order steps have run
        // on the same context.
        invoice.Status = InvoiceStatus.Cancelled;
        await db.SaveChangesAsync();

        if (invoice.CustomerId.HasValue)
        {
            // Only invoices with a customer resettle that customer's ledger, with its own save
            // after the status change.
            await CustomerLedger.SettleAsync(db, invoice.CustomerId.Value);
            await db.SaveChangesAsync();
        }

        // Audit details hold the reason, invoice total, user and payment type as text.
        var details = JsonSerializer.Serialize(new
        {
            Reason = reason,
            invoice.Total,
            UserId = userId,
            PaymentType = invoice.PaymentType.ToString()
        });

        await _audit.LogExplicitAsync(
            userId,
            "Invoices",
            AuditActionType.InvoiceCancelled,
            "Invoice",
            invoice.Id.ToString(),
            _strings.Get("audit.msg.invoice.cancel", ""),
            null,
            details,
            null);
    }
}
