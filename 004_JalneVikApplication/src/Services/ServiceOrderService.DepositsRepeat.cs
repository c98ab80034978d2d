using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    // Upper bounds for a single order line (service or material) and for a whole order.
    public const decimal MaxLineQuantity = 100_000m;
    /// <summary>
    /// Unit prices above this are clamped to it when an order is finished.
    /// </summary>
    public const decimal MaxLinePrice = 10_000_000m;
    public const decimal MaxLineTotal = 100_000_000m;
    public const decimal MaxOrderTotal = 1_000_000_000m;

    /// <summary>
    /// Reopens a service order after its only linked invoice has been cancelled.
    /// The order is walked back to InProgress, an auto message explains why and
    /// an audit row records the reason. Orders that still have another active
    /// invoice are left untouched.
    /// </summary>
    public static async Task ReopenAfterInvoiceCancelledAsync(
        JalneVikDbContext context,
        Invoice invoice,
        int userId,
        string userName,
        string reason,
        int? sessionId,
        bool drawerEnabled,
        bool deleted,
        bool drawerShared = false)
    {
        if (invoice.ServiceOrderId == null) return;
        var order = await context.ServiceOrders
            .FirstOrDefaultAsync(o => o.Id == invoice.ServiceOrderId.Value);
        if (order == null) return;
        // Only invoiced or paid-locked orders are reopened; any other status returns without
        // changes.
        if (order.Status != ServiceOrderStatus.PaidLocked
            && order.Status != ServiceOrderStatus.Invoiced
            && order.Status != ServiceOrderStatus.InvoicedAwaitingTicket
            && order.Status != ServiceOrderStatus.InvoicedFiscalError)
            return;
        // Skip when other un-cancelled invoices still link to this order  -
        // reopening here would strand a real paid order.
        var anyActive = await context.Invoices
            .AnyAsync(i => i.ServiceOrderId == order.Id
                           && i.OperationType != InvoiceOperationType.Error
                           && i.OperationType != InvoiceOperationType.Canceled);
        // Error and Canceled invoices do not count as active, so only they can trigger a reopen.
        if (anyActive) return;

        // Revert status first so the audit message lands on a non-locked order.
        var wasPartial = order.PartialFiscalSuccess;
        // The flag is read before it is cleared, because the extra note below depends on it.
        order.PartialFiscalSuccess = false;
        order.SavedWithoutFiscal = false;
        order.FiscalNotSupportedReason = null;
        order.Status = ServiceOrderStatus.InProgress;
        // This save commits the reopen on its own, so it stays even if the audit save below fails.
        await context.SaveChangesAsync();

        var note = wasPartial
            ? $"\nPastaba: Visi pajamų čekiai nepavyko, serviso dalis buvo išsaugota be fiskalinio čeko (nefikalinis). Jei norite, naudokite 'Paruošti naujam bandymui' norėdami sukurti naują sąskaitą su teisingu PVM deriniu."
            : "";
        await MessageService.CreateAutoMessageAsync(order, AutoMessageType.GeneratedInvoice,
            $"Sąskaita {invoice.NumberPrefix}{invoice.Number} anuliuota — užsakymas atidarytas atgal (kasa atsiskaitė kitu būdu).{note}", userName);

        // Audit row: records the auto-reopen together with the user-supplied reason.
        try
        {
            context.EventLogs.Add(new EventLog
            {
                EventDate = DateTime.UtcNow,
                UserId = userId,
                UserName = userName,
                SessionId = sessionId,
                EventType = "INVOICE_CANCEL_REOPEN",
                Target = $"{invoice.NumberPrefix}{invoice.Number}",
                Details = System.Text.Json.JsonSerializer.Serialize(new
                {
                    operation = "INVOICE_CANCEL_REOPEN",
                    orderId = order.Id,
                    orderNumber = order.OrderNumber,
                    invoiceId = invoice.Id,
                    invoiceNumber = $"{invoice.NumberPrefix}{invoice.Number}",
                    cashDrawerOpen = drawerEnabled,
                    deleted,
                    never_fiscalized = false,
                    reason = string.IsNullOrWhiteSpace(reason) ? null : reason.Trim(),
                    drawer_shared = drawerShared,
                }),
            });
            // Separate save, so a failed audit write never undoes the status change committed
            // above.
            await context.SaveChangesAsync();
        }
        catch { /* audit failure must not roll back the cancellation + reopen */ }
    }

    /// <summary>
    /// Computes the factor by which the service (labor) base is scaled for a
    /// given discount amount and scope. Returns a value in [0, 1]: 1 = no
    /// discount reaches the service lines. PartsFirst lets the parts absorb the
    /// discount first and only the excess lands on the service lines;
    /// ServiceOnly puts the whole discount on the service lines, capped at their
    /// total. Proportional returns <c>(order.Total - discount) / order.Total</c>.
    /// </summary>
    internal static decimal ComputeEffectiveMaterialDiscountFactor(ServiceOrder order, decimal discount, DiscountScope scope)
    {
        // A zero or negative discount never scales anything.
        if (discount <= 0m) return 1m;
        if (scope == DiscountScope.Proportional)
        {
            // Zero or negative total leaves labour unscaled and avoids dividing by zero.
            if (order.Total <= 0m) return 1m;
            // Example: total 200, discount 50 gives 0.75. A discount above the total clamps to 0
            // rather than going negative.
            return Math.Max(0m, (order.Total - discount) / order.Total);
        }
        // Parts base is product lines' LineTotal plus every line's materials, each rounded to
        // cents before summing.
        var materialBase = order.Lines
            .Where(l => l.ProductId.HasValue)
            .Sum(l => l.LineTotal)
            + order.Lines
            .SelectMany(l => l.Materials)
            .Sum(m => Math.Round(m.Quantity * m.UnitPrice, 2));
        var laborBase = order.Lines
            .Where(l => !l.ProductId.HasValue)
            .Sum(l => l.LineTotal);
        // With no labour lines nothing can be discounted there, and this guard also prevents
        // division by zero.
        if (laborBase <= 0m) return 1m;
        // Both scopes cap the labour share at laborBase. Example: labour 120, parts 80, discount
        // 100. PartsFirst puts 80 on parts and 20 on labour, giving 1 - 20/120 ≈ 0.833.
        // ServiceOnly puts all 100 on labour, giving 1 - 100/120 ≈ 0.167.
        var laborDiscount = scope == DiscountScope.ServiceOnly
            ? Math.Min(discount, laborBase)
            : Math.Min(Math.Max(0m, discount - materialBase), laborBase);
        return 1m - laborDiscount / laborBase;
    }

    private static async Task ProcessProductMaterialsAsync(JalneVikDbContext context, ServiceOrder order, decimal discount = 0m, DiscountScope discountScope = DiscountScope.PartsFirst)
    {
        // Deducts the product materials from stock when the order is invoiced.
        // The part of the order discount that lands on the materials scales each
        // material's unit price, so the stock OUT value matches what the customer paid.
        var laborBase = order.Lines
            .Where(l => !l.ProductId.HasValue)
            .Sum(GetEffectiveLineTotal);
        // Only materials hanging on product lines count here; materials on service lines are
        // neither priced nor deducted.
        var materialBase = order.Lines
            .Where(l => l.ProductId.HasValue)
            .Sum(l => l.Materials.Sum(m => Math.Round(m.Quantity * m.UnitPrice, 2)));

        // In the default arm the discount first uses up the labour base and only the excess
        // reaches materials, capped at materialBase.
        var materialDiscount = discountScope switch
        {
            DiscountScope.ServiceOnly => 0m,
            _ => Math.Min(Math.Max(0m, discount - laborBase), materialBase), // PartsFirst + Proportional
        };
        // Example: labour 120, materials 80, discount 150. The excess is 30, so the factor is 1 -
        // 30/80 = 0.625, and a unit price of 10.00 is booked out at 6.25. Clamped at 0 and forced
        // to 1 when there are no materials, so the division is never by zero.
        var factor = materialBase > 0
            ? Math.Max(0m, 1m - materialDiscount / materialBase)
            : 1m;
        foreach (var line in order.Lines.Where(l => l.ProductId.HasValue))
        {
            var items = new List<(int ProductId, decimal Quantity, decimal UnitPrice)>();
            // Materials with zero or negative quantity are skipped, and each unit price is rounded
            // to cents after scaling.
            foreach (var mat in line.Materials.Where(m => m.Quantity > 0))
                items.Add((mat.ProductId, mat.Quantity, Math.Round(mat.UnitPrice * factor, 2)));

            // One stock OUT transaction per product line, and none for a line whose materials were
            // all skipped.
            if (items.Count > 0)
            {
                await StockTransactionService.CreateServiceOutTransactionAsync(
                    context, items, order.Id, order.OrderNumber, order.Customer?.Name);
            }
        }

        await context.SaveChangesAsync();
    }

    public async Task<ServiceOrder> FinishOrderAsync(FinishOrderRequest request, int? userId = null, string? userName = null)
    {
        await using var context = new JalneVikDbContext();

        var order = await context.ServiceOrders
            .Include(o => o.Customer)
            .Include(o => o.Lines).ThenInclude(l => l.Materials)
            .FirstOrDefaultAsync(o => o.Id == request.OrderId);

        if (order == null) throw new InvalidOperationException("Užsakymas nerastas.");
        // Only InProgress or AwaitingDecision orders can be finished; any other status throws.
        if (order.Status != ServiceOrderStatus.InProgress && order.Status != ServiceOrderStatus.AwaitingDecision)
            throw new InvalidOperationException("Tik vykdomi arba laukiantys sprendimo užsakymai gali būti užbaigti.");

        // Assign to service item line(s). Prefer per-line override on the request;
        // fall back to the order-level ServiceItemId for backwards compat with existing callers.
        var hasOverride = request.Lines != null && request.Lines.Count > 0;
        // Without per-line overrides the order-level item goes only to the first line.
        if (!hasOverride && order.ServiceItemId.HasValue && order.Lines.Count > 0)
        {
            order.Lines[0].ServiceItemId = order.ServiceItemId;
        }
        // Inline discount for legacy callers that still pass DiscountAmount. The amount is money:
        // it becomes the first line's percent of that line's value, at most 100 (20 off a line of
        // 80 is 25 percent).
        if (request.DiscountAmount.HasValue && request.DiscountAmount.Value > 0)
        {
            const decimal max = 999_999_999.99m;
            var d = Math.Round(Math.Min(Math.Max(request.DiscountAmount.Value, 0m), max), 2);
            var gross = order.Lines.Count > 0 ? order.Lines[0].Quantity * order.Lines[0].UnitPrice : 0m;
            if (gross > 0) order.Lines[0].DiscountPercent = Math.Min(d / gross * 100m, 100m);
        }

        // Stage 1: apply all BuildFinishedAsync calls to the attached entity
        // graph. Validation failures (invalid part, insufficient stock, bad
        // PricingMode) throw here before we touch the DB.
        var labelUrls = new List<string>();
        foreach (var line in order.Lines)
        {
            // Overrides are matched by LineId. A line with no matching entry takes the else branch
            // even when other lines have overrides.
            var override_ = hasOverride
                ? request.Lines!.FirstOrDefault(o => o.LineId == line.Id)
                : null;

            int? svcId;
            string? svcName;
            string? svcCode;
            int svcQty;
            decimal svcPrice;
            bool sfFlag;

            if (override_ != null)
            {
                // Without a request item the larger of the two stored ids is used; when both are
                // missing the 0 becomes null below.
                svcId = override_.ServiceItemId ?? Math.Max(line.ServiceItemId ?? 0, line.ExternalServiceItemId ?? 0);
                svcId = svcId == 0 ? null : svcId;
                var resolvedName = override_.ServiceItemName ?? line.Name;
                // Fallback chain: typed name in dialog -> existing line.Name ->
                // localized placeholder so downstream consumers always see a
                // non-empty label.
                svcName = string.IsNullOrWhiteSpace(resolvedName) ? "Nenumatytas aptarnavimas" : resolvedName;
                // The request code wins; without one the line keeps its existing external code.
                svcCode = override_.ServiceCode ?? line.ExternalServiceCode;
                svcQty = override_.Quantity ?? line.Quantity;
                // Prices above MaxLinePrice are clamped, not rejected; there is no lower bound
                // here.
                svcPrice = Math.Min(override_.Price ?? line.UnitPrice, MaxLinePrice);
                sfFlag = override_.SellAndFit;
            }
            else
            {
                svcId = order.ServiceItemId;
                // Without an order-level service item the line name is ignored and the placeholder
                // name is used.
                var fallbackName = svcId.HasValue ? line.Name : null;
                svcName = string.IsNullOrWhiteSpace(fallbackName) ? "Nenumatytas aptarnavimas" : fallbackName;
                svcCode = null;
                svcQty = line.Quantity;
                svcPrice = Math.Min(line.UnitPrice, MaxLinePrice);
                sfFlag = line.SellAndFit;
            }

            // Payment assignment per line
            line.PreferredBankId = override_?.PreferredBankId ?? line.PreferredBankId;
            line.PreferredRegisterId = override_?.PreferredRegisterId ?? line.PreferredRegisterId;

            // Per-line overrides passed alongside so BuildFinishedAsync writes
            // directly onto the ServiceOrderLine during staging.
            var resolvedKind = override_?.MaterialKindSource
                ?? (line.MaterialKindSource == ServiceOrderLine.KindSources.Task ? ServiceOrderLine.KindSources.Task : null);
            var resolvedComment = override_?.ServiceComment ?? line.ServiceComment;

            await ReceivingFlow.BuildFinishedAsync(context, line, svcId, svcName, svcCode, svcQty, svcPrice, sfFlag, userId,
                showClientMessage: override_?.ShowClientMessage,
                serviceKind: override_?.ServiceKind ?? line.ServiceKind,
                materialKind: override_?.MaterialKind ?? line.MaterialKind,
                materialKindSource: resolvedKind,
                serviceComment: resolvedComment);

            if (hasOverride)
            {
                // Request values are reapplied after BuildFinishedAsync, so they win over whatever
                // it wrote onto the line.
                line.ServiceComment = override_?.ServiceComment ?? line.ServiceComment;
                if (override_?.ShowClientMessage.HasValue == true)
                    line.ShowClientMessage = override_.ShowClientMessage!.Value;
                if (override_?.ServiceKind.HasValue == true) line.ServiceKind = override_.ServiceKind;
                if (override_?.MaterialKind.HasValue == true) line.MaterialKind = override_.MaterialKind;
                // MaterialKindSource is deliberately left as BuildFinishedAsync set it.

                // Stage per-line printer label. Actual printing happens after
                // SaveChangesAsync.
                labelUrls.Add($"/api/serviceorders/{order.Id}/barcode");
            }
        }

        await MessageService.CreateAutoMessageAsync(order, AutoMessageType.ServiceDone, userName: userName);
        await EmailIntegrationService.TryTriggerHookAsync(userId, userName, EmailHookType.Finish, order);

        // Single commit for every staged line, the messages and the status changes; a throw before
        // it saves nothing.
        await context.SaveChangesAsync();

        // Printing happens here  -  after the DB has committed. A printer failure
        // is logged inside PrintBarcodeDotNetPrintingAsync but does NOT roll back
        // the completion.
        foreach (var url in labelUrls)
        {
            // Each label prints independently, so one failure does not stop the rest.
            try { await PrintBarcodeDotNetPrintingAsync(url, userId); }
            catch { /* already logged inside PrintBarcodeDotNetPrintingAsync */ }
        }

        return order;
    }

    /// <summary>
    /// Returns the order's unassigned cash deposits to the customer.
    /// </summary>
    public async Task<ServiceOrder> RefundDepositsAsync(int orderId, string? note = null, int? userId = null, string? userName = null)
    {
        await using var context = new JalneVikDbContext();
        var order = await context.ServiceOrders.FindAsync(orderId)
            ?? throw new InvalidOperationException("Užsakymas nerastas.");
        return await RefundDepositsAsync(context, order, note, userId, userName);
    }

    /// <summary>
    /// Adds an unassigned cash deposit to the order. The deposit inherits its
    /// routing (accounts, cash register, VAT snapshot) from the most recent
    /// payment row of the order.
    /// </summary>
    public async Task<ServiceOrder> AddDepositAsync(int orderId, decimal amount, string? note = null, int? userId = null, string? userName = null)
    {
        // Valid amounts are above 0 and at most 999,999,999.99.
        if (amount <= 0)
            throw new InvalidOperationException("Indelis turi būti daugiau nei 0.");
        if (amount > 999_999_999.99m)
            throw new InvalidOperationException("Indelis per didelis.");

        await using var context = new JalneVikDbContext();

        var order = await context.ServiceOrders.FindAsync(orderId)
            ?? throw new InvalidOperationException("Užsakymas nerastas.");

        // The payment number is taken before the new row is added to the context.
        var paymentNumber = ComputeNextPaymentNumber(context, order);
        // Account / cash register values are copied off the most recent
        // payment row so the new deposit inherits the same routing.
        var newDeposit = new ServiceOrderPayment
        {
            ServiceOrderId = order.Id,
            PaymentId = order.PaymentId,
            NumberOfInvoice = paymentNumber,
            Amount = amount,
            // Mark the row as a generic cash deposit so cashier reports can
            // group it separately from invoice allocations.
            CashDepositEur = amount,
            RefundEur = -amount,
            ByCard = false,
            DrawerShared = true,
        };

        // Highest Id counts as the most recent payment. With no payments the defaults above stay,
        // including DrawerShared = true.
        var lastPayment = order.Payments.OrderByDescending(p => p.Id).FirstOrDefault();
        if (lastPayment != null)
        {
            newDeposit.Status = lastPayment.Status;
            newDeposit.NotAffectCapital = lastPayment.NotAffectCapital;
            newDeposit.IsPrePayment = lastPayment.IsPrePayment;
            // Shared if the last payment or any earlier one was shared.
            newDeposit.DrawerShared = lastPayment.DrawerShared || order.Payments.Any(p => p.DrawerShared);
            newDeposit.DebitAccountId = lastPayment.DebitAccountId;
            newDeposit.CreditAccountId = lastPayment.CreditAccountId;
            newDeposit.CashRegisterId = lastPayment.CashRegisterId;
            // Mirror the same VAT/register snapshot the invoice rows use.
            newDeposit.VatRate = lastPayment.VatRate;
            newDeposit.VatPayerSnapshot = lastPayment.VatPayerSnapshot;
            newDeposit.EffectiveVatRatePct = lastPayment.EffectiveVatRatePct;
        }

        context.ServiceOrderPayments.Add(newDeposit);

        // The note is trimmed and shown in parentheses; the amount uses 0.##, so 12.50 prints as
        // 12.5.
        var noteStr = string.IsNullOrWhiteSpace(note) ? "" : $" ({note.Trim()})";
        await MessageService.CreateAutoMessageAsync(order, AutoMessageType.DepositAdded,
            $"Indelis atribūtuotas sąskaitai: {amount:0.##} EUR{noteStr}", userName);

        await context.SaveChangesAsync();
        return order;
    }

    /// <summary>
    /// Idempotent ensure helper: returns the singleton placeholder product,
    /// recovering an orphan row or creating a fresh one when none exists.
    /// An existing placeholder row is never overwritten.
    /// </summary>
    private static async Task<Product> EnsurePlaceholderProductAsync(JalneVikDbContext context)
    {
        // IsDeleted == 2 marks the placeholder, so an existing one is returned before any orphan
        // lookup.
        var existing = await context.Products.FirstOrDefaultAsync(p => p.IsDeleted == 2);
        if (existing != null) return existing;

        // No placeholder row exists  -  bootstrap one. First try to recover an
        // orphan Name="Prekė" row. Else create fresh.
        var orphan = await context.Products
            .FirstOrDefaultAsync(p => p.Name == "Prekė" && p.ManualProduct && p.IsDeleted == 0);
        // The recovered row is returned unsaved, so its changes persist only when the caller saves
        // the context.
        if (orphan != null)
        {
            // The IsDeleted=2 marker keeps the placeholder out of the regular
            // product and stock lists.
            orphan.Name = "Prekė";
            orphan.ManualProduct = true;
            orphan.IsDeleted = 2;
            orphan.SkuRaw = PlaceholderProductConstants.OriginalSku;
            // The SKU becomes the prefix plus the row Id, while SkuRaw keeps the original SKU.
            orphan.Sku = PlaceholderProductConstants.ReparentedSkuPrefix + orphan.Id;
            orphan.TrackStock = false;
            orphan.UsingSerialNumber = false;
            orphan.RetailPrice = PlaceholderProductConstants.Price;
            orphan.PurchasePrice = PlaceholderProductConstants.Price;
            orphan.SalePrice = PlaceholderProductConstants.Price;
            orphan.SaleMetric = PlaceholderProductConstants.SaleMetric;
            orphan.VatRate = PlaceholderProductConstants.VatRate;
            orphan.VatRateOverride = PlaceholderProductConstants.VatRateOverride;
            orphan.VatRateSales = PlaceholderProductConstants.VatRate;
            orphan.StockNote = PlaceholderProductConstants.StockNote;
            orphan.Barcode = string.Empty;
            orphan.NotWarranty = PlaceholderProductConstants.NotWarranty;
            orphan.EvpId = 3;
            orphan.Evp = "3";
            orphan.OtherStockKuehne = "0";
            orphan.LastUpdated = DateTime.UtcNow;
            orphan.RetailPriceOverride = PlaceholderProductConstants.Price;
            orphan.DefaultSalePrice = PlaceholderProductConstants.Price;
            return orphan;
        }

        var placeholder = new Product
        {
            Name = "Prekė",
            Sku = PlaceholderProductConstants.OriginalSku,
            SkuRaw = PlaceholderProductConstants.OriginalSku,
            ManualProduct = true,
            IsDeleted = 2,
            TrackStock = false,
            UsingSerialNumber = false,
            RetailPrice = PlaceholderProductConstants.Price,
            PurchasePrice = PlaceholderProductConstants.Price,
            SalePrice = PlaceholderProductConstants.Price,
            SaleMetric = PlaceholderProductConstants.SaleMetric,
            VatRate = PlaceholderProductConstants.VatRate,
            VatRateOverride = PlaceholderProductConstants.VatRateOverride,
            VatRateSales = PlaceholderProductConstants.VatRate,
            StockNote = PlaceholderProductConstants.StockNote,
            Barcode = string.Empty,
            NotWarranty = PlaceholderProductConstants.NotWarranty,
            EvpId = 3,
            Evp = "3",
            OtherStockKuehne = "0",
            LastUpdated = DateTime.UtcNow,
            RetailPriceOverride = PlaceholderProductConstants.Price,
            DefaultSalePrice = PlaceholderProductConstants.Price,
        };
        context.Products.Add(placeholder);
        // A fresh placeholder is saved at once so it has an Id when returned.
        await context.SaveChangesAsync();
        return placeholder;
    }
}
