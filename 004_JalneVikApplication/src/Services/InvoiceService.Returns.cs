using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;

namespace JalneVik.Application.Services;

// Members of the newer IInvoiceService (order numbers, return, exchange), lifted from
// InvoiceService.NewerVersion onto the entities and services this copy (.Sales) uses.
public partial class InvoiceService
{
    private async Task<int> GetNextOrderNumberAsync(JalneVikDbContext v)
    {
        var (start, end) = ReportDays.Range(DateTime.Today, DateTime.Today);
        // Counts every invoice in the local day, voided and soft-deleted ones included, so a
        // deletion never frees a number: 7 invoices today give 8.
        return await v.Invoices.CountAsync(i => i.Date >= start && i.Date <= end) + 1;
    }

    public async Task<int> ReserveOrderNumberAsync()
    {
        await using var v = await _contextFactory.CreateDbContextAsync();
        // A number reserved today for an order not yet paid is not given again; the reservation is stored.
        var start = ReportDays.StartUtc(DateTime.Today);
        var reserved = await v.OrderNumberReservations.Where(r => r.ReservedAt >= start).MaxAsync(r => (int?)r.Number) ?? 0;
        var number = Math.Max(await GetNextOrderNumberAsync(v), reserved + 1);
        v.OrderNumberReservations.Add(new OrderNumberReservation { Number = number, ReservedAt = DateTime.UtcNow });
        await v.SaveChangesAsync();
        return number;
    }

    // Unit price after the invoice-level discount (extra charges excluded),
    // rounded to cents.
    private static decimal DiscountedUnitPrice(Invoice inv, InvoiceItem item)
    {
        var discountRatio = 1m;
        if (inv.SubTotal > 0)
        {
            // Extra charges are taken out before comparing with SubTotal, and the ratio is clamped
            // to 0..1. A SubTotal of 200 and a Total of 190 with 10 in charges give 0.9, so 12.50
            // becomes 11.25. A SubTotal of 0 keeps the ratio at 1.
            discountRatio = Math.Clamp((inv.Total - inv.ExtraChargeAmount) / inv.SubTotal, 0, 1);
        }
        return Math.Round(item.UnitPrice * discountRatio, 2);
    }

    private static async Task<(InvoiceItem orig, Invoice inv, decimal returnable)> LoadReturnSourceAsync(JalneVikDbContext v, int invoiceItemId)
    {
        var orig = await v.InvoiceItems.FirstOrDefaultAsync(i => i.Id == invoiceItemId)
            ?? throw new ArgumentException("Invoice item not found");
        var inv = await v.Invoices.FirstOrDefaultAsync(i => i.Id == orig.InvoiceId)
            ?? throw new ArgumentException("Invoice not found");
        var returned = await v.InvoiceReturns.Where(r => r.InvoiceItemId == invoiceItemId && !r.IsVoided)
            .SumAsync(r => (decimal?)r.Quantity) ?? 0;
        return (orig, inv, orig.Quantity - returned);
    }

    public async Task<ReturnableInfo?> GetReturnableInfoAsync(int invoiceItemId)
    {
        await using var v = await _contextFactory.CreateDbContextAsync();
        var (orig, inv, returnable) = await LoadReturnSourceAsync(v, invoiceItemId);
        return new ReturnableInfo
        {
            InvoiceItemId = orig.Id,
            ReturnableQuantity = returnable,
            UnitPrice = DiscountedUnitPrice(inv, orig),
        };
    }

