/*
 * Confirms a pending purchase order inside one database transaction. It loads the order with its
 * items, ties it to the latest open cash-drawer shift, adds each item's quantity to its variant's
 * stock and updates the parent product's weighted average cost, then marks the order confirmed and
 * fully paid. After saving, it checks that the cash-drawer account balance covers the order total,
 * records drawer withdrawals for the order and its expenses, and posts a supplier ledger entry.
 * All steps share one context and one transaction, so an exception before the final commit leaves
 * nothing persisted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.DTOs.Common;
using JalneVik.Core.DTOs.PurchaseOrder;
using JalneVik.Core.Entities;
using JalneVik.Core.Helpers;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;
using JalneVik.Infrastructure.Security;

namespace JalneVik.Application.Services;

public partial class PurchaseOrderService : IPurchaseOrderService
{
    public async Task<PurchaseOrder> ConfirmAsync(int id, int confirmedByUserId, string? reference = null)
    {
        await using var db = await _factory.CreateDbContextAsync();
        // Every later read and write, including the cash-drawer service call, goes through this
        // transaction; disposing it without a commit rolls back.
        await using var dbTx = await db.Database.BeginTransactionAsync();

        var po = await db.PurchaseOrders
            .Include(p => p.Items)
            .FirstOrDefaultAsync(p => p.Id == id)
            ?? throw new InvalidOperationException($"Purchase Order #{id} not found.");

        // Orders in any other status, including ones already confirmed, are rejected before any
        // stock is touched.
        if (po.Status != PurchaseOrderStatus.Pending)
            throw new InvalidOperationException("Only Pending purchase orders can be confirmed.");

        // ── Cash shift guard: draft POs are exempt ────────────────────
        if (po.Status != PurchaseOrderStatus.Draft)
        {
            // When several shifts are open, the one opened most recently is used.
            var session = await db.CashDrawerSessions
                .Where(s => s.Status == CashDrawerSessionStatus.Open)
                .OrderByDescending(s => s.OpenedAt)
                .FirstOrDefaultAsync();

            if (session is null)
                throw new InvalidOperationException("No open cash-drawer shift. Open a shift before confirming a purchase.");

            po.CashDrawerSessionId = session.Id;
        }
        // 1. Stock additions
        foreach (var item in po.Items)
        {
            // Items without a variant are skipped entirely, with no stock change and no cost
            // update.
            if (item.VariantId is null) continue;

            Product? parentProduct = null;
            if (item.ProductId != 0)
                parentProduct = await db.Products.FirstOrDefaultAsync(p => p.Id == item.ProductId);

            var variant = await db.ProductVariants
                .FirstOrDefaultAsync(v => v.Id == item.VariantId)
                ?? throw new InvalidOperationException($"Variant ID {item.VariantId} not found.");

            // Captured before any change so the weighted average weighs the old cost by the stock
            // count held before this purchase.
            var oldStock = variant.StockQuantity;
            decimal actualQty;

            // Quantities below the unit size are added only to the ounce counter, and the unit
            // count is recomputed from it; actualQty then equals item.Quantity.
            if (item.Quantity < HalalahConstants.HalalahQuantity)
            {
                var targetHalalahWeight = variant.OuncesInStock;
                var remainingHalalahWeight = targetHalalahWeight + item.Quantity;

                variant.OuncesInStock = remainingHalalahWeight;
                variant.StockQuantity = CountCalculateService.ConvertFromHalalah(remainingHalalahWeight);
                actualQty = remainingHalalahWeight - targetHalalahWeight;
            }
            else
            {
                // Whole units are derived by division and truncated when added; for a quantity of
                // 2.5 times the unit size, stock rises by 2 while actualQty is 2.5.
                var reduceAmount = item.Quantity / HalalahConstants.HalalahQuantity;
                var remainingHalalahWeight = variant.OuncesInStock + item.Quantity;
                variant.OuncesInStock = remainingHalalahWeight;
                variant.StockQuantity = variant.StockQuantity + (int)reduceAmount;

                if (variant.StockQuantity < 0)
                    throw new InvalidOperationException($"Return qty {item.Quantity} for '{variant.Variant_Name}' exceeds available stock {variant.StockQuantity}.");

                actualQty = reduceAmount;
            }

            if (parentProduct is not null)
            {
                // ComputeWac receives the pre-update stock and the quantity just added, paired
                // with this item's unit cost.
                parentProduct.AverageCostPrice = ComputeWac(parentProduct.AverageCostPrice, oldStock, item.UnitCostPrice, actualQty);
                parentProduct.LastUpdated = DateTime.UtcNow;
            }

            // The variant keeps the latest purchase price, while the product carries the running
            // average.
            variant.CostPrice = item.UnitCostPrice;
        }

        po.Status = PurchaseOrderStatus.Confirmed;
        po.ConfirmedAt = DateTime.UtcNow;
        po.ConfirmedByUserId = confirmedByUserId;
        po.Reference = reference;
        // The whole total is treated as paid at once; PaymentStatus.Paid later makes
        // ConfirmPayment true for the ledger.
        po.AmountPaid = po.TotalAmount;
        po.PaymentStatus = PaymentStatus.Paid;

        // 4. Persist purchase order
        db.PurchaseOrders.Update(po);
        // This save is still undone if the cash check below throws, because the transaction has
        // not been committed.
        await db.SaveChangesAsync();

        if (po.Status != PurchaseOrderStatus.Draft)
        {
            // 2. Cash drawer guard
            // Verify cash actually exists in the drawer before reducing it.
            var cashDrawerAccount = await db.Accounts
                .FirstOrDefaultAsync(a => a.Type == AccountType.CashDrawer)
                ?? throw new InvalidOperationException("No Cash Drawer account found. Create one in the Finance module first.");

            // The drawer balance is debits minus credits plus the opening balance; for example,
            // 500 in debits, 200 in credits and an opening 100 give 400.
            var availableCash = await db.FinanceTransactions
                .Where(t => t.DebitAccountId == cashDrawerAccount.Id)
                .SumAsync(t => (decimal?)t.Amount) ?? 0m;

            var availableCash2 = await db.FinanceTransactions
                .Where(t => t.CreditAccountId == cashDrawerAccount.Id)
                .SumAsync(t => (decimal?)t.Amount) ?? 0m;

            var axailableCash = availableCash - availableCash2 + cashDrawerAccount.OpeningBalance;

            if (axailableCash < po.TotalAmount)
                throw new InvalidOperationException(
                    $"Insufficient cash in drawer. Available: {axailableCash:N2}, Required: {po.TotalAmount:N2}.");

            // 3. Record cash drawer transactions (one for PO + one per expense)
            var allEntries = new List<(int, CashDrawerTransactionType, decimal, int?)>
            {
                (1, CashDrawerTransactionType.PurchasePayment, po.TotalAmount, po.Id),
            };

            // One withdrawal per expense that is paid from the cash drawer
            var expenses = await db.PurchaseOrderExpenses
                .Where(e => e.PurchaseOrderId == po.Id)
                .ToListAsync();

            // Inventory expenses and other expenses get different withdrawal types, each with its
            // own amount and expense id.
            foreach (var expense in expenses)
            {
                var txnType = expense.IsInventory
                    ? CashDrawerTransactionType.InventoryWithdrawal
                    : CashDrawerTransactionType.ExpenseWithdrawal;

                allEntries.Add((0, txnType, expense.Amount, expense.Id));
            }

            // The shared context is passed so these withdrawals join the open transaction.
            await _cashDrawerService.RecordBulkTransactionsAsync(db, allEntries);
        }

        // 5. Record supplier ledger credit + paid debit
        if (po.SupplierId > 0)
        {
            // The ledger entry is posted only for orders with a positive supplier id and is dated
            // by the order's creation time, not its confirmation.
            await _supplierLedger.TransitAsync(new SupplierLedger.RecordArgs
            {
                SupplierId           = po.SupplierId,
                TransactionDate      = po.CreatedAt,
                TransactionType      = po.Status == PurchaseOrderStatus.Draft 
                                        ? SupplierTransactionType.PriceUpdate 
                                        : SupplierTransactionType.PurchaseOrderConfirmed,
                ReferenceType        = SupplierReferenceType.PurchaseOrder,
                ReferenceId          = po.Id,
                PurchaseOrderId      = po.Id,
                ReferenceName        = $"PO #{po.Id}",
                PaymentSource        = PaymentSource.CashDrawer,
                ConfirmPayment       = po.PaymentStatus                ==  PaymentStatus.Paid,
                ChangeRate           = po.ChangeRate,
                CreatedByUserId      = po.ConfirmedByUserId,
                CashDrawerSessionId  = po.CashDrawerSessionId,
                Notes               = $"PO #{po.Id} confirmed."
            });
        }

        // Commits the stock, cost, order, drawer and ledger changes together; the caller receives
        // the updated order.
        await dbTx.CommitAsync();
        return po;
    }

}
