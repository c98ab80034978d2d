/*
 * Receives a purchase order inside one database transaction and applies any last edits to it. It
 * rewrites the chosen item lines, adds the received stock to products or variants, replaces the
 * order's expense list, and records a supplier payment capped to what is still owed. It saves,
 * settles the supplier ledger, saves again and commits. Only after the commit does it post the
 * goods payment to the cash drawer, send the update notice and write the audit entry, timing each
 * phase with one stopwatch.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;

namespace JalneVik.Application.Services;

public partial class PurchaseOrderService : IPurchaseOrderService
{
    /// <summary>
    /// Each call opens its own short-lived context from this factory, so no tracked entities are
    /// shared between calls.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly ICurrentUserService _currentUser;
    private readonly IAuditService _auditService;
    private readonly ILocalizationService _localization;
    private readonly ICashDrawerService _cashDrawerService;
    public PurchaseOrderService(IDbContextFactory<JalneVikDbContext> contextFactory, ICurrentUserService currentUser, IAuditService auditService, ILocalizationService localization, ICashDrawerService cashDrawerService)
    {
        _contextFactory = contextFactory;
        _currentUser = currentUser;
        _auditService = auditService;
        _localization = localization;
        _cashDrawerService = cashDrawerService;
    }

    /// <summary>
    /// Item edits are keyed by purchase order item Id, and lines missing from the dictionary keep
    /// their stored values. The optional session Id links cash expenses and the goods payment to an
    /// open cash drawer.
    /// </summary>
    public async Task UpdateReceivedPurchaseOrderAsync(
        int orderId, 
        Dictionary<int, (decimal Quantity, decimal UnitCost, int? ProductUnitId, string? UnitName, decimal ConversionFactor)>? itemUpdates, 
        List<PurchaseOrderExpense>? editedExpenses, 
        decimal? paidAmount, 
        int? cashDrawerSessionId,
        PaymentMethod paymentMethod = PaymentMethod.Cash,
        bool affectsCashDrawer = true)
    {
        // The user check runs before any context or transaction is opened, so an unauthenticated
        // call touches nothing.
        if (_currentUser.CurrentUser == null) throw new UnauthorizedAccessException(_localization.Get(LocalizationKeys.UserNotAuthenticated));

        // The stopwatch is restarted after each phase, so every console line reports only that
        // phase's time.
        var sw = System.Diagnostics.Stopwatch.StartNew();
        using var context = await _contextFactory.CreateDbContextAsync();
        using var transaction = await context.Database.BeginTransactionAsync();
        // The flag separates failures before the commit, which are rolled back, from failures in
        // the post-commit steps, which are rethrown with the receipt already stored.
        var committed = false;
        try
        {
        // Query filters are ignored so the order is found even if a global filter would hide it.
        // Product units and barcodes are loaded because the stock steps below read and update
        // them.
        var order = await context.PurchaseOrders
            .IgnoreQueryFilters()
            .Include(o => o.Items)
                .ThenInclude(i => i.Product!)
                .ThenInclude(p => p.Units)
            .Include(o => o.Items)
                .ThenInclude(i => i.Product!)
                .ThenInclude(p => p.Barcodes)
            .FirstOrDefaultAsync(o => o.Id == orderId);

        // A missing or already received order returns without error, which keeps the same receipt
        // from adding stock twice.
        if (order == null || order.Status == PurchaseOrderStatus.Received) return;

        // The session must exist and still be open, and this is checked before any entity is
        // changed.
        if (cashDrawerSessionId is not null)
        {
            var session = await context.CashDrawerSessions.FindAsync(cashDrawerSessionId.Value);
            if (session == null || session.ClosedAt != null)
                throw new InvalidOperationException(_localization.Get(LocalizationKeys.CashDrawerNotOpenForPurchase));
        }

        var updateAudit = new List<object>();

        // 1. تحديث بيانات الأصناف
        if (itemUpdates != null)
        {
            foreach (var item in order.Items)
            {
                if (itemUpdates.TryGetValue(item.Id, out var up))
                {
                    // An audit entry is added only when quantity, cost or unit changed, but all
                    // fields are copied either way, including the unit name and conversion factor.
                    if (item.Quantity != up.Quantity || item.UnitCost != up.UnitCost || item.ProductUnitId != up.ProductUnitId)
                    {
                        updateAudit.Add(new 
                        {
                            changeType = "ItemUpdated",
                            productName = item.Product?.Name ?? "Unknown", 
                            productImage = item.Product?.ImagePath,
                            oldQty = item.Quantity,
                            newQty = up.Quantity,
                            oldUnit = item.UnitName,
                            newUnit = up.UnitName,
                            oldCost = item.UnitCost,
                            newCost = up.UnitCost
                        });
                    }
                    item.Quantity = up.Quantity;
                    item.UnitCost = up.UnitCost;
                    item.ProductUnitId = up.ProductUnitId;
                    item.UnitName = up.UnitName;
                    item.ConversionFactor = up.ConversionFactor;
                    // For example, 3 at 12.50 gives a line total of 37.50.
                    item.Total = up.Quantity * up.UnitCost;
                }
            }
            // The order total is rebuilt from every line only when edits were passed in; otherwise
            // the stored total is kept.
            order.Total = order.Items.Sum(i => i.Total);
        }

        // 2. تسوية المخزون (الكميات والشراء)
        foreach (var item in order.Items)
        {
            var product = item.Product;
            // Variant lines hand the stock change and its movement record to the helper, passing
            // the quantity as entered, and set the variant's purchase price to the unit cost as
            // is.
            if (item.ProductVariantId != null && item.ProductVariantId > 0)
            {
                var variant = await ProductHelper.GetVariantForUpdateAsync(context, product!, item.ProductVariantId.Value);

                if (variant == null)
                    throw new InvalidOperationException($"Variant {item.ProductVariantId} was not found for product {product!.Name}.");
                
                ProductHelper.UpdateVariantStock(context, product!, variant, item.Quantity, MovementType.Purchase,
                    $"{string.Format(_localization.Get(LocalizationKeys.ReasonPurchaseReceiving, LocalizationKeys.PurchasesModule), item.Quantity, product!.BaseUnitName)} ({variant.DisplayName})",
                    $"{LocalizationKeys.RefPurchasePrefix}{order.OrderNumber}",
                    order.UserId);

                if (item.UnitCost > 0)
                {
                    variant.PurchasePrice = item.UnitCost;
                }
            }
            else
            {
                decimal oldBalance = product!.Quantity;
                // Quantities are turned into base units: 2 boxes with a factor of 12 add 24 to
                // stock, and a box cost of 60 gives a base purchase price of 5.
                decimal actualQuantity = item.Quantity * item.ConversionFactor;
                product.Quantity += actualQuantity;
                
                if (item.UnitCost > 0 && item.ConversionFactor > 0)
                    product.PurchasePrice = item.UnitCost / item.ConversionFactor;

                // Generic unit names fall back to the line's base unit name, then the product's,
                // so the movement reason names a real unit.
                var reasonUnitName = string.IsNullOrEmpty(item.UnitName) || item.UnitName == "Unit" || item.UnitName == "Piece" || item.UnitName == "Pcs"
                    ? item.BaseUnitName ?? product.BaseUnitName
                    : item.UnitName;
                
                var movement = new StockMovement
                {
                    ProductId = product.Id,
                    Type = MovementType.Purchase,
                    Quantity = actualQuantity,
                    BalanceBefore = oldBalance,
                    BalanceAfter = product.Quantity,
                    Reason = string.Format(_localization.Get(LocalizationKeys.ReasonPurchaseReceiving, LocalizationKeys.PurchasesModule), item.Quantity, reasonUnitName),
                    Date = DateTime.UtcNow,
                    UserId = order.UserId,
                    Reference = $"{LocalizationKeys.RefPurchasePrefix}{order.OrderNumber}"
                };
                context.StockMovements.Add(movement);

                // تحديث إجمالي المخزون لجميع الوحدات المرتبطة
                if (product.Units != null)
                {
                    foreach (var unit in product.Units)
                    {
                        // Each unit's stock is the base quantity divided by that unit's factor: 24
                        // base units with a factor of 6 show 4 in stock.
                        unit.InStock = product.Quantity / unit.ConversionFactor;
                    }
                }
            }
        }

        // 3. تحديث المصاريف
        decimal newExpensesTotal = 0;
        decimal totalCashExpenses = 0;
        // Existing expenses are loaded every time, but they are changed only when a non-empty list
        // is passed. A null or empty list leaves them as they are and keeps both expense totals at
        // zero.
        var allExisting = await context.PurchaseOrderExpenses.Where(e => e.PurchaseOrderId == order.Id).ToListAsync();
        if (editedExpenses != null && editedExpenses.Count > 0)
        {
            // Ids above zero mark expenses already saved, so any stored expense whose Id is not in
            // the submitted list is deleted.
            var currentExpenseIdsInScreen = editedExpenses.Select(x => x.Id).Where(id => id > 0).ToHashSet();
            var expensesToRemove = allExisting.Where(e => !currentExpenseIdsInScreen.Contains(e.Id)).ToList();
            if (expensesToRemove.Count > 0)
                context.PurchaseOrderExpenses.RemoveRange(expensesToRemove);
            
            foreach (var expense in editedExpenses)
            {
                newExpensesTotal += expense.Amount;
                if (expense.Id > 0)
                {
                    var existing = allExisting.FirstOrDefault(x => x.Id == expense.Id);
                    if (existing != null)
                    {
                        existing.Description = expense.Description;
                        existing.Amount = expense.Amount;
                        existing.IsCashPayment = expense.IsCashPayment;
                        existing.AffectsCashDrawer = expense.AffectsCashDrawer;
                    }
                    else { expense.PurchaseOrderId = order.Id; context.Update(expense); }
                }
                else { expense.PurchaseOrderId = order.Id; context.PurchaseOrderExpenses.Add(expense); }

                // Only cash expenses count toward the paid amount. They move the drawer only when
                // a session is given and the expense is flagged to affect it, recorded as a
                // negative amount.
                if (expense.IsCashPayment)
                {
                    totalCashExpenses += expense.Amount;

                    if (cashDrawerSessionId is not null && expense.AffectsCashDrawer)
                    {
                        var expenseEvent = new CashDrawerTransaction
                        {
                            CashDrawerSessionId = cashDrawerSessionId.Value,
                            Amount = -expense.Amount,
                            Type = CashDrawerTransactionType.PurchaseExpense,
                            Reason = string.Format(_localization.Get(LocalizationKeys.ReasonPurchaseExpense, LocalizationKeys.PurchasesModule), expense.Description, order.OrderNumber),
                            Date = DateTime.UtcNow,
                            PurchaseOrderId = order.Id
                        };
                        context.CashDrawerTransactions.Add(expenseEvent);
                    }
                }
            }
            // All submitted expenses, cash or not, are added to the order total.
            order.Total += newExpensesTotal;
        }

        // 4. تسجيل الدفعة
        SupplierPayment? createdPayment = null;
        if (paidAmount.HasValue && paidAmount.Value > 0)
        {
            // Cash expenses already count as paid, so the goods payment is capped at the rest.
            // With a total of 1000, cash expenses of 100 and 950 entered, the payment becomes 900
            // and the paid amount 1000.
            var maxPayment = Math.Max(0m, order.Total - totalCashExpenses);
            if (paidAmount.Value > maxPayment)
                paidAmount = maxPayment;

            order.PaidAmount = paidAmount.Value + totalCashExpenses;
            decimal goodsPaymentAmount = paidAmount.Value;

            if (goodsPaymentAmount > 0)
            {
                var payment = new SupplierPayment
                {
                    SupplierId = order.SupplierId,
                    Amount = goodsPaymentAmount,
                    PaymentMethod = paymentMethod,
                    AffectsCashDrawer = affectsCashDrawer,
                    PaymentDate = DateTime.UtcNow,
                    Notes = string.Format(_localization.Get(LocalizationKeys.RefPurchaseReceipt), order.OrderNumber),
                    UserId = order.UserId, // 🟢 التأكد من ربط العملية بالمستخدم
                    PurchaseOrderId = order.Id
                };
                context.SupplierPayments.Add(payment);
                createdPayment = payment;
            }
        }
        else
        {
            // With no positive payment, only the cash expenses count as paid.
            order.PaidAmount = totalCashExpenses;
        }

        // The status is set before the save so it is stored in the same save as the stock and
        // payment changes.
        order.Status = PurchaseOrderStatus.Received;
        order.ReceivedDate = DateTime.UtcNow;

        // 🔴 الحفظ في قاعدة البيانات 🔴
        await context.SaveChangesAsync();

        // The ledger is settled after the first save so it works on stored rows, and the second
        // save keeps whatever the settlement changed.
        await SupplierLedger.SettleAsync(context, order.SupplierId);
        await context.SaveChangesAsync();
        Console.WriteLine($"⏱️ hasal hna [HĂL HNA]: {sw.ElapsedMilliseconds} ms م"); 
        sw.Restart(); 

        // The drawer posting, notice and audit below run outside the transaction and are not
        // undone if they fail.
        await transaction.CommitAsync();
        committed = true;

        Console.WriteLine($"⏱️ l Commit [L COMMIT]: {sw.ElapsedMilliseconds} ms م"); 
        sw.Restart(); 

        // 5. تسجيل مصاريف الصندوق
        if (createdPayment is not null && cashDrawerSessionId is not null && affectsCashDrawer)
        {
            await _cashDrawerService.RecordTransactionAsync(
                cashDrawerSessionId.Value,
                -createdPayment.Amount,
                CashDrawerTransactionType.Payment,
                string.Format(_localization.Get(LocalizationKeys.ReasonSupplierPayment, LocalizationKeys.PurchasesModule), order.OrderNumber),
                purchaseOrderId: order.Id,
                supplierPaymentId: createdPayment.Id);
                
            Console.WriteLine($"⏱️ m ktd [M KTD]: {sw.ElapsedMilliseconds} ms م"); 
            sw.Restart(); 
        }

        // The notice receives the goods payment after capping, or null when none was entered.
        await NotifyOrderUpdatedAsync(orderId, _localization.Get(LocalizationKeys.AuditPOCompleted, LocalizationKeys.PurchasesModule), paidAmount);

        Console.WriteLine($"⏱️ order event [ORDER EVENT]: {sw.ElapsedMilliseconds} ms م"); 
        sw.Restart(); 

        // The audited paid value is the capped goods payment only, and item changes are attached
        // only when some line changed.
        var auditData = new Dictionary<string, object?>
        {
            ["orderId"] = order.OrderNumber,
            ["paid"] = paidAmount ?? 0,
            ["total"] = order.Total,
            ["date"] = DateTime.UtcNow,
            ["cashDrawerSession"] = cashDrawerSessionId
        };
        if (updateAudit.Count > 0)
            auditData.Add("items", updateAudit);

        await _auditService.LogAsync(AuditActionType.PurchaseOrderCompleted, "PurchaseOrder", order.Id.ToString(), _localization.Get(LocalizationKeys.AuditPOCompleted, LocalizationKeys.PurchasesModule), null, 
            System.Text.Json.JsonSerializer.Serialize(auditData), null);

        Console.WriteLine($"⏱️ A audit log [A AUDIT LOG]: {sw.ElapsedMilliseconds} ms م"); 
        sw.Stop();
        }
        catch (Exception)
        {
            // Rollback is attempted only before the commit, and the original exception is always
            // rethrown.
            if (!committed) await transaction.RollbackAsync();
            throw;
        }
    }
}