    public async Task<ReturnItemResult> ReturnItemAsync(
        int invoiceItemId, decimal quantity, bool restock, string reason, int? cashDrawerSessionId)
    {
        var currentUser = _authService.CurrentUser
            ?? throw new UnauthorizedAccessException("User not logged in");
        if (!_authService.HasPermission(currentUser, PermissionKeys.PosReturn))
            throw new UnauthorizedAccessException("Permission denied: " + PermissionKeys.PosReturn);

        await using var v = await _contextFactory.CreateDbContextAsync();
        var (orig, inv, maxReturnable) = await LoadReturnSourceAsync(v, invoiceItemId);
        var absQty = Math.Abs(quantity);
        if (absQty > maxReturnable)
            return new ReturnItemResult { Success = false, ErrorMessage = $"{absQty}/{maxReturnable}" };

        var userId = currentUser.Id;
        var refundAmount = Math.Round(DiscountedUnitPrice(inv, orig) * absQty, 2);
        var ret = new InvoiceReturn
        {
            InvoiceId = inv.Id,
            InvoiceItemId = orig.Id,
            Quantity = absQty,
            Amount = refundAmount,
            ProfitEffect = Helpers.ReturnProfit.OfInvoiceLine(refundAmount, orig.CostPrice * absQty, restock),
            Reason = reason,
            UserId = userId,
            Restocked = restock,
        };
        v.InvoiceReturns.Add(ret);
        inv.ReturnedAmount += refundAmount;
        KeepPaidAmount(inv);

        var product = orig.ProductId.HasValue ? await v.Products.FindAsync(orig.ProductId.Value) : null;
        if (restock && product != null)
        {
            var oldBalance = product.Quantity;
            var quantityInBaseUnits = absQty * orig.ConversionFactor;
            if (!await MoveLooseWeightAsync(v, product, orig, quantityInBaseUnits))
                product.Quantity += quantityInBaseUnits;
            if (orig.ProductVariantId.HasValue && await v.ProductVariants.FindAsync(orig.ProductVariantId.Value) is { } variant)
                variant.Quantity += quantityInBaseUnits;
            v.StockMovements.Add(new StockMovement
            {
                ProductId = product.Id,
                ProductVariantId = orig.ProductVariantId,
                Type = MovementType.Return,
                Quantity = quantityInBaseUnits,
                BalanceBefore = oldBalance,
                BalanceAfter = product.Quantity,
                Reason = reason,
                UserId = userId,
                Reference = inv.InvoiceNumber
            });
        }

        // Only a sale that put its money in the drawer (not a card sale) pays its refund out of it.
        if (refundAmount > 0 && cashDrawerSessionId.HasValue && inv.PaymentType == PaymentType.Cash && inv.AffectsCashDrawer)
        {
            v.CashDrawerTransactions.Add(new CashDrawerTransaction
            {
                CashDrawerSessionId = cashDrawerSessionId.Value,
                Amount = -refundAmount,
                Type = CashDrawerTransactionType.Return,
                Reason = reason,
                UserId = userId.ToString(),
                UserName = _authService.CurrentUser?.FullName ?? "Unknown",
                InvoiceId = inv.Id,
                InvoiceReturn = ret
            });
        }

        await v.SaveChangesAsync();
        await SettleOnAccountAsync(v, inv);
        await _auditService.LogExplicitAsync(currentUser.Id, currentUser.FullName, AuditActionType.ItemReturned,
            entityName: "Invoice", entityId: inv.Id.ToString(),
            details: $"Returned from invoice {inv.InvoiceNumber} {orig.ProductName} x{absQty:G}: {refundAmount:F2}");
        return new ReturnItemResult
        {
            Success = true,
            RefundAmount = refundAmount,
            InvoiceId = inv.Id,
            StockRestocked = restock && product != null,
        };
    }

    // Loose weight of a sack (a weighed line of a breakable product) is not counted in sealed sacks:
    // it goes back into the sack opened last, in grams, as a void puts it back (undone, it comes out
    // of the newest opened sack). False for any other line.
    private async Task<bool> MoveLooseWeightAsync(JalneVikDbContext v, Product product, InvoiceItem item, decimal quantity)
    {
        if (!product.IsBreakableBulk || item.UnitType != UnitType.Weight) return false;
        var grams = Helpers.WeightUnit.Grams(quantity, await Helpers.WeightUnit.IsKilogramsAsync(_settingsService));
        var lastOpen = await v.OpenedProductItems
            .Where(o => o.ProductId == product.Id && (grams < 0 ? o.RemainingWeight > 0 : o.RemainingWeight < o.InitialWeight))
            .OrderByDescending(o => o.OpenedAt).FirstOrDefaultAsync();
        if (lastOpen != null) lastOpen.RemainingWeight += grams;
        else v.OpenedProductItems.Add(new OpenedProductItem { ProductId = product.Id, InitialWeight = grams, RemainingWeight = grams });
        return true;
    }

