/*
 * Receives a purchase order inside one database transaction and marks it Received. When the order
 * was Finalized, it first reverses the order's effects: each item's quantity is subtracted from
 * stock with a movement record, the supplier payments and order expenses tied to the order are
 * deleted, and an excess purchase expense may be booked to the cash drawer session. Order and
 * stock changes are saved before the supplier ledger is settled on the same context, then saved
 * again and committed. The audit entry is written only after the commit.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Validators;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Extensions;
using JalneVik.Infrastructure.Ledger;
using System.Linq.Expressions;

namespace JalneVik.Application.Services;

public partial class PurchaseOrderService : IPurchaseOrderService
{
    public async Task ReceiveOrderAsync(int purchaseOrderId, int receivedByUserId)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // The signed-in user's Id takes precedence, so the argument is used only when there is no
        // current user; this value goes into stock movements, cash transactions and the notes.
        receivedByUserId = _currentUser.CurrentUser?.Id ?? receivedByUserId;
        // Every change up to the commit shares this transaction, so a throw anywhere before it
        // rolls back stock, payment and expense changes together.
        await using var tx = await context.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            // Global query filters are bypassed for the order itself; Items are included because
            // the stock loop walks them.
            var order = await context.PurchaseOrders
                .IgnoreQueryFilters()
                .Include(o => o.Items)
                .FirstOrDefaultAsync(o => o.Id == purchaseOrderId);

            if (order == null)
                throw new ArgumentException("Purchase order not found.");

            if (order.Status == PurchaseOrderStatus.Received)
                throw new InvalidOperationException("This purchase order has already been received.");

            // The interpolated string is always at least 36 chars (3 + order number + 1 + 32 hex
            // digits), so slicing to 30 cannot fail; OrderNumber "1001" keeps "PO-1001-" plus 22
            // hex digits, while an order number of 26 or more chars keeps no GUID digits.
            var journalNumber = $"PO-{order.OrderNumber}-{Guid.NewGuid():N}"[..30];

            // Orders in any other status skip every reversal step and are only marked Received
            // below.
            if (order.Status == PurchaseOrderStatus.Finalized)
            {
                // ── 1. خفض المخزون ──
                foreach (var item in order.Items)
                {
                    // Unlike the order query, this one keeps query filters; an item whose product
                    // is not found changes no stock and records no movement.
                    var product = await context.Products
                        .Include(p => p.Units)
                        .FirstOrDefaultAsync(p => p.Id == item.ProductId);

                    if (product != null)
                    {
                        // The variant path passes item.Quantity without applying ConversionFactor,
                        // whereas the base path below scales by it.
                        if (item.ProductVariantId.HasValue && item.ProductVariantId.Value > 0)
                        {
                            var variant = await context.FindVariantAsync(product, item.ProductVariantId.Value);
                            if (variant != null)
                            {
                                context.AdjustVariantStock(
                                    product,
                                    variant,
                                    -item.Quantity,
                                    MovementType.StockIn,
                                    $"Purchase Order {order.OrderNumber} - {journalNumber} [{variant.DisplayName}]",
                                    order.OrderNumber,
                                    receivedByUserId);
                            }
                        }
                        else
                        {
                            var balanceBefore = product.Quantity;
                            // Example: Quantity 3 at ConversionFactor 12 against a stock of 100
                            // gives addedBase 36, leaving product.Quantity at 64.
                            var addedBase = item.Quantity * item.ConversionFactor;
                            product.Quantity -= addedBase;

                            if (product.Units != null)
                            {
                                // Each unit's InStock is recomputed from the new base quantity, so
                                // a unit with factor 12 then holds 64 / 12.
                                foreach (var u in product.Units)
                                    u.InStock = product.Quantity / u.ConversionFactor;
                            }

                            // The movement stores the negative base amount with the balances
                            // before and after, matching the change just applied to
                            // product.Quantity.
                            context.StockMovements.Add(new StockMovement
                            {
                                ProductId = product.Id,
                                Type = MovementType.StockIn,
                                Quantity = -addedBase,
                                BalanceBefore = balanceBefore,
                                BalanceAfter = product.Quantity,
                                Reason = $"Purchase Order {order.OrderNumber} - {journalNumber}",
                                Date = DateTime.UtcNow,
                                UserId = receivedByUserId,
                                Reference = order.OrderNumber
                            });
                        }
                    }
                }

                // ── 2. التعامل مع الخصائص المالية ──
                var relatedPayments = await context.SupplierPayments
                    .Where(p => p.SupplierId == order.SupplierId && (p.PurchaseOrderId == order.Id || (p.PurchaseOrderId == null && p.Notes != null && p.Notes.Contains(order.OrderNumber))))
                    .ToListAsync();

                // Related payments are those for the same supplier that are linked to this order,
                // or unlinked with notes containing the order number; their ids feed the Contains
                // filter below.
                var relatedPaymentIds = relatedPayments.Select(p => p.Id).ToList();

                var cashSpentOnOrder = await context.CashDrawerTransactions
                    .Where(t => t.SupplierPaymentId != null && relatedPaymentIds.Contains(t.SupplierPaymentId.Value))
                    .Select(t => new { Id = t.SupplierPaymentId!.Value, t.Type, t.Amount, t.PurchaseOrderId })
                    .ToListAsync();

                // Grouping by payment does not change the result: it is the sum of Amount over the
                // linked transactions whose PurchaseOrderId is this order.
                var totalCashForPayment = cashSpentOnOrder
                    .GroupBy(t => t.Id)
                    .Sum(g => g.Where(x => x.PurchaseOrderId == purchaseOrderId).Sum(x => x.Amount));

                foreach (var payment in relatedPayments)
                {
                    // إلغاء ربط معاملات الخزنة ثم حذف سند الدفع
                    var links = await context.CashDrawerTransactions.Where(t => t.SupplierPaymentId == payment.Id).ToListAsync();
                    // Clearing the link before removing the payment keeps the cash drawer
                    // transactions while leaving none pointing at a deleted payment.
                    foreach (var link in links) link.SupplierPaymentId = null;

                    context.SupplierPayments.Remove(payment);
                }

                // 2.2 حذف المصاريف المرتبطة (Expenses)
                var expenses = await context.PurchaseOrderExpenses
                    .Where(e => e.PurchaseOrderId == purchaseOrderId)
                    .ToListAsync();
                context.PurchaseOrderExpenses.RemoveRange(expenses);

                // 2.3 حساب قيمة ما دفعناه مباشرة للمورد والخزنة
                var totalDirectCashRefunds = await context.CashDrawerTransactions
                    .Where(t => t.PurchaseOrderId == purchaseOrderId && t.Amount < 0)
                    .SumAsync(t => t.Amount);

                // دفع الفرق الزائد في الفاتورة
                var excessExpense = Math.Max(0, Math.Abs(totalDirectCashRefunds) - totalCashForPayment);

                // Only negative amounts on this order's cash transactions are summed. For example,
                // outflows of -500 and -200 give 700; with linked transactions summing to 300,
                // excessExpense is 400.
                if (excessExpense > 0)
                {
                    var session = await _sessionService.GetCurrentSessionAsync(receivedByUserId);

                    // With no open session, the setting (default true) decides: false throws and
                    // rolls everything back, while true continues without any cash transaction for
                    // the excess.
                    if (session == null)
                    {
                        var allowNoSessionVal = await _settings.GetSettingAsync("Allow_Payment_Without_Session", true);
                        if (!allowNoSessionVal)
                        {
                            throw UserErrors.WithText(new InvalidOperationException("No active cash drawer session. Please open a session first."), "يجب فتح جلسة خزنة أولاً.");
                        }
                    }

                    if (session != null)
                    {
                        // The excess is recorded as a positive PurchaseExpense on the open
                        // session, tagged with the order id and journal number, and the user id is
                        // stored as text.
                        var transaction = new CashDrawerTransaction
                        {
                            CashDrawerSessionId = session.Id,
                            Amount = excessExpense,
                            Type = CashDrawerTransactionType.PurchaseExpense,
                            Reason = string.Format(_text.Get("Purchase invoice_excess_expense", "Purchase invoice excess expense of {0}, {1}"), order.OrderNumber, journalNumber),
                            Date = DateTime.UtcNow,
                            PurchaseOrderId = purchaseOrderId,
                            UserId = receivedByUserId.ToString(),
                            UserName = _currentUser.CurrentUser?.FullName ?? "Unknown"
                        };
                        context.CashDrawerTransactions.Add(transaction);
                    }
                }
            }

            // Every order that passed the checks above is set to Received, whether or not it was
            // Finalized.
            order.Status = PurchaseOrderStatus.Received;
            // If Notes is null, the result is just the bracketed text, because C# string
            // concatenation treats null as empty.
            order.Notes += $" [Received by User {receivedByUserId} at {DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")} - {journalNumber}]";

            // ── 3. الحفظ والتسوية المالية الموحدة ──
            // A. حفظ تغييرات المخزون والمستند أولاً
            await context.SaveChangesAsync();

            // B. تسوية دفتر المورد
            await SupplierLedger.SettleAsync(context, order.SupplierId);

            // C. حفظ تغييرات الدفتر والتسويات النهائية
            await context.SaveChangesAsync();
            // The first save writes stock, status and payment changes inside the transaction
            // before the ledger is settled on the same context. The second save persists what
            // settlement left pending, and only then is the work committed.
            await tx.CommitAsync();
            // This flag is set right after the commit, so a later failure such as audit logging is
            // rethrown without rolling back an already committed transaction.
            committed = true;

            // The audit payload stores the journal number under the OrderNumber key, together with
            // the order total.
            var auditMsg = System.Text.Json.JsonSerializer.Serialize(new { OrderNumber = journalNumber, order.Total, ReceivedAt = DateTime.UtcNow });
            await _eventService.LogAsync(AuditActionType.PurchaseOrderReceived, "PurchaseOrder", purchaseOrderId.ToString(), _text.Get("Receive Purchase Order", "Receive Purchase Order"), null, auditMsg, null);
        }
        catch
        {
            if (!committed)
                await tx.RollbackAsync();
            // A bare throw rethrows the original exception with its stack intact, after any
            // rollback.
            throw;
        }
    }
}
