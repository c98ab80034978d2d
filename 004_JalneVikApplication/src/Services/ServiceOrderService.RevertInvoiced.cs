/*
 * Undoes an invoice's effect on the service order linked to it and returns that order to an open
 * status. Credit invoices with a customer have their unvoided debt payments voided, and cash
 * invoices not marked as affecting the cash drawer get a cash-out entry for the invoiced amount
 * minus returns. After that it records an offsetting refund payment, clears commissions and
 * adjusts stock for returned products. It then re-tags commission-calculation return movements and
 * reopens the order. Nothing is saved here; all changes are only added to the context.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    internal static async Task RevertInvoicedServiceOrderAsync(AppDbContext db, Invoice invoice, int? cashDrawerSessionId, bool allowAnyUserSession, bool requireCashSession, bool isCancellation, int userId, string? userName, string? additionalNotes)
    {
        // If no service order references this invoice, the method returns without doing anything.
        // Lines and Payments are loaded because later steps modify them.
        var order = await db.ServiceOrders.Include(s => s.Lines).Include(s => s.Payments).FirstOrDefaultAsync(s => s.InvoiceId == invoice.Id);
        if (order == null) return;

        if (invoice.PaymentType == PaymentType.Credit && invoice.CustomerId.HasValue) {
            // The session is used only when the id is positive and the session is still open.
            var oldSession = cashDrawerSessionId.HasValue && cashDrawerSessionId.Value > 0
                ? await db.CashDrawerSessions.FirstOrDefaultAsync(s => s.Id == cashDrawerSessionId.Value && s.ClosedAt == null)
                : null;
            // When requireCashSession is false, payments are voided even without an open session,
            // but no drawer transactions are written.
            bool canVoid = !requireCashSession || oldSession != null;
            var debtPayments = await db.DebtPayments.Where(d => d.InvoiceId == invoice.Id && !d.IsVoided).ToListAsync();
            decimal totalVoided = Math.Round(debtPayments.Sum(dp => dp.Amount), 2);
            // Voiding happens only when the rounded total is positive, so a set of zero-amount
            // payments is left untouched.
            if (canVoid && totalVoided > 0) {
                foreach (var dp in debtPayments) {
                    dp.IsVoided = true;
                    if (oldSession != null) {
                        // A payment that affected the drawer becomes a DebtRefund linked to that
                        // payment; any other payment becomes an unlinked Out entry. In both cases
                        // the amount is negated, so 50 is recorded as -50.
                        db.CashDrawerTransactions.Add(new CashDrawerTransaction { CashDrawerSessionId = oldSession.Id, Amount = -dp.Amount, Type = dp.AffectsCashDrawer ? CashDrawerTransactionType.DebtRefund : CashDrawerTransactionType.Out, Reason = (dp.AffectsCashDrawer ? "Tahsilat iptali: " : "Veresiye iptali: ") + $"eski fatura {invoice.InvoiceNumber} (hizmet: {order.OrderNumber})", Date = DateTime.UtcNow, UserId = userId.ToString(), UserName = userName ?? "Sistem", DebtPaymentId = dp.AffectsCashDrawer ? dp.Id : null });
                    }
                }
            }
        }

        // A positive invoiced amount is required before either the cash-out entry or the refund
        // payment below is recorded.
        var invoicedAmount = GetServiceInvoicedAmount(order);
        if (invoicedAmount > 0 && invoice.PaymentType == PaymentType.Cash && !invoice.AffectsCashDrawer && cashDrawerSessionId.HasValue && cashDrawerSessionId.Value > 0) {
            // For example, invoiced 100 with 30 returned gives 70. A negative ReturnedAmount
            // counts as 0. If returns exceed the invoiced amount, the result clamps to 0 and no
            // entry is added.
            decimal amountToGive = Math.Max(0, Math.Round(invoicedAmount - Math.Max(0, invoice.ReturnedAmount), 2));
            // The session must be open and opened no later than the invoice date. It must also
            // belong to the invoice's user unless allowAnyUserSession is set.
            var targetSession = await db.CashDrawerSessions.FirstOrDefaultAsync(s => s.Id == cashDrawerSessionId.Value && s.ClosedAt == null && s.OpenedAt <= invoice.Date && (allowAnyUserSession || s.UserId == invoice.UserId));
            if (targetSession != null && amountToGive > 0) db.CashDrawerTransactions.Add(new CashDrawerTransaction { CashDrawerSessionId = targetSession.Id, Amount = -amountToGive, Type = CashDrawerTransactionType.Out, Reason = $"Hizmet cari: {invoice.InvoiceNumber} (hizmet: {order.OrderNumber})", Date = DateTime.UtcNow, UserId = userId.ToString(), UserName = userName ?? "Sistem" });
        }

        if (invoicedAmount > 0) {
            // The negative refund offsets the invoiced amount, so 100 is recorded as -100.
            order.Payments.Add(new ServiceOrderPayment { Amount = -invoicedAmount, Kind = ServiceOrderPaymentKind.Refund, Date = DateTime.UtcNow, UserId = userId, UserName = userName, Note = "Cari satışına dönüştürüldü: " + invoice.InvoiceNumber });
        }

        foreach (var line in order.Lines) { line.CommissionWorkerId = null; line.CommissionAmount = 0; }

        // Returns whose reason ends with the commission marker are excluded here. Pieces are
        // quantity times conversion factor, so 2 units with factor 12 give 24.
        var returnedProductQtys = await db.InvoiceReturns.Where(r => r.InvoiceId == invoice.Id && r.InvoiceItem!.SourceProductId != null && !(r.Reason ?? string.Empty).EndsWith(" (Komisyon Hesaplama)")).Select(r => new { ProductId = r.InvoiceItem!.SourceProductId!.Value, Pieces = r.Quantity * r.InvoiceItem.ConversionFactor }).ToListAsync();

        foreach (var item in returnedProductQtys) 
        {
            var product = await db.Products.FirstOrDefaultAsync(p => p.Id == item.ProductId);
            if (product != null && product.TrackStock) 
            {
                var balanceBefore = product.Quantity;
                // Each return row is deducted separately from a stock-tracked product and gets its
                // own Out movement with before and after balances.
                product.Quantity -= item.Pieces;
                product.UpdatedAt = DateTime.UtcNow;
                db.StockMovements.Add(new StockMovement { ProductId = product.Id, Type = MovementType.Out, Quantity = item.Pieces, BalanceBefore = balanceBefore, BalanceAfter = product.Quantity, Reason = $"Hizmet {order.OrderNumber} satış faturası {invoice.InvoiceNumber} {(isCancellation ? "iptal/hizmet iade alındı" : "ödeme yapıldı")}", Date = DateTime.UtcNow, UserId = userId, Reference = invoice.InvoiceNumber });
            }
        }

        // This is the complementary set of returns: only those whose reason carries the commission
        // marker.
        var returnedProductQtysRaw = await db.InvoiceReturns.Where(r => r.InvoiceId == invoice.Id && r.InvoiceItem!.SourceProductId != null && (r.Reason ?? string.Empty).EndsWith(" (Komisyon Hesaplama)")).Select(r => new { ProductId = r.InvoiceItem!.SourceProductId!.Value, Pieces = r.Quantity * r.InvoiceItem.ConversionFactor }).ToListAsync();

        string invoiceRef = $"HZM-{order.OrderNumber}";
        string returnRef = "IADE-" + invoice.InvoiceNumber;
        var returnedProductIds = returnedProductQtysRaw.Select(r => r.ProductId).Distinct().ToList();

        // Existing Return movements for these products under the return reference are moved to the
        // service order reference.
        var returnMovements = await db.StockMovements.Where(m => m.Reference == returnRef && m.Type == MovementType.Return && returnedProductIds.Contains(m.ProductId)).ToListAsync();
        
        foreach (var mov in returnMovements) {
            mov.Reference = invoiceRef;
            mov.Reason = $"{mov.Reason} | Hizmet: {order.OrderNumber}";
        }

        // Quantities are summed per product, and products with non-positive totals are skipped.
        var returnGroups = returnedProductQtysRaw.GroupBy(x => x.ProductId).Select(g => new { ProductId = g.Key, Pieces = g.Sum(x => x.Pieces) });
        foreach (var item in returnGroups) 
        {
            if (item.Pieces <= 0) continue;
            var product = await db.Products.FirstOrDefaultAsync(p => p.Id == item.ProductId);
            if (product != null && product.TrackStock) 
            {
                // Stock is not changed here, so BalanceBefore and BalanceAfter are both the
                // current quantity.
                db.StockMovements.Add(new StockMovement { ProductId = product.Id, Type = MovementType.Return, Quantity = item.Pieces, BalanceBefore = product.Quantity, BalanceAfter = product.Quantity, Reason = $"Hizmet {order.OrderNumber} (Satış {invoice.InvoiceNumber} {(isCancellation ? "iptal/hizmet iade alındı" : "ödeme yapıldı")})", Date = DateTime.UtcNow, UserId = userId, Reference = invoiceRef });
            }
        }

        var openStatuses = await db.ServiceOrderStatuses.Where(s => !s.IsDeleted && s.IsActive && !s.IsClosed).OrderBy(s => s.SortOrder).ThenBy(s => s.Id).ToListAsync();
        var historyStatusIds = await db.ServiceOrderHistory.Where(h => h.ServiceOrderId == order.Id).OrderByDescending(h => h.ChangedAt).ThenByDescending(h => h.Id).Select(h => h.StatusId).ToListAsync();
        // The most recent status in the history that is still open wins. Otherwise the first open
        // status by SortOrder and then Id is used. If no open status exists, an error is thrown.
        var reopenStatus = historyStatusIds.Select(s => openStatuses.FirstOrDefault(st => st.Id == s)).FirstOrDefault(s => s != null) ?? openStatuses.FirstOrDefault() ?? throw UserErrors.WithText(new InvalidOperationException("Açık olmayan durum bulunamadı."), "Kapatılamaz.");

        // Once saved, clearing InvoiceId means a later call with this invoice finds no order.
        order.InvoiceId = null;
        order.StatusId = reopenStatus.Id;
        order.ClosedAt = null;
        order.UpdatedAt = DateTime.UtcNow;
        string action = (isCancellation ? "iptal/hizmet iade alındı" : "ödeme yapıldı");
        AddHistory(db, order, reopenStatus, "Satış " + invoice.InvoiceNumber + " " + action + (string.IsNullOrWhiteSpace(additionalNotes) ? "" : " - " + additionalNotes), userId, userName);
    }
}