    // A paid invoice has paid what is left of it after its returns (Total 100 with 25 returned: 75).
    private static void KeepPaidAmount(Invoice inv)
    {
        if (inv.PaymentType != PaymentType.Debt) inv.PaidAmount = Math.Round(inv.Total - inv.ReturnedAmount, 2);
    }

    public async Task<ExchangeItemResult> ExchangeItemAsync(
        int invoiceItemId, int newVariantId, decimal quantity, int? cashDrawerSessionId)
    {
        // Step 1: Return
        var returnResult = await ReturnItemAsync(invoiceItemId, quantity, true, $"Exchange #{invoiceItemId}", cashDrawerSessionId);
        if (!returnResult.Success)
            return new ExchangeItemResult { OriginalItemReturned = returnResult };

        // Step 2: the new variant leaves stock
        await using var v = await _contextFactory.CreateDbContextAsync();
        var variant = await v.ProductVariants.Include(pv => pv.Product).FirstOrDefaultAsync(pv => pv.Id == newVariantId)
            ?? throw new ArgumentException("Variant not found");
        var ret = await v.InvoiceReturns.Where(r => r.InvoiceItemId == invoiceItemId).OrderByDescending(r => r.Id).FirstAsync();
        var price = variant.RetailPrice ?? variant.Product.RetailPrice;
        ret.ExchangeVariantId = newVariantId;
        ret.ExchangeAmount = price * quantity;
        // The replacement's profit joins the returned item's effect (ReturnProfit.OfExchange).
        ret.ProfitEffect = Math.Round(ret.ProfitEffect + ret.ExchangeAmount - VariantPricing.Cost(variant.Product, variant) * quantity, 2);
        variant.Quantity -= quantity;
        variant.Product.Quantity -= quantity;
        // The replacement is paid into the drawer as the refund was paid out of it, so the drawer
        // holds the difference; the invoice takes it back off its returned amount, so an
        // on-account invoice owes it.
        var inv = await v.Invoices.FindAsync(returnResult.InvoiceId);
        inv!.ReturnedAmount -= ret.ExchangeAmount;
        KeepPaidAmount(inv);
        if (ret.ExchangeAmount > 0 && cashDrawerSessionId.HasValue && inv.PaymentType == PaymentType.Cash && inv.AffectsCashDrawer)
            v.CashDrawerTransactions.Add(DrawerEntry(cashDrawerSessionId.Value, ret.ExchangeAmount, ret.Reason, inv.Id, ret));
        await v.SaveChangesAsync();
        await SettleOnAccountAsync(v, inv);

        return new ExchangeItemResult
        {
            OriginalItemReturned = returnResult,
            InvoiceId = returnResult.InvoiceId,
            NewStockPrice = price,
            NewBaseUnitName = variant.Product.BaseUnitName ?? "",
            NewStockUnitFactor = 1,
            QuantityChange = quantity,
        };
    }

    // An on-account invoice owes Total - ReturnedAmount: the customer's ledger is settled again
    // once the returned amount has changed (no drawer money moves for it).
    private static async Task SettleOnAccountAsync(JalneVikDbContext v, Invoice inv)
    {
        if (inv.PaymentType != PaymentType.Debt || !inv.CustomerId.HasValue) return;
        await CustomerLedger.SettleAsync(v, inv.CustomerId.Value);
        await v.SaveChangesAsync();
    }

