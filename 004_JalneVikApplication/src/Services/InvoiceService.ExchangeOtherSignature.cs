/*
 * Exchanges part of an invoice line for another active variant of the same product inside one
 * database transaction. It checks the session user's return permission, validates the quantity
 * against what is still unreturned, and prices the new variant. It then records an InvoiceReturn,
 * moves the old variant back into stock and the new one out, and records the invoice edit. The
 * audit log entry is written only after the commit.
 */
using Microsoft.EntityFrameworkCore;
using Serilog;
using JalneVik.Application.DTOs;
using JalneVik.Application.Extensions;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using System.Linq;

namespace JalneVik.Application.Services
{
    public partial class InvoiceService : IInvoiceService
    {
        public async Task<ExchangeItemResult> ExchangeItemAsync(int itemId, decimal quantity, int newVariantId, int? approvedByUserId)
        {
            // B-13: resolve user and check authorization INSIDE the method (not just in the ViewModel)
            var currentUser = _userSessionService.CurrentUser
                ?? throw new UnauthorizedAccessException(_localization.Get(L.Auth.SessionNotFound));
            if (!_userSessionService.HasPermission(currentUser, P.Sales.Return))
                throw new UnauthorizedAccessException(L.Auth.NoReturnsPermission);
            var userId = currentUser.Id;

            // Both the context and the transaction are disposed on exit, so any exception before
            // CommitAsync leaves the transaction uncommitted and none of the changes below
            // persist.
            await using var db = await _dbFactory.CreateDbContextAsync();
            await using var tx = await db.Database.BeginTransactionAsync();

            var (item, invoice, alreadyReturned) = await GetEditableInvoiceAsync(db, itemId);
            if (!item.ProductVariantId.HasValue)
                throw new InvalidOperationException(L.Returns.ItemHasNoVariant);
            // Remaining returnable quantity, e.g. 5 sold with 2 already returned leaves at most 3.
            var maxReturnable = item.Quantity - alreadyReturned;

            // Quantity must be positive and whole within a 0.0001 tolerance: 2.00005 passes, 2.5
            // and 0 are rejected.
            if (quantity <= 0 || Math.Abs(quantity - Math.Round(quantity)) > 0.0001m)
                throw new ArgumentException(L.Returns.QuantityMustBePositiveInteger);
            if (quantity > maxReturnable)
                throw new InvalidOperationException(L.Returns.QuantityExceedsRemaining);
            // Exchanging for the variant already on the line is refused.
            if (newVariantId == item.ProductVariantId.Value)
                throw new InvalidOperationException(L.Returns.SameVariantNoExchange);

            // New variant is validated against the original item's product (same as EditInvoiceItemAsync).
            var product = await db.Products
                .Include(p => p.Promotions)
                .FirstOrDefaultAsync(p => p.Id == item.ProductId)
                ?? throw new ArgumentException(L.Returns.TargetProductNotFound);

            // The target must belong to the original line's product and be active and not deleted.
            // Size and colour data are loaded along with it.
            var newVariant = await db.ProductVariants
                .Include(pv => pv.Size)
                .Include(pv => pv.Size2)
                .Include(pv => pv.Size3)
                .Include(pv => pv.Color)
                .FirstOrDefaultAsync(pv => pv.Id == newVariantId && pv.ProductId == product.Id && !pv.IsDeleted && pv.IsActive)
                ?? throw new InvalidOperationException(L.Returns.TargetVariantNotFound);

            // Wholesale pricing is kept only when the original line was wholesale and the new
            // variant has a positive wholesale list price; otherwise retail applies.
            var invRate = item.PriceType == PriceType.Wholesale && VariantPricing.ListWholesale(product, newVariant) > 0 ? PriceType.Wholesale : PriceType.Retail;
            var newPrice = invRate == PriceType.Wholesale ? VariantPricing.EffectiveWholesale(product, newVariant) : VariantPricing.EffectiveRetail(product, newVariant);
            var grossValue = Math.Round(newPrice * quantity, 2);

            var origEffectivePrice = ComputeEffectiveLinePrice(invoice, item);
            var returnAmount = Math.Round(origEffectivePrice * quantity, 2);
            // Net is new goods value minus credited value. E.g. 2 × 12.50 = 25.00 against 2 ×
            // 10.00 = 20.00 gives 5.00. A cheaper variant yields a negative net.
            var netAmount = grossValue - returnAmount;

            // The destination stock check is skipped when selling into negative stock is allowed;
            // the setting defaults to false.
            var negativeStockSetting = await _settingsService.GetSettingAsync<bool>(SettingsKeys.Invoice.AllowSaleDespiteNegativeStock, false);
            if (!negativeStockSetting && newVariant.Quantity < quantity)
                throw new InvalidOperationException(L.Returns.DestinationStockInsufficient);

            // Shared reference that ties both stock movements to the invoice number.
            var exchangeRef = $"EXC-{invoice.InvoiceNumber}";
            // May return null, in which case no stock is put back for the original variant.
            var originalVariant = await VariantStockHelper.GetByIdAsync(db, product, item.ProductVariantId.Value);
            var origLabel = VariantText.Join(item.VariantSizeName, item.VariantColorName);

            var returnRecord = new InvoiceReturn
            {
                InvoiceId = invoice.Id,
                InvoiceItemId = item.Id,
                ReturnDate = DateTime.UtcNow,
                Quantity = quantity,
                Amount = returnAmount,
                Reason = _localization.Get(L.Returns.ExchangeReason, origLabel, newVariant.DisplayName),
                UserId = userId,
                ProfitEffect = ReturnProfit.OfExchange(returnAmount, item.CostPrice * quantity, grossValue, VariantPricing.Cost(product, newVariant) * quantity)
            };
            db.InvoiceReturns.Add(returnRecord);

            // 1) Put the returned variant back (fully, including any discount overage).
            if (originalVariant != null)
                VariantStockHelper.AdjustQuantity(db, product, originalVariant, quantity, MovementType.Return,
                    _localization.Get(L.Returns.ExchangeReversalMovement, originalVariant.DisplayName), exchangeRef, userId);

            // 2) Hand out the new variant.
            var newVariantFresh = await VariantStockHelper.GetByIdAsync(db, product, newVariant.Id) ?? newVariant;
            // Takes the exchanged quantity out of the new variant, re-read through the helper when
            // possible and otherwise using the instance loaded above.
            VariantStockHelper.AdjustQuantity(db, product, newVariantFresh, -quantity, MovementType.Sale,
                _localization.Get(L.Returns.ExchangeOutMovement, newVariantFresh.DisplayName), exchangeRef, userId);

            // First save persists the return and stock changes, so returnRecord.Id is read only
            // after it for the edit record below.
            await db.SaveChangesAsync();

            await RecordEditAndAuditAsync(db, invoice, netAmount,
                _localization.Get(L.Returns.ExchangeAuditDescription, invoice.InvoiceNumber, origLabel, newVariant.DisplayName, quantity),
                userId, approvedByUserId, returnRecord.Id);

            // Second save stores the edit and audit rows, then the commit makes the whole exchange
            // durable at once.
            await db.SaveChangesAsync();
            await tx.CommitAsync();

            // Logged outside the transaction, so a failure here happens after the exchange is
            // already committed.
            await _auditService.LogAsync(
                AuditActionType.INVOICE_ITEM_EXCHANGED,
                L.Returns.ActionCategory,
                invoice.Id.ToString(),
                _localization.Get(L.Returns.ExchangeAuditLogMessage, invoice.InvoiceNumber, item.ProductName, origLabel, newVariant.DisplayName, quantity, netAmount));

            return new ExchangeItemResult(quantity, returnAmount, grossValue, netAmount);
        }
    }
}
