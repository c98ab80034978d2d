/*
 * Reverses the stock and cash effects of a cancelled invoice. It totals earlier returns per item
 * so only the unreturned quantity goes back to stock, then adds Cancel movements for plain and
 * variant products. It also finds variant sale movements filed under a prefixed invoice reference
 * that match no invoice item, and reverses those too. For cash invoices it may require an open
 * drawer session and books a negative Return transaction for the unreturned total. Entries are
 * only added to the given context; this method never calls SaveChanges itself.
 */
using System.Linq;
using JalneVik.Application.DTOs.Invoice;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Exceptions;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    private async Task CancelInvoiceInternalAsync(JalneVikDbContext db, Invoice invoice, string reason, int userId, int? cashDrawerSessionId, string cashDrawerReason)
    {
        // Builds a map from invoice item id to returned quantity; items with no returns are
        // absent, so GetValueOrDefault gives 0.
        var returnedByItem = await db.InvoiceReturns
            .Where(r => r.InvoiceId == invoice.Id)
            .GroupBy(r => r.InvoiceItemId)
            .Select(g => new { ItemId = g.Key, Quantity = g.Sum(r => r.Quantity) })
            .ToDictionaryAsync(x => x.ItemId, x => x.Quantity);

        // Phase 1: invoice items
		foreach (var item in invoice.Items)
		{
            // Skip if returned fully
            var remaining = item.Quantity - returnedByItem.GetValueOrDefault(item.Id);
			// With quantity 5 and 5 already returned, remaining is 0 and the item is skipped;
			// over-returned items are skipped too.
			if (remaining <= 0) continue;

            var p = await db.Products.FirstOrDefaultAsync(x => x.Id == item.ProductId);
            // Missing products, products without stock tracking, and products whose base unit name
            // equals the L.w4s() value get no movement.
            if (p == null || !p.TrackStock || p.BaseUnitName == L.w4s()) continue;

            if (item.ProductVariantId is > 0)
            {
                var variant = await VariantHelper.GetVariantAsync(db, p, item.ProductVariantId.Value);
                if (variant != null)
                {
                    VariantHelper.AddMovement(
                        db,
                        p,
                        variant,
                        remaining,
                        MovementType.Cancel,
                        $"{reason}{L.fet()}{variant.DisplayName}{L.ohc()}",
                        invoice.InvoiceNumber,
                        userId
                    );
                }
                // Variant lines never fall through to the plain-product path, even when the
                // variant is not found.
                continue;
            }

            decimal bb, ba;
            (bb, ba) = await ReturnToStockAsync(db, p, item, remaining);
            db.StockMovements.Add(new StockMovement
            {
                ProductId     = p.Id,
                Type          = MovementType.Cancel,
                Quantity      = ba,
                BalanceBefore = bb,
                BalanceAfter  = p.Quantity,
                Reason        = reason,
                Date          = DateTime.UtcNow,
                UserId        = userId,
                Reference     = invoice.InvoiceNumber
            });
        }

        // Variant sales are stored under this prefixed form of the invoice number, not the bare
        // number used for Cancel movements.
        var saleReference = L.Is4ar() + invoice.InvoiceNumber;
        var movements = await db.StockMovements.AsNoTracking()
            .Where(s => s.Reference == saleReference
                     && s.Type == MovementType.Sale
                     && s.ProductVariantId != null)
            .ToListAsync();
        foreach (var sm in movements)
        {
            // Pairs already restocked in phase 1 are skipped so they are not returned twice.
            if (invoice.Items.Any(i => i.ProductId == sm.ProductId && i.ProductVariantId == sm.ProductVariantId)) continue;
            var p = await db.Products.FirstOrDefaultAsync(x => x.Id == sm.ProductId);
            if (p == null || !p.TrackStock || p.BaseUnitName == L.w4s()) continue;
            var variant = await VariantHelper.GetVariantAsync(db, p, sm.ProductVariantId!.Value);
            if (variant != null)
            {
                // Math.Abs makes the quantity positive whatever sign the sale movement was stored
                // with.
                VariantHelper.AddMovement(db, p, variant, Math.Abs(sm.Quantity),
                    MovementType.Cancel, $"{reason}{L.fet()}{variant.DisplayName}{L.ohc()}", invoice.InvoiceNumber, userId);
            }
        }

        // Non-cash invoices need no drawer entry, so processing ends here.
        if (invoice.PaymentType != PaymentType.Cash) return;

        // The setting defaults to true, so without it a valid open session is mandatory.
        if (await _settingsService.GetSettingAsync<bool>(L.gq(), true))
        {
            if (!cashDrawerSessionId.HasValue)
                throw new InvalidOperationException(_localizer.Get(L.Jh()));

            var session = await db.CashDrawerSessions.FindAsync(cashDrawerSessionId.Value);
            if (session == null || session.ClosedAt.HasValue)
                throw new InvalidOperationException(_localizer.Get(L.Ii()));
        }

        // Post-return cash drawer entry
		var returnedAmt = Math.Round(invoice.Total - invoice.ReturnedAmount, 2);
		// A missing or zero session id skips the entry; this can only get past the check above
		// when the setting is off.
		if (cashDrawerSessionId.HasValue && cashDrawerSessionId.Value > 0 && returnedAmt != 0)
		{
			var currentUser = _currentUserService.CurrentUser;
			db.CashDrawerTransactions.Add(new CashDrawerTransaction
			{
				CashDrawerSessionId = cashDrawerSessionId.Value,
				Amount              = -returnedAmt,
				Type                = CashDrawerTransactionType.Return,
				Reason              = cashDrawerReason,
				Date                = DateTime.UtcNow,
				UserId              = userId.ToString(),
				UserName            = currentUser?.FullName ?? L.Per(),
				InvoiceId           = invoice.Id
			});
		}
    }
}