    // Money in (positive) or out (negative) of the drawer for a return's exchange or undo.
    private CashDrawerTransaction DrawerEntry(int sessionId, decimal amount, string? reason, int invoiceId, InvoiceReturn ret) => new()
    {
        CashDrawerSessionId = sessionId,
        Amount = amount,
        Type = amount < 0 ? CashDrawerTransactionType.ManualOut : CashDrawerTransactionType.ManualIn,
        Reason = reason,
        UserId = (_authService.CurrentUser?.Id ?? ret.UserId).ToString(),
        UserName = _authService.CurrentUser?.FullName ?? "Unknown",
        InvoiceId = invoiceId,
        InvoiceReturn = ret
    };

    /// <summary>
    /// Undoes one return or exchange: the stock goes back as it was before the return, the return
    /// is voided and the money moves back through the drawer.
    /// </summary>
    public async Task<UndoReturnResult> UndoReturnAsync(int invoiceReturnId, int? cashDrawerSessionId)
    {
        var currentUser = _authService.CurrentUser
            ?? throw new UnauthorizedAccessException("User not logged in");
        if (!_authService.HasPermission(currentUser, PermissionKeys.PosReturn))
            throw new UnauthorizedAccessException("Permission denied: " + PermissionKeys.PosReturn);

        await using var v = await _contextFactory.CreateDbContextAsync();
        await using var transaction = await v.Database.BeginTransactionAsync();
        var ret = await v.InvoiceReturns.FirstOrDefaultAsync(r => r.Id == invoiceReturnId)
            ?? throw new ArgumentException("InvoiceReturn not found.");
        var inv = await v.Invoices.FirstAsync(i => i.Id == ret.InvoiceId);
        var item = await v.InvoiceItems.FirstAsync(i => i.Id == ret.InvoiceItemId);
        if (ret.IsVoided)
            throw new InvalidOperationException("This return has already been undone.");
        if (inv.IsDeleted || inv.Status == InvoiceStatus.Cancelled)
            throw new InvalidOperationException("Cannot modify a cancelled or deleted invoice.");

        var isExchange = ret.ExchangeVariantId.HasValue;
        var reference = inv.InvoiceNumber;
        // An exchange gives the replacement back to stock; the returned item leaves stock again
        // wherever the return had put it back.
        if (isExchange)
        {
            var variant = await v.ProductVariants.Include(pv => pv.Product).FirstAsync(pv => pv.Id == ret.ExchangeVariantId);
            variant.Quantity += ret.Quantity;
            variant.Product.Quantity += ret.Quantity;
        }
        var product = item.ProductId.HasValue ? await v.Products.FindAsync(item.ProductId.Value) : null;
        if (ret.Restocked == true && product != null)
        {
            var oldBalance = product.Quantity;
            var quantityInBaseUnits = ret.Quantity * item.ConversionFactor;
            if (!await MoveLooseWeightAsync(v, product, item, -quantityInBaseUnits))
                product.Quantity -= quantityInBaseUnits;
            if (item.ProductVariantId.HasValue && await v.ProductVariants.FindAsync(item.ProductVariantId.Value) is { } variant)
                variant.Quantity -= quantityInBaseUnits;
            v.StockMovements.Add(new StockMovement
            {
                ProductId = product.Id,
                ProductVariantId = item.ProductVariantId,
                Type = MovementType.Sale,
                Quantity = -quantityInBaseUnits,
                BalanceBefore = oldBalance,
                BalanceAfter = product.Quantity,
                Reason = $"Undo return #{ret.Id}",
                UserId = currentUser.Id,
                Reference = reference
            });
        }

        ret.IsVoided = true;
        ret.VoidedAt = DateTime.UtcNow;
        ret.VoidedByUserId = currentUser.Id;
        inv.ReturnedAmount -= ret.Amount - ret.ExchangeAmount;
        KeepPaidAmount(inv);

        // For an exchange the sign flips: with ExchangeAmount 120 and Amount 100 the result is
        // -(120 - 100) = -20 (paid back out), while a plain return of 100 gives 100 (paid back in).
        var moneyRefunded = isExchange ? -(ret.ExchangeAmount - ret.Amount) : ret.Amount;
        if (moneyRefunded != 0 && cashDrawerSessionId.HasValue && inv.PaymentType == PaymentType.Cash && inv.AffectsCashDrawer)
            v.CashDrawerTransactions.Add(DrawerEntry(cashDrawerSessionId.Value, moneyRefunded,
                $"Undo return #{ret.Id} {reference} {item.ProductName} x{ret.Quantity:G}", inv.Id, ret));

        await v.SaveChangesAsync();
        await SettleOnAccountAsync(v, inv);
        await transaction.CommitAsync();

        // The audit entry comes after the commit, so a failure here does not undo the reversal.
        await _auditService.LogExplicitAsync(currentUser.Id, currentUser.FullName, AuditActionType.InvoiceReturnUndone,
            entityName: "Invoice", entityId: inv.Id.ToString(),
            details: $"Reversed return from invoice {reference} for {item.ProductName} x{ret.Quantity:G}: {moneyRefunded:F2}");

        return new UndoReturnResult(ret.Quantity, moneyRefunded);
    }

