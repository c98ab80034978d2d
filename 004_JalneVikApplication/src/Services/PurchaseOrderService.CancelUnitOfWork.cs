/*
 * Cancels a purchase order as one unit of work: a single context and transaction cover the stock
 * reversal, the removal of payments and expenses, the drawer refund, the status change and the
 * supplier ledger settlement. Stock, payment, expense and drawer steps run only for orders already
 * received; any other status goes straight to the status change. Changes are saved once before the
 * ledger settles and once after it, then committed. The audit entry is written only after the
 * commit. Any exception before that rolls back everything and is rethrown to the caller.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Ledger;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Services;
using Microsoft.EntityFrameworkCore;
using Validation;

namespace JalneVik.Application.Services;

public partial class PurchaseOrderService : IPurchaseOrderService
{
    /// <summary>
    /// Throws a user-facing error if the order does not exist or is already cancelled.
    /// </summary>
    public async Task CancelPurchaseOrderAsync(int purchaseOrderId, string reason, int userId)
    {
        // A signed-in user's id replaces the argument, so the parameter only matters when no one
        // is signed in.
        userId = authService.CurrentUser?.Id ?? userId;
        using var db = await contextFactory.CreateDbContextAsync();
        using var transaction = await db.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            // 1. Load the PO
            var po = await db.PurchaseOrders
                .IgnoreQueryFilters()
                .Include(p => p.Items)
                .FirstOrDefaultAsync(p => p.Id == purchaseOrderId);

            // Because query filters are ignored, only an order id that does not exist at all
            // reaches this error.
            if (po == null)
                throw UserErrors.WithText(new ArgumentException("PoNotFound"), "PoNotFound");

            // Rejecting a second cancellation keeps stock, payments and the drawer from being
            // reversed twice.
            if (po.Status == PurchaseOrderStatus.Cancelled)
                throw UserErrors.WithText(new InvalidOperationException("PoAlreadyCancelled"), "PoAlreadyCancelled");

            // 2. Reverse stock movements
            if (po.Status == PurchaseOrderStatus.Received)
            {
                foreach (var item in po.Items)
                {
                    var product = await db.Products
                        .Include(p => p.Units)
                        .FirstOrDefaultAsync(p => p.Id == item.ProductId);

                    // Items with a positive variant id go through the variant helper; items whose
                    // product no longer exists are skipped without error.
                    if (product != null && item.ProductVariantId.HasValue && item.ProductVariantId.Value > 0)
                    {
                        var variant = await StockHelper.FindVariantAsync(db, product, item.ProductVariantId.Value);
                        if (variant != null)
                        {
                            // The ordered quantity is passed negated as it stands, without
                            // multiplying it by ConversionFactor as the product branch does.
                            StockHelper.RecordStockMovement(db, product, variant, -item.Quantity, MovementType.Return, $"PoCancelled {po.OrderNumber} — {reason} — Variant: {variant.DisplayName}.", po.OrderNumber, userId);
                        }
                    }
                    else if (product != null)
                    {
                        var previousBalance = product.Quantity;
                        // Converts ordered units to base units, for example 3 cases with a factor
                        // of 12 removes 36 base units.
                        var baseQty = item.Quantity * item.ConversionFactor;
                        product.Quantity -= baseQty;
                        if (product.Units != null)
                        {
                            // Every unit's stock is recomputed from the new base quantity, for
                            // example 120 base units with a factor of 12 gives 10.
                            foreach (var u in product.Units)
                                u.InStock = product.Quantity / u.ConversionFactor;
                        }

                        // Records the removal as a negative Return movement with the balances
                        // before and after it.
                        db.StockMovements.Add(new StockMovement
                        {
                            ProductId = product.Id,
                            Type = MovementType.Return,
                            Quantity = -baseQty,
                            BalanceBefore = previousBalance,
                            BalanceAfter = product.Quantity,
                            Reason = $"PoCancelled {po.OrderNumber} — {reason}",
                            Date = DateTime.UtcNow,
                            UserId = userId,
                            Reference = po.OrderNumber
                        });
                    }
                }

                // 3. Delete linked SupplierPayment rows so the settle + balance queries don't include them
                var linkedPayments = (await db.SupplierPayments
                        .Where(sp => sp.SupplierId == po.SupplierId &&
                                     (sp.PurchaseOrderId == po.Id ||
                                      (sp.PurchaseOrderId == null && sp.Notes != null && sp.Notes.Contains(po.OrderNumber))))
                        .ToListAsync())
                    .Where(sp => MatchesSupplierPayment(sp, po))
                    .ToList();

                // Collecting the ids lets the cash totals come from one query instead of one per
                // payment.
                var linkedPaymentIds = linkedPayments.Select(sp => sp.Id).ToList();
                // Drawer rows are grouped per payment, and each group's refundable amount for this
                // order is added into a single total.
                var linkedCashTotal = (await db.CashDrawerTransactions
                        .Where(ct => ct.SupplierPaymentId != null && linkedPaymentIds.Contains(ct.SupplierPaymentId.Value))
                        .Select(ct => new { Id = ct.SupplierPaymentId!.Value, ct.Type, ct.Amount, ct.PurchaseOrderId })
                        .ToListAsync())
                    .GroupBy(ct => ct.Id)
                    .Sum(g => ComputeRefundableAmount(g, purchaseOrderId));

                foreach (var payment in linkedPayments)
                {
                    // Drawer rows are detached from the payment before it is removed, so they stay
                    // in the drawer history without pointing at a deleted row.
                    var linkedCashTransactions = await db.CashDrawerTransactions
                        .Where(ct => ct.SupplierPaymentId == payment.Id)
                        .ToListAsync();
                    foreach (var ct in linkedCashTransactions)
                        ct.SupplierPaymentId = null;
                    db.SupplierPayments.Remove(payment);
                }

                // 3b. Delete purchase order expenses
                var poExpenses = await db.PurchaseOrderExpenses
                    .Where(e => e.PurchaseOrderId == purchaseOrderId)
                    .ToListAsync();
                db.PurchaseOrderExpenses.RemoveRange(poExpenses);

                // Only negative rows for this order count, meaning cash paid out, so this total is
                // zero or below.
                var linkedExpenseCashTotal = await db.CashDrawerTransactions
                    .Where(ct => ct.PurchaseOrderId == purchaseOrderId && ct.Amount < 0)
                    .SumAsync(ct => ct.Amount);

                // Example: expenses paid 150 from the drawer and linked payments account for 100,
                // so 50 is refunded; if the payments account for 200, the result is clamped to 0
                // and no refund is made.
                var drawerDelta = Math.Max(0, Math.Abs(linkedExpenseCashTotal) - linkedCashTotal);
                if (drawerDelta > 0)
                {
                    // 4. Refund the cash drawer
                    var currentSession = await cashDrawerService.GetCurrentSessionAsync(userId);
                    // With no open session the setting decides: when it is on (the default), the
                    // cancellation fails and rolls back; when it is off, the refund is skipped.
                    if (currentSession == null &&
                        await settingsService.GetSettingAsync("RequireOpenDrawerForSales", true))
                    {
                        throw UserErrors.WithText(new InvalidOperationException("NoOpenCashDrawerSession"), "NoOpenCashDrawerSession");
                    }
                    if (currentSession != null)
                    {
                        // A positive amount records cash coming back into the current session.
                        var cashDrawerTransaction = new CashDrawerTransaction
                        {
                            CashDrawerSessionId = currentSession.Id,
                            Amount = drawerDelta,
                            Type = CashDrawerTransactionType.Other,
                            Reason = string.Format(localizer.Get("PoCancelledRefund", "PurchaseOrders"), po.OrderNumber, reason),
                            Date = DateTime.UtcNow,
                            PurchaseOrderId = purchaseOrderId,
                            UserId = userId.ToString(),
                            UserName = authService.CurrentUser?.FullName ?? "Unknown"
                        };
                        db.CashDrawerTransactions.Add(cashDrawerTransaction);
                    }
                }
            }

            // 5. Update PO status and notes
            po.Status = PurchaseOrderStatus.Cancelled;
            var now = DateTime.UtcNow.ToString("dd/MM/yyyy HH:mm");
            // The cancellation note is appended to existing notes, not written over them.
            po.Notes += $"\n[Cancelled] User ID {userId} at {now} — {reason}.";

            // Saving first means the settlement's queries see the removed payments and the
            // cancelled status.
            await db.SaveChangesAsync();

            // 6. Settle remaining invoices
            var settleResult = await SupplierLedger.SettleAsync(db, po.SupplierId);

            // Persists whatever the settlement changed on the tracked entities.
            await db.SaveChangesAsync();

            // 7. Commit
            await transaction.CommitAsync();
            committed = true;

            // 8. Log audit
            var json = System.Text.Json.JsonSerializer.Serialize(new
            {
                Reason = reason,
                po.Total,
                Date = DateTime.UtcNow
            });
            // The audit JSON carries the reason, the order total and the time of cancellation.
            await auditService.LogAsync(AuditActionType.PurchaseOrderCancelled, "Purchase Order", purchaseOrderId.ToString(), localizer.Get("PoCancelledAudit", "PurchaseOrders"), null, json);
        }
        catch (Exception ex)
        {
            // Rolling back undoes both saves; the bare throw keeps the original exception and its
            // stack trace.
            if (!committed)
                await transaction.RollbackAsync();
            throw;
        }
    }
}
