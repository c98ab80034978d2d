/*
 * Receives a purchase order inside one database transaction that covers everything up to the
 * commit. First it applies any edited item quantities and costs. Then it adds stock, reconciles
 * the order's extra expenses and caps and records the supplier payment. It saves, runs the
 * supplier ledger settlement and commits. The supplier cash drawer entry, the order adjustment
 * call and the audit log run only after the commit, using the saved payment Id and the capped paid
 * amount.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;
using Validation;

namespace JalneVik.Application.Services
{
    public partial class PurchaseOrderService : IPurchaseOrderService
    {
        /// <summary>
        /// itemMapping is keyed by purchase order item Id, and items missing from it keep their
        /// stored values; paidAmount is what goes to the supplier on top of any cash-paid expenses.
        /// </summary>
        public async Task ReceiveAsync(
            int purchaseOrderId,
            Dictionary<int, (decimal Quantity, decimal UnitCost, int? ProductUnitId, string UnitName, decimal ConversionFactor)>? itemMapping = null,
            int? cashDrawerSessionId = null,
            decimal? paidAmount = null,
            List<PurchaseOrderExpense>? expenses = null,
            PaymentMethod paymentMethod = PaymentMethod.Cash,
            bool affectsCashDrawer = false)
        {
            if (authService.CurrentUser == null) throw new UnauthorizedAccessException(localizer.Get("Error_Unauthorized"));
            // The stopwatch times each phase, and each phase's elapsed time is written to the
            // console before the watch restarts.
            var sw = Stopwatch.StartNew();
            // بدء معاملة قاعدة البيانات
            using var _dbR = await contextFactory.CreateDbContextAsync();
            using var transactionR = await _dbR.Database.BeginTransactionAsync();
            // Any exception in the block rolls the transaction back and is rethrown unchanged.
            try
            {
                // تحميل المنتجات والوحدات في طلب واحد
                var order = await _dbR.PurchaseOrders
                    .IgnoreQueryFilters()
                    .Include(o => o.Items).ThenInclude(i => i.Product!).ThenInclude(p => p.Units!)
                    .Include(o => o.Items).ThenInclude(i => i.Product!).ThenInclude(p => p.Barcodes!)
                    .FirstOrDefaultAsync(x => x.Id == purchaseOrderId);

                // A missing or already received order returns silently, and the transaction is
                // disposed without a commit, so receiving twice never adds stock twice.
                if (order == null || order.Status == PurchaseOrderStatus.Received) return;

                if (cashDrawerSessionId.HasValue)
                {
                    var session = await _dbR.CashDrawerSessions.FindAsync(cashDrawerSessionId.Value);
                    // A session that does not exist or has a close time is rejected before any
                    // data changes.
                    if (session == null || session.ClosedAt != null)
                        throw new InvalidOperationException(localizer.Get("Error_CashDrawerSessionClosed"));
                }

                var auditChanges = new List<object>();
                if (itemMapping != null)
                {
                    foreach (var item in order.Items)
                    {
                        if (itemMapping.TryGetValue(item.Id, out var map))
                        {
                            // Only changed items go into the audit "changes" list, but every
                            // mapped item is overwritten, including its unit name and conversion
                            // factor.
                            if (item.Quantity != map.Quantity || item.UnitCost != map.UnitCost || item.ProductUnitId != map.ProductUnitId)
                            {
                                auditChanges.Add(new { Type = "Modified", ProductName = item.Product?.Name ?? "", ImagePath = item.Product?.ImagePath, OldQty = item.Quantity, NewQty = map.Quantity, OldUnit = item.UnitName, NewUnit = map.UnitName, OldCost = item.UnitCost, NewCost = map.UnitCost });
                            }

                            item.Quantity = map.Quantity;
                            item.UnitCost = map.UnitCost;
                            item.ProductUnitId = map.ProductUnitId;
                            item.UnitName = map.UnitName;
                            item.ConversionFactor = map.ConversionFactor;
                            // Item totals use the mapped unit, so 4 boxes at 60 give 240.
                            item.Total = map.Quantity * map.UnitCost;
                        }
                    }
                    // The order total is recomputed from all items, including unmapped ones that
                    // keep their stored totals.
                    order.Total = order.Items.Sum(i => i.Total);
                }

                // معالجة المخزون
                foreach (var item in order.Items)
                {
                    var product = item.Product;
                    // Items with a positive variant Id update the variant's stock through
                    // StockHelper, passing the item quantity as entered with no conversion factor
                    // applied.
                    if (item.ProductVariantId.HasValue && item.ProductVariantId.Value > 0)
                    {
                        var variant = await StockHelper.FindVariantAsync(_dbR, product, item.ProductVariantId.Value);
                        if (variant == null)
                        {
                            throw UserErrors.WithText(
                                new InvalidOperationException($"Variant not found for product VariantId: {item.ProductVariantId} Product: {product.Name}"),
                                "JalneVik_ERR_Purchase_VariantNotFound",
                                product.Name);
                        }
                        StockHelper.RecordStockMovement(_dbR, product, variant, item.Quantity,
                            MovementType.Purchase, string.Format(localizer.Get("JalneVik_Ref_PurchaseReason", "Purchases"), item.Quantity, product.BaseUnitName) + " (" + variant.DisplayName + ")", "JalneVik_Ref_PurchaseOrderPrefix" + order.OrderNumber, order.UserId);
                        // A zero or negative cost leaves the last purchase price in place, so free
                        // items do not reset it.
                        if (item.UnitCost > 0) variant.PurchasePrice = item.UnitCost;
                    }
                    else
                    {
                        decimal prevQty = product.Quantity;
                        // Stock is kept in base units, so 3 boxes with a conversion factor of 12
                        // add 36, and a unit cost of 60 gives a base purchase price of 60 / 12 =
                        // 5.
                        decimal qtyToAdd = item.Quantity * item.ConversionFactor;
                        product.Quantity += qtyToAdd;
                        // The ConversionFactor > 0 check prevents a division by zero.
                        if (item.UnitCost > 0 && item.ConversionFactor > 0)
                        {
                            product.PurchasePrice = item.UnitCost / item.ConversionFactor;
                        }
                        // The movement records the balance before and after in base units, so it
                        // can be traced against product.Quantity.
                        _dbR.StockMovements.Add(new StockMovement
                        {
                            ProductId = product.Id,
                            Type = MovementType.Purchase,
                            Quantity = qtyToAdd,
                            BalanceBefore = prevQty,
                            BalanceAfter = product.Quantity,
                            Reason = string.Format(localizer.Get("JalneVik_Ref_PurchaseReason", "Purchases"), item.Quantity, string.IsNullOrEmpty(item.UnitName) || item.UnitName == "كيلو" || item.UnitName == "كيلوجرام" || item.UnitName == "كجم" ? item.BaseUnitName ?? product.BaseUnitName : item.UnitName),
                            Date = DateTime.UtcNow,
                            UserId = order.UserId,
                            Reference = "JalneVik_Ref_PurchaseOrderPrefix" + order.OrderNumber
                        });
                        if (product.Units != null)
                        {
                            // Each unit's InStock is derived from the new base quantity, so 36
                            // base units with a unit factor of 12 give 3.
                            foreach (var u in product.Units) { u.InStock = product.Quantity / u.ConversionFactor; }
                        }
                    }
                }
                
                // currentCashAmount sums only cash-paid expenses, while currentTotalCashToConsider
                // sums every expense.
                decimal currentCashAmount = 0, currentTotalCashToConsider = 0;
                
                // تحميل المصروفات القديمة في طلب واحد
                var oldExpenses = await _dbR.PurchaseOrderExpenses
                    .Where(e => e.PurchaseOrderId == order.Id)
                    .ToListAsync();
                
                // With a null or empty expenses list, stored expenses are left untouched and the
                // order total gets no expense amounts.
                if (expenses != null && expenses.Count > 0)
                {
                    var activeIncomingIds = expenses.Select(e => e.Id).Where(id => id > 0).ToHashSet();
                    // Stored expenses whose Id is absent from the incoming list are deleted, and
                    // incoming rows with Id 0 or less are treated as new.
                    var expensesToRemove = oldExpenses.Where(e => !activeIncomingIds.Contains(e.Id)).ToList();
                    
                    if (expensesToRemove.Count > 0)
                    {
                        _dbR.PurchaseOrderExpenses.RemoveRange(expensesToRemove);
                    }

                    foreach (var exp in expenses)
                    {
                        currentTotalCashToConsider += exp.Amount;
                        
                        // استخدام المصروفات المحملة مسبقاً من قاعدة البيانات
                        if (exp.Id > 0)
                        {
                            // Matches are looked up in the expenses already loaded for this order,
                            // so no query runs per expense.
                            var oldExp = oldExpenses.FirstOrDefault(e => e.Id == exp.Id);
                            if (oldExp != null)
                            {
                                oldExp.Description = exp.Description;
                                oldExp.Amount = exp.Amount;
                                oldExp.IsCashPayment = exp.IsCashPayment;
                                oldExp.AffectsCashDrawer = exp.AffectsCashDrawer;
                            }
                            else
                            {
                                exp.PurchaseOrderId = order.Id;
                                // An incoming expense with a positive Id that this order did not
                                // have is attached as modified and pointed at this order.
                                _dbR.PurchaseOrderExpenses.Update(exp);
                            }
                        }
                        else
                        {
                            exp.PurchaseOrderId = order.Id;
                            _dbR.PurchaseOrderExpenses.Add(exp);
                        }
                        
                        if (exp.IsCashPayment)
                        {
                            currentCashAmount += exp.Amount;
                            if (cashDrawerSessionId.HasValue && exp.AffectsCashDrawer)
                            {
                                // Only cash expenses flagged to affect the drawer, with a session
                                // given, take money out of the drawer as a negative amount.
                                _dbR.CashDrawerTransactions.Add(new CashDrawerTransaction
                                {
                                    CashDrawerSessionId = cashDrawerSessionId.Value,
                                    Amount = -exp.Amount,
                                    Type = CashDrawerTransactionType.TradeExpense,
                                    Reason = string.Format(localizer.Get("JalneVik_Ref_ExpensePurchaseOrder", "Purchases"), exp.Description, order.OrderNumber),
                                    Date = DateTime.UtcNow,
                                    PurchaseOrderId = order.Id
                                });
                            }
                        }
                    }
                    // Every expense, cash or not, is added to the order total after the item sum.
                    order.Total += currentTotalCashToConsider;
                }

                SupplierPayment? newlyAddedPayment = null;
                if (paidAmount.HasValue && paidAmount.Value > 0)
                {
                    // The payment is capped so that payment plus cash expenses never exceed the
                    // total. For example, with a total of 1000, cash expenses of 50 and a request
                    // of 1200, the cap is 950 and PaidAmount becomes 1000.
                    decimal maxAmountToPay = Math.Max(0, order.Total - currentCashAmount);
                    if (paidAmount.Value > maxAmountToPay) paidAmount = maxAmountToPay;
                    order.PaidAmount = paidAmount.Value + currentCashAmount;

                    var amountToPayToSupplier = paidAmount.Value;
                    // The cap can reduce the payment to zero when cash expenses already cover the
                    // total, and then no payment row is created.
                    if (amountToPayToSupplier > 0)
                    {
                        var supplierPayment = new SupplierPayment
                        {
                            SupplierId = order.SupplierId,
                            Amount = amountToPayToSupplier,
                            PaymentMethod = paymentMethod,
                            AffectsCashDrawer = affectsCashDrawer,
                            PaymentDate = DateTime.UtcNow,
                            Notes = string.Format(localizer.Get("JalneVik_Ref_InstallmentPurchaseOrder"), order.OrderNumber),
                            UserId = order.UserId,
                            PurchaseOrderId = order.Id
                        };
                        _dbR.SupplierPayments.Add(supplierPayment);
                        newlyAddedPayment = supplierPayment;
                    }
                }
                else
                {
                    // Without a positive paidAmount, only cash expenses count as paid.
                    order.PaidAmount = currentCashAmount;
                }
                order.Status = PurchaseOrderStatus.Received;
                order.ReceivedDate = DateTime.UtcNow;
                
                // This first save gives the new payment its generated Id and writes the rows
                // within the open transaction. The ledger call then runs on the same context, and
                // the second save writes what it tracked.
                await _dbR.SaveChangesAsync();
                await SupplierLedger.SettleAsync(_dbR, order.SupplierId);
                await _dbR.SaveChangesAsync();
                Console.WriteLine($"[PurchaseOrderService] inventory + payments: {sw.ElapsedMilliseconds}ms");
                sw.Restart();

                await transactionR.CommitAsync();
                Console.WriteLine($"[PurchaseOrderService] Commit: {sw.ElapsedMilliseconds}ms");
                sw.Restart();

                // The drawer entry for the supplier payment is made after the commit through the
                // cash drawer service and linked by the saved payment Id.
                if (newlyAddedPayment != null && cashDrawerSessionId.HasValue && affectsCashDrawer)
                {
                    await cashDrawerService.RecordTransactionAsync(cashDrawerSessionId.Value, -newlyAddedPayment.Amount, CashDrawerTransactionType.SupplierPayment, string.Format(localizer.Get("JalneVik_Ref_InstallmentPurchaseOrder", "Purchases"), order.OrderNumber), order.Id, newlyAddedPayment.Id);
                    Console.WriteLine($"[PurchaseOrderService] CashDrawerTransaction: {sw.ElapsedMilliseconds}ms");
                    sw.Restart();
                }
                
                // It is passed the capped paidAmount, which does not include cash expenses.
                await PostOrderAdjustmentAsync(purchaseOrderId, localizer.Get("JalneVik_Audit_PurchaseOrderStockProcessed", "Purchases"), paidAmount);
                Console.WriteLine($"[PurchaseOrderService] NotifySimpleUpdate: {sw.ElapsedMilliseconds}ms");
                sw.Restart();

                var auditPayload = new Dictionary<string, object?>
                {
                    ["invoice"] = order.OrderNumber,
                    ["paid_amount"] = paidAmount ?? 0,
                    ["total"] = order.Total,
                    ["receive_date"] = DateTime.UtcNow,
                    ["cash_drawer_session"] = cashDrawerSessionId
                };
                // The "changes" key is added only when at least one mapped item actually differed.
                if (auditChanges.Count > 0) auditPayload.Add("changes", auditChanges);

                // The anonymous change objects serialise by their property names, so those names
                // form the audit JSON shape.
                var jsonAudit = JsonSerializer.Serialize(auditPayload);
                // تسجيل النشاط
                await auditService.LogAsync(AuditActionType.PurchaseOrderReceived, "JalneVik_Audit_PurchaseOrderReceived", order.Id.ToString(), localizer.Get("JalneVik_Audit_PurchaseOrderStockProcessed", "Purchases"), null, jsonAudit);
                Console.WriteLine($"[PurchaseOrderService] AuditService: {sw.ElapsedMilliseconds}ms");
                sw.Stop();
            }
            catch (Exception)
            {
                // The rollback undoes stock, expense, payment and status changes made before the
                // commit.
                await transactionR.RollbackAsync();
                throw;
            }
        }
    }
}
