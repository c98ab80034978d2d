/*
 * Exchanges part of a sold invoice line for another active variant of the same product inside one
 * database transaction. It checks the caller and the quantities, prices the replacement on the
 * line's price class and compares that with the prorated amount originally charged. It then
 * records an InvoiceReturn, creates a return stock movement for the old variant when it still
 * exists and a sale movement for the new one, and books the difference through RecordReturnAsync.
 * An audit entry is written only after the commit.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Common.Constants;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Validation;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    /// <summary>
    /// Exchanges part of an invoice line for another variant of the same product.
    /// The return is recorded, the returned variant is restocked when it still
    /// exists, the replacement leaves stock through a sale movement and the price
    /// difference is booked against the invoice, all in one database transaction.
    /// </summary>
    /// <returns>The exchanged quantity with the returned, replacement and difference amounts.</returns>
    public async Task<ExchangeItemResult> ExchangeItemAsync(
        int invoiceItemId,
        decimal quantity,
        int newProductVariantId,
        int? paymentSourceId)
    {
        var user = authService.CurrentUser
            ?? throw new UnauthorizedAccessException(localizer.Get(T.NotAuthenticated));
        // The permission check runs before any database context is opened, so unauthorized calls
        // touch no data.
        if (!authService.HasPermission(user, PermissionKeys.EntrySalesAdd))
            throw UserErrors.WithText<UnauthorizedAccessException>(new UnauthorizedAccessException(UserMessages.UnauthorizedEntitySaleAdd), UE.Unauthorized);
        var userId = user.Id;

        // Both are disposed on exit. Any exception before CommitAsync leaves the transaction
        // uncommitted, so no partial exchange is kept.
        using var db = await contextFactory.CreateDbContextAsync();
        using var transaction = await db.Database.BeginTransactionAsync();

        var (invoiceItem, invoice, alreadyReturned) = await GetProductStockChangeAsync(db, invoiceItemId);

        // A product-less line has no stock to exchange.
        if (invoiceItem.ProductVariantId is null)
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException(UserMessages.ExchangeItemProductlessLine), UE.ExchangeItemProductlessLine);

        // Only what is still unreturned can be exchanged; for example, 5 sold with 2 already
        // returned leaves 3.
        var returnableQuantity = invoiceItem.Quantity - alreadyReturned;
        // Quantity must be positive and whole within 0.0001, so 2.00005 passes while 2.5 and 0 are
        // rejected.
        if (quantity <= 0 || Math.Abs(quantity - Math.Round(quantity)) > 0.0001m)
            throw UserErrors.WithText<ArgumentException>(new ArgumentException(UserMessages.ExchangeInvalidQuantity), UE.ExchangeInvalidQuantity);
        if (quantity > returnableQuantity)
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException(UserMessages.ExchangeQuantityExceedsReturnable), UE.ExchangeQuantityExceedsReturnable);
        if (newProductVariantId == invoiceItem.ProductVariantId.Value)
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException(UserMessages.ExchangeSameVariant), UE.ExchangeSameVariant);

        var product = await db.Products
            .Include(p => p.Promotions)
            .FirstOrDefaultAsync(p => p.Id == invoiceItem.ProductId)
            ?? throw UserErrors.WithText<ArgumentException>(new ArgumentException(UserMessages.EntryProductInvalid), UE.EntryProductInvalid);

        // The replacement follows the returned line's price class so the two
        // sides of the exchange compare like for like.
        var newVariant = await db.ProductVariants.Include(v => v.Size).Include(v => v.Size2).Include(v => v.Size3).Include(v => v.Color)
            .FirstOrDefaultAsync(v => v.Id == newProductVariantId && v.ProductId == product.Id && !v.IsDeleted && v.IsActive)
            ?? throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException(UserMessages.ExchangeVariantInvalid), UE.ExchangeVariantInvalid);

        // Wholesale pricing is used only when the line was sold wholesale and the new variant has
        // a positive list wholesale price; otherwise retail applies.
        var wholesale = invoiceItem.PriceType == PriceType.Wholesale
                        && VariantPricing.ListWholesale(product, newVariant) > 0;
        var newUnitPrice = wholesale
            ? VariantPricing.EffectiveWholesale(product, newVariant)
            : VariantPricing.EffectiveRetail(product, newVariant);
        // returnedValue is the replacement's value, while returnedUnitCost is the prorated amount
        // charged for the returned units. For example, a unit price of 12.50 and a prorated 10.335
        // at quantity 2 give 25.00 and 20.67, so priceDifference is 4.33. A positive difference
        // means the replacement is worth more.
        var returnedValue = Math.Round(newUnitPrice * quantity, 2);
        var originFactor = GetProrataUnitPrice(invoice, invoiceItem);
        decimal returnedUnitCost = Math.Round(originFactor * quantity, 2);
        var priceDifference = returnedValue - returnedUnitCost;

        bool allowNegativeStock = await settingsService.GetSettingAsync(SettingKeys.AllowNegativeStock, false);
        if (!allowNegativeStock && newVariant.Quantity < quantity)
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException(UserMessages.ExchangeInsufficientReplacementStock), UE.ExchangeInsufficientReplacementStock);
        var reference = UserMessages.ExchangeAllStockReference + invoice.InvoiceNumber;

        // A null result means the old variant is gone. No restock movement is made, and the return
        // records Restocked as false.
        var oldVariant = await StockHelper.GetVariantQuantity(db, product, invoiceItem.ProductVariantId.Value);
        var returnedDisplayName = VariantText.Join(invoiceItem.VariantSizeName, invoiceItem.VariantColorName);

        // Amount holds the prorated value and ExchangeAmount holds the replacement value.
        // ProfitEffect compares them against the line's cost price and the new variant's cost for
        // the same quantity.
        var invoiceReturn = new InvoiceReturn
        {
            InvoiceId = invoice.Id,
            InvoiceItemId = invoiceItem.Id,
            ReturnDate = DateTime.UtcNow,
            Quantity = quantity,
            Amount = returnedUnitCost,
            Reason = UserMessages.ExchangeStockReturnReason + returnedDisplayName + UserMessages.ExchangeWith + newVariant.DisplayName,
            UserId = userId,
            Restocked = oldVariant is not null,
            ExchangeVariantId = newVariant.Id,
            ExchangeAmount = returnedValue,
            ProfitEffect = ReturnProfit.OfExchange(
                returnedUnitCost, invoiceItem.CostPrice * quantity, returnedValue,
                VariantPricing.Cost(product, newVariant) * quantity)
        };
        db.InvoiceReturns.Add(invoiceReturn);

        if (oldVariant is not null)
        {
            // The positive quantity puts the returned units back under the shared exchange
            // reference.
            StockHelper.CreateMovement(db, product, oldVariant, quantity,
                MovementType.Return, UserMessages.ExchangeRestockedPrefix + oldVariant.DisplayName + UserMessages.ExchangeItemSuffix, reference, userId);
        }

        // The variant is read again through the stock helper. newVariant is the fallback when that
        // returns null.
        var freshVariant = await StockHelper.GetVariantQuantity(db, product, newVariant.Id) ?? newVariant;
        // The negative quantity takes the replacement out of stock as a sale.
        StockHelper.CreateMovement(db, product, freshVariant, -quantity,
            MovementType.Sale, UserMessages.ExchangeIssuedPrefix + freshVariant.DisplayName + UserMessages.ExchangeItemSuffix, reference, userId);

        // This save assigns invoiceReturn.Id, which RecordReturnAsync needs to link the booked
        // difference to the return.
        await db.SaveChangesAsync();

        await RecordReturnAsync(db, invoice, priceDifference,
            UserMessages.ExchangeCashInvoicePrefix + invoice.InvoiceNumber + UserMessages.ExchangeItemProductSep + returnedDisplayName + UserMessages.ExchangeWith + newVariant.DisplayName + UserMessages.ExchangeItemQuantitySuffix + quantity.ToString(CashText.QuantityDecimals), userId,
            paymentSourceId, invoiceReturn.Id, false);
        await db.SaveChangesAsync();

        // The audit call comes after the commit, so an audit failure cannot roll back the
        // exchange.
        await transaction.CommitAsync();

        await auditService.LogAsync(
            AuditActionType.SaleCreated,
            AuditEntityType.Invoice,
            invoice.Id.ToString(),
            UserMessages.ExchangeItemAuditBody + invoice.InvoiceNumber + UserMessages.ExchangeItemProductSep + invoiceItem.ProductName + UserMessages.ExchangeItemReplacement + returnedDisplayName + UserMessages.ExchangeWith + newVariant.DisplayName + UserMessages.ExchangeItemQuantitySuffix + quantity.ToString(CashText.QuantityDecimals) + UserMessages.ExchangeItemAuditDifference + priceDifference.ToString(CashText.QuantityDecimals));

        // The result carries the quantity, the prorated amount, the replacement value and their
        // difference.
        return new ExchangeItemResult(quantity, returnedUnitCost, returnedValue, priceDifference);
    }
}
