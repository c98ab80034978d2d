/*
 * Reverses the stock and cash effects of a cancelled invoice. It first totals earlier returns for
 * each invoice item and puts back each item's unreturned quantity, either as a variant movement
 * through StockHelper or as a product-level movement sized by CalculateStockChangeAsync. It then
 * nets variant sale movements against cancellation movements that carry this invoice's references,
 * and restores any variant quantity still outstanding. For cash sales, a setting decides whether
 * an open drawer session is required, and the net paid amount is posted to that session as a
 * negative transaction.
 */
using Localization;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Validation;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    // Put back the stock an invoice took (minus what was already returned) and, for cash sales,
    // post the refund to the cash drawer session.
    private async Task SaveInvoiceAsync(JalneVikDbContext db, Invoice invoice, int userId, int? cashSessionId,
        string reason, string cashReason)
    {
        // Returned quantities are summed per invoice item in a single query. Items with no returns
        // are absent from the dictionary, so GetValueOrDefault gives 0 for them; for example, 5
        // sold and 2 returned leaves 3.
        var returnedByItem = await db.InvoiceReturns.Where(r => r.InvoiceId == invoice.Id)
            .GroupBy(r => r.InvoiceItemId)
            .Select(g => new { ItemId = g.Key, Quantity = g.Sum(r => r.Quantity) })
            .ToDictionaryAsync(x => x.ItemId, x => x.Quantity);

        foreach (var item in invoice.Items)
        {
            var remaining = item.Quantity - returnedByItem.GetValueOrDefault(item.Id);
            // Items that were fully returned, or over-returned, put nothing back.
            if (remaining <= 0) continue;

            var product = await db.Products.FirstOrDefaultAsync(p => p.Id == item.ProductId);
            // Missing products, products that do not track stock, and products whose base unit
            // name equals Messages.iW() are skipped.
            if (product is null || !product.TrackStock || product.BaseUnitName == Messages.iW()) continue;

            // The "is > 0" pattern treats both a null and a zero variant id as having no variant.
            if (item.ProductVariantId is > 0)
            {
                var variant = await StockHelper.FindVariantAsync(db, product, item.ProductVariantId.Value);
                if (variant is null) continue;
                StockHelper.ApplyVariantMovement(db, product, variant, remaining, MovementType.SaleCancellation,
                    string.Concat(reason, Messages.cW(), variant.DisplayName, Messages.iK()), invoice.InvoiceNumber, userId);
                continue;
            }

            // BalanceAfter is read from product.Quantity after this call, so it reflects whatever
            // the call changed on the product.
            var (balanceBefore, quantity) = await CalculateStockChangeAsync(db, product, item, remaining);
            db.StockMovements.Add(new StockMovement
            {
                ProductId = product.Id, Type = MovementType.SaleCancellation, Quantity = quantity,
                BalanceBefore = balanceBefore, BalanceAfter = product.Quantity,
                Reason = reason, Date = DateTime.UtcNow, UserId = userId, Reference = invoice.InvoiceNumber
            });
        }

        // variant movements recorded against this invoice: what was sold minus what was already restored.
        var saleReference = string.Concat(Messages.Kz(), invoice.InvoiceNumber);
        var cancelReference = string.Concat(Messages.kN(), invoice.InvoiceNumber);
        // Only movements that have a variant are read: sales must carry the sale reference and
        // cancellations the cancel reference.
        var variantRows = await db.StockMovements.AsNoTracking()
            .Where(m => m.ProductVariantId != null
                && ((m.Reference == saleReference && m.Type == MovementType.Sale)
                    || (m.Reference == cancelReference && m.Type == MovementType.SaleCancellation)))
            .Select(m => new { m.ProductId, VariantId = m.ProductVariantId!.Value, m.Reference, m.Quantity })
            .ToListAsync();

        // Sale rows add and cancellation rows subtract for each product and variant pair; for
        // example, 4 sold and 1 restored leaves 3 to restore now. Pairs with a net of zero or less
        // are dropped.
        var pendingVariants = variantRows
            .GroupBy(r => (r.ProductId, r.VariantId))
            .Select(g => (ProductId: g.Key.ProductId, VariantId: g.Key.VariantId,
                Quantity: g.Sum(r => r.Reference == saleReference ? r.Quantity : -r.Quantity)))
            .Where(t => t.Quantity > 0)
            .ToList();

        foreach (var row in pendingVariants)
        {
            var product = await db.Products.FirstOrDefaultAsync(p => p.Id == row.ProductId);
            if (product is null || !product.TrackStock || product.BaseUnitName == Messages.iW()) continue;

            var variant = await StockHelper.FindVariantAsync(db, product, row.VariantId);
            if (variant is not null)
                StockHelper.ApplyVariantMovement(db, product, variant, row.Quantity, MovementType.SaleCancellation,
                    string.Concat(reason, Messages.cW(), variant.DisplayName, Messages.iK()), invoice.InvoiceNumber, userId);
        }

        // Non-cash invoices stop here, once stock has been handled.
        if (invoice.PaymentType != PaymentType.Cash) return;

        // When this setting is on (it defaults to true), a session id must be supplied and must
        // point to a session that is still open, or a localized error is thrown.
        if (await settingsService.GetSettingAsync(Messages.HO(), true))
        {
            if (!cashSessionId.HasValue)
                throw new InvalidOperationException(localizer.Get(Messages.jx()));
            var session = await db.CashDrawerSessions.FindAsync(cashSessionId.Value);
            if (session is null || session.ClosedAt is not null)
                throw new InvalidOperationException(localizer.Get(Messages.io()));
        }

        // For example, a total of 100.00 with 30.00 already returned gives 70.00, which is
        // recorded as -70.00.
        var paid = Math.Round(invoice.Total - invoice.ReturnedAmount, 2);
        // No transaction is written without a positive session id or when nothing is left to
        // refund, so with the setting off and no session id this step is skipped.
        if (cashSessionId is > 0 && paid != 0m)
        {
            // If there is no current user, UserName falls back to Messages.fd().
            var cu = authService.CurrentUser;
            db.CashDrawerTransactions.Add(new CashDrawerTransaction
            {
                CashDrawerSessionId = cashSessionId.Value, Amount = -paid,
                Type = CashDrawerTransactionType.SaleCancellation,
                Reason = cashReason,
                Date = DateTime.UtcNow, UserId = userId.ToString(),
                UserName = cu?.FullName ?? Messages.fd(), InvoiceId = invoice.Id
            });
        }
    }
}