    /// <summary>
    /// An invoice's returns as lines plus totals; voided returns are listed but count for nothing.
    /// </summary>
    public async Task<InvoiceReturnsInfo> GetInvoiceReturnsAsync(int invoiceId)
    {
        await using var v = await _contextFactory.CreateDbContextAsync();
        var inv = await v.Invoices.AsNoTracking().Include(i => i.Items)
            .FirstOrDefaultAsync(i => i.Id == invoiceId) ?? throw new ArgumentException("Invoice not found.");
        var returns = await v.InvoiceReturns.AsNoTracking().Where(r => r.InvoiceId == invoiceId)
            .OrderBy(r => r.ReturnDate).ThenBy(r => r.Id).ToListAsync();
        var userIds = returns.Select(r => r.UserId).Concat(returns.Where(r => r.VoidedByUserId.HasValue).Select(r => r.VoidedByUserId!.Value)).Distinct().ToList();
        var userNames = await v.Users.AsNoTracking().Where(u => userIds.Contains(u.Id)).ToDictionaryAsync(u => u.Id, u => u.FullName);
        var variantIds = returns.Where(r => r.ExchangeVariantId.HasValue).Select(r => r.ExchangeVariantId!.Value).ToList();
        var variants = await v.ProductVariants.AsNoTracking().Include(pv => pv.Product).Include(pv => pv.Size).Include(pv => pv.Color)
            .Where(pv => variantIds.Contains(pv.Id)).ToDictionaryAsync(pv => pv.Id);
        var items = inv.Items.ToDictionary(i => i.Id);
        var canUndo = !inv.IsDeleted && inv.Status != InvoiceStatus.Cancelled;

        var profit = inv.Profit + returns.Where(r => !r.IsVoided).Sum(r => r.ProfitEffect);
        var user = _authService.CurrentUser;
        return new InvoiceReturnsInfo(
            inv.Total,
            inv.ReturnedAmount,
            Math.Round(inv.Total - inv.ReturnedAmount, 2),
            // Profit is reported as 0 unless the signed-in user may see profits.
            user is not null && _authService.HasPermission(user, PermissionKeys.ReportsProfits) ? Math.Round(profit, 2) : 0,
            returns.Select(r =>
            {
                var item = items.GetValueOrDefault(r.InvoiceItemId);
                var exchanged = r.ExchangeVariantId.HasValue ? variants.GetValueOrDefault(r.ExchangeVariantId.Value) : null;
                return new InvoiceReturnLine(
                    r.Id, r.InvoiceItemId, item?.ProductName ?? "",
                    VariantText.Join(item?.VariantSizeName, item?.VariantColorName),
                    r.ReturnDate, r.Quantity, r.Amount,
                    r.Restocked == false, r.ExchangeVariantId.HasValue,
                    exchanged == null ? null : $"{exchanged.Product.Name} {exchanged.DisplayName}".Trim(),
                    userNames.GetValueOrDefault(r.UserId), r.IsVoided, r.VoidedAt,
                    r.VoidedByUserId.HasValue ? userNames.GetValueOrDefault(r.VoidedByUserId.Value) : null,
                    canUndo && !r.IsVoided);
            }).ToList());
    }
}
