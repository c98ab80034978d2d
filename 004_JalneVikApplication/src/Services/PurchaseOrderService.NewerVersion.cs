/*
 * Manages purchase orders through an EF Core context factory. Each public method opens and
 * disposes its own context, so returned orders are detached and later edits are reattached with
 * Update. Creating an order assigns a monthly sequence number and queues purchase stock
 * transactions. Receiving moves a Pending order to Received: it applies edited quantities, prices,
 * tax and expenses, raises stock and last purchase prices, records batches, reconciles payment
 * transactions and writes cash drawer entries. Voiding undoes a received order's stock and drawer
 * effects before marking it Void. The listing methods share query helpers that include supplier
 * and payment data, and the slower operations report their elapsed time to the slow query logger.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Ledger;
using JalneVik.Infrastructure.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace JalneVik.Application.Services
{
    /// <summary>
    /// Keeps no state between calls apart from the injected services. Every method works on a fresh
    /// context, so tracked entities never carry over from one call to the next.
    /// </summary>
    public class PurchaseOrderService : IPurchaseOrderService
    {
        /// <summary>
        /// Each operation creates its own short-lived context from this factory. Two calls never
        /// share change tracking, and an entity loaded in one call is detached by the time another
        /// call sees it.
        /// </summary>
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuthService _authService;
        private readonly ICashDrawerService _cashDrawerService;
        private readonly IAuditService _auditService;
        private readonly IStringLocalizer _localizer;
        private readonly ISettingsService _settingsService;

        public PurchaseOrderService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuthService authService, ICashDrawerService cashDrawerService, IAuditService auditService, IStringLocalizer localizer, ISettingsService settingsService)
        {
            _contextFactory = contextFactory;
            _authService = authService;
            _cashDrawerService = cashDrawerService;
            _auditService = auditService;
            _localizer = localizer;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Loads every order with its supplier contact, all payments and expenses, newest first.
        /// IgnoreQueryFilters switches off any global filters defined on the model, so orders those
        /// filters would hide are returned as well.
        /// </summary>
        public async Task<IEnumerable<PurchaseOrder>> GetAllAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await PurchaseOrderQueryHelper.WithAllPaymentsIncluded(context.PurchaseOrders, PurchaseOrderQueryHelper.WithSupplierContact(context.PurchaseOrders))
                .Include(o => o.Expenses)
                .IgnoreQueryFilters()
                .OrderByDescending(o => o.CreatedAt)
                .ToListAsync();
        }

        /// <summary>
        /// Returns only Pending orders, newest first. Unlike GetAllAsync it uses
        /// WithPaymentsIncluded, leaves out expenses and keeps the model's query filters, so orders
        /// hidden by those filters do not appear.
        /// </summary>
        public async Task<IEnumerable<PurchaseOrder>> GetPendingAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await PurchaseOrderQueryHelper.WithPaymentsIncluded(context.PurchaseOrders.Where(o => o.Status == PurchaseOrderStatus.Pending), PurchaseOrderQueryHelper.WithSupplierContact(context.PurchaseOrders))
                .OrderByDescending(o => o.CreatedAt)
                .ToListAsync();
        }

        /// <summary>
        /// Includes the same data as GetAllAsync and also bypasses query filters. It returns null
        /// when no order has the given id.
        /// </summary>
        public async Task<PurchaseOrder?> GetByIdAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await PurchaseOrderQueryHelper.WithAllPaymentsIncluded(context.PurchaseOrders, PurchaseOrderQueryHelper.WithSupplierContact(context.PurchaseOrders))
                .Include(o => o.Expenses)
                .IgnoreQueryFilters()
                .FirstOrDefaultAsync(o => o.Id == id);
        }

        /// <summary>
        /// Assigns an order number to a new order, resets its payment state and saves it as
        /// Pending. It then adds purchase stock transactions for its items to the same context.
        /// </summary>
        public async Task<PurchaseOrder> CreateAsync(PurchaseOrder order)
        {
            var stopwatch = Stopwatch.StartNew();
            var currentSettings = _settingsService.CurrentSettings;
            
            // Only assign order number if this is a new order (Id is 0)
            if (order.Id == 0)
            {
                // The prefix is the configured purchase prefix, or "PO" when none is set, followed
                // by a dash and the current local year and month as four digits. The sequence
                // therefore restarts at 1 with each new month.
                var prefix = $"{currentSettings.PurchasePrefix ?? "PO"}-{DateTime.Now:yyMM}";
                
                using var context = await _contextFactory.CreateDbContextAsync();
                // Takes the highest existing number that starts with this month's prefix. The
                // format below zero-pads the sequence to four digits, so for those numbers string
                // order matches numeric order.
                var existingOrder = await context.PurchaseOrders
                    .Where(o => o.OrderNumber.StartsWith(prefix))
                    .OrderByDescending(o => o.OrderNumber)
                    .FirstOrDefaultAsync();
                
                int nextNum = 1;
                if (existingOrder != null)
                {
                    // Skipping the prefix length plus one drops the prefix and the dash that
                    // follows it. If the remainder does not parse, numbering falls back to 1. For
                    // example, if the highest existing number ends in 0041, the new order ends in
                    // 0042.
                    var numStr = existingOrder.OrderNumber.Substring(prefix.Length + 1);
                    if (int.TryParse(numStr, out int parsed))
                        nextNum = parsed + 1;
                }
                order.OrderNumber = $"{prefix}-{nextNum:D4}";
            }
            
            // Whatever the caller supplied, a new order starts unpaid and Pending. Payment amounts
            // and status changes are applied later, by ReceiveOrderAsync.
            if (order.Payment != null) order.Payment.PaidAmount = 0;
            order.Status = PurchaseOrderStatus.Pending;

            // This second context is separate from the one used for numbering above. The order
            // graph passed in is added here as new entities.
            using var saveContext = await _contextFactory.CreateDbContextAsync();
            saveContext.PurchaseOrders.Add(order);
            // The order is saved before the stock rows are built, so the order and its items
            // already have store-generated keys at that point.
            await saveContext.SaveChangesAsync();
            await AddPurchaseStockTransactionsAsync(saveContext, order.Items);
            stopwatch.Stop();
            SlowQueryLogger.TrackQuery("PurchaseOrderService.CreateAsync", stopwatch.ElapsedMilliseconds);
            return order;
        }

        /// <summary>
        /// Builds at most one Purchase stock transaction per distinct product among the items.
        /// Items without a product id, and ids with no matching product, are skipped. The
        /// transactions are only added to the context; this method never saves.
        /// </summary>
        private static async Task AddPurchaseStockTransactionsAsync(JalneVikDbContext context, IEnumerable<PurchaseOrderItem> items)
        {
            var processedProductIds = new HashSet<Guid>();
            foreach (var item in items)
            {
                if (item.ProductId.HasValue)
                {
                    var product = await context.Products.FindAsync(item.ProductId.Value);
                    // The HashSet makes a product that appears on several lines produce a single
                    // transaction, taken from its first line.
                    if (product != null && !processedProductIds.Contains(product.Id))
                    {
                        processedProductIds.Add(product.Id);
                        // The result is looked up by product id. When it has no entry for this
                        // product, the transaction quantity falls back to the item's own quantity.
                        var stockDelta = StockService.G(context, products: new List<Product> { product }, item.PackType, out var _,
                            nonStockableBarcodes: new List<string> { item.Barcode }).GetValueOrDefault(product.Id);
                        context.StockTransactions.Add(new StockTransaction
                        {
                            ProductId = product.Id,
                            Product = product,
                            Type = StockTransactionType.Purchase,
                            Quantity = stockDelta?.Delta ?? ((decimal)item.Quantity),
                            UnitPrice = item.UnitPrice,
                            Date = DateTime.Now
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Update attaches the whole graph reachable from the order and marks it modified. Under EF
        /// Core's rules, related entities whose generated key is unset are inserted instead. The
        /// same instance is returned.
        /// </summary>
        public async Task<PurchaseOrder> UpdateAsync(PurchaseOrder order)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            context.PurchaseOrders.Update(order);
            await context.SaveChangesAsync();
            return order;
        }

        /// <summary>
        /// Items are included so the context tracks them when the order is removed. An id with no
        /// matching order does nothing.
        /// </summary>
        public async Task DeleteAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var order = await context.PurchaseOrders.Include(o => o.Items).FirstOrDefaultAsync(o => o.Id == id);
            if (order != null)
            {
                context.PurchaseOrders.Remove(order);
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// updatedItems is keyed by purchase order item id, and each value holds the entered
        /// quantity, unit price, optional price mode, expiry text and tax for that line. Only a
        /// Pending order is processed. An order that is missing or in any other status skips every
        /// change but still writes the audit entry and the timing.
        /// </summary>
        public async Task ReceiveOrderAsync(int orderId, decimal? paidAmount = null, Dictionary<int, (decimal Quantity, decimal UnitPrice, int? PriceMode, string? ExpiryDate, decimal Tax)> updatedItems = null, int? cashDrawerSessionId = null, PaymentMethod paymentMethod = PaymentMethod.Cash, bool affectsCashDrawer = true, List<PurchaseOrderExpense>? expenses = null)
        {
            var stopwatch = Stopwatch.StartNew();
            using var context = await _contextFactory.CreateDbContextAsync();
            // Items, expenses, payment transactions and supplier payments are all loaded and
            // tracked in this single context. Every edit below is saved through it.
            var order = await context.PurchaseOrders
                .Include(o => o.Items)
                .Include(o => o.Expenses)
                .Include(o => o.Payment)
                .ThenInclude(p => p!.Payments)
                .Include(o => o.Supplier)
                .ThenInclude(s => s.Payments)
                .FirstOrDefaultAsync(o => o.Id == orderId);

            if (order != null && order.Status == PurchaseOrderStatus.Pending)
            {
                order.Status = PurchaseOrderStatus.Received;
                order.ReceivedAt = DateTime.Now;
                
                // The drawer is affected only when the caller allows it, the method is Cash and
                // the paid amount is either unspecified or positive. For example, a Cash payment
                // of 0 gives false, and a null amount gives true.
                var affectsDrawer = !affectsCashDrawer ? false :
                    (paymentMethod == PaymentMethod.Cash &&
                    (paidAmount == null || paidAmount.Value > 0));

                // Runs before the items are edited, so it sees the order's totals as they were
                // loaded from the database.
                JalneVik.Infrastructure.Accounting.PurchaseOrderAccountingService.PurchasePaymentDuringReceive(order, paidAmount, paymentMethod);

                // A non-null list is treated as the complete desired set of expenses. Stored
                // expenses whose ids are absent from it are deleted, entries with id 0 are added
                // to this order, and entries with a positive id overwrite type, amount and
                // shipping company. An empty list deletes every expense, while null leaves them
                // unchanged.
                if (expenses != null)
                {
                    var existingIds = expenses.Where(e => e.Id > 0).Select(e => e.Id).ToHashSet();
                    var toDelete = order.Expenses.Where(e => !existingIds.Contains(e.Id)).ToList();
                    foreach (var del in toDelete) context.PurchaseOrderExpenses.Remove(del);

                    foreach (var newExp in expenses.Where(e => e.Id == 0))
                    {
                        newExp.PurchaseOrderId = order.Id;
                        order.Expenses.Add(newExp);
                    }
                    foreach (var existing in expenses.Where(e => e.Id > 0))
                    {
                        var dbExp = order.Expenses.FirstOrDefault(e => e.Id == existing.Id);
                        if (dbExp != null)
                        {
                            dbExp.ExpenseType = existing.ExpenseType;
                            dbExp.Amount = existing.Amount;
                            dbExp.ShippingCompany = existing.ShippingCompany;
                        }
                    }
                }

                // Only items named in the dictionary are edited and restocked. Keys that match no
                // item on this order are ignored, and items the dictionary leaves out get no stock
                // movement in this branch.
                if (updatedItems != null)
                {
                    var productIds = new HashSet<Guid>();
                    foreach (var itemEntry in updatedItems)
                    {
                        var dbItem = order.Items.FirstOrDefault(i => i.Id == itemEntry.Key);
                        if (dbItem != null)
                        {
                            // The entered quantity is converted to base units for the line's pack
                            // type. That converted value is what gets stored and what drives
                            // stock.
                            decimal userEnteredQuantityInBaseUnits = CommercialPricingMath.ToFinalQuantity(itemEntry.Value.Quantity, dbItem.PackType);
                            // When no price mode is supplied, the line keeps its stored mode.
                            int newMode = itemEntry.Value.PriceMode ?? dbItem.PriceMode;
                            // The order total shifts by the change in this line's total rather
                            // than being recomputed from scratch. For example, if LineTotal gives
                            // 50 for the stored line and 60 for the edited one, TotalAmount rises
                            // by 10.
                            decimal oldLineTotal = CommercialPricingMath.LineTotal(dbItem.UnitPrice, dbItem.Quantity, dbItem.DiscountAmount, dbItem.ServiceCost, dbItem.TaxAmount, dbItem.AdditionalCost, PricingMode: dbItem.PriceMode);
                            decimal newLineTotal = CommercialPricingMath.LineTotal(itemEntry.Value.UnitPrice, itemEntry.Value.Quantity, dbItem.DiscountAmount, dbItem.ServiceCost, itemEntry.Value.Tax, dbItem.AdditionalCost, PricingMode: newMode);
                            decimal totalDiff = newLineTotal - oldLineTotal;
                            order.TotalAmount += totalDiff;

                            dbItem.UnitPrice = itemEntry.Value.UnitPrice;
                            dbItem.Quantity = userEnteredQuantityInBaseUnits;
                            dbItem.PriceMode = newMode;
                            dbItem.TaxAmount = itemEntry.Value.Tax;
                            dbItem.Total = newLineTotal;

                            // There are three cases. Virtual products get a stock transaction
                            // through the pack-type path. Non-virtual products without a pack type
                            // have StockQuantity raised directly and a transaction logged.
                            // Non-virtual products with a pack type get no stock change here.
                            if (dbItem.ProductId.HasValue)
                            {
                                var product = await context.Products.FindAsync(dbItem.ProductId.Value);
                                if (product != null && product.IsVirtual)
                                {
                                    int unitsPerBase = PackTypeMode2Service.GetUnitsPerBase(product, dbItem.PackType);
                                    decimal stockQty = PackTypeMode2Service.ConvertToStock(userEnteredQuantityInBaseUnits, dbItem.PackType, unitsPerBase);
                                    // Only one stock transaction is written per product per
                                    // receive, but the last purchase price below is still checked
                                    // for every line of that product.
                                    if (!productIds.Contains(product.Id))
                                    {
                                        productIds.Add(product.Id);
                                        var stockDelta = StockService.G(context, products: new List<Product> { product }, dbItem.PackType, out var _,
                                            nonStockableBarcodes: new List<string> { dbItem.Barcode }).GetValueOrDefault(product.Id);
                                        context.StockTransactions.Add(new StockTransaction
                                        {
                                            ProductId = product.Id,
                                            Product = product,
                                            Type = StockTransactionType.Purchase,
                                            Quantity = stockDelta?.Delta ?? (decimal)stockQty,
                                            UnitPrice = itemEntry.Value.UnitPrice,
                                            Date = DateTime.Now
                                        });
                                    }
                                    // Update is called only when the price actually changes, which
                                    // keeps unchanged virtual products out of the update.
                                    if (product.LastPurchasePrice != itemEntry.Value.UnitPrice)
                                    {
                                        product.LastPurchasePrice = itemEntry.Value.UnitPrice;
                                        context.Products.Update(product);
                                    }
                                }
                                else if (product != null && dbItem.PackType == null)
                                {
                                    // Stock rises by the base-unit quantity. The product is marked
                                    // for update even when only its stock changed.
                                    product.StockQuantity += userEnteredQuantityInBaseUnits;
                                    if (product.LastPurchasePrice != itemEntry.Value.UnitPrice)
                                        product.LastPurchasePrice = itemEntry.Value.UnitPrice;
                                    context.Products.Update(product);
                                    context.StockTransactions.Add(new StockTransaction { ProductId = product.Id, Product = product, Quantity = userEnteredQuantityInBaseUnits, UnitPrice = itemEntry.Value.UnitPrice, Date = DateTime.Now, Type = StockTransactionType.Purchase });
                                }
                            }
                            // A batch is recorded only when the expiry text parses as a date. The
                            // item's barcode becomes the batch number, or a ticks-based name when
                            // the barcode is null. The parsed date is tagged as local time.
                            if (!string.IsNullOrEmpty(itemEntry.Value.ExpiryDate) && DateTime.TryParse(itemEntry.Value.ExpiryDate, out DateTime expDate))
                                context.ProductBatches.Add(new ProductBatch { ProductId = dbItem.ProductId!.Value, BatchNumber = dbItem.Barcode ?? "BATCH-" + DateTime.Now.Ticks, ExpiryDate = DateTime.SpecifyKind(expDate, DateTimeKind.Local), StockQuantity = userEnteredQuantityInBaseUnits });
                        }
                    }
                }
                else
                {
                    // With no edits, every item is received exactly as stored, with the same three
                    // stock cases and the same per-product deduplication as the edited branch
                    // above.
                    var productIds = new HashSet<Guid>();
                    foreach (var dbItem in order.Items)
                    {
                        if (dbItem.ProductId.HasValue)
                        {
                            var product = await context.Products.FindAsync(dbItem.ProductId.Value);
                            if (product != null && product.IsVirtual)
                            {
                                int unitsPerBase = PackTypeMode2Service.GetUnitsPerBase(product, dbItem.PackType);
                                decimal stockQty = PackTypeMode2Service.ConvertToStock(dbItem.Quantity, dbItem.PackType, unitsPerBase);
                                if (!productIds.Contains(product.Id))
                                {
                                    productIds.Add(product.Id);
                                    var stockDelta = StockService.G(context, products: new List<Product> { product }, dbItem.PackType, out var _,
                                        nonStockableBarcodes: new List<string> { dbItem.Barcode }).GetValueOrDefault(product.Id);
                                    context.StockTransactions.Add(new StockTransaction
                                    {
                                        ProductId = product.Id,
                                        Product = product,
                                        Type = StockTransactionType.Purchase,
                                        Quantity = stockDelta?.Delta ?? (decimal)stockQty,
                                        UnitPrice = dbItem.UnitPrice,
                                        Date = DateTime.Now
                                    });
                                }
                                if (product.LastPurchasePrice != dbItem.UnitPrice)
                                {
                                    product.LastPurchasePrice = dbItem.UnitPrice;
                                    context.Products.Update(product);
                                }
                            }
                            else if (product != null && dbItem.PackType == null)
                            {
                                product.StockQuantity += dbItem.Quantity;
                                if (product.LastPurchasePrice != dbItem.UnitPrice)
                                    product.LastPurchasePrice = dbItem.UnitPrice;
                                context.Products.Update(product);
                                context.StockTransactions.Add(new StockTransaction { ProductId = product.Id, Product = product, Quantity = dbItem.Quantity, UnitPrice = dbItem.UnitPrice, Date = DateTime.Now, Type = StockTransactionType.Purchase });
                            }
                        }
                    }
                }

                // The first save persists the new status, expense changes, item edits, product
                // changes, stock transactions and batches. This happens before payment
                // transactions are reconciled.
                await context.SaveChangesAsync();

                // Maintain the Payment transaction set from the paid amount
                if (order.PaidAmount > 0 && !(order.Payment?.Payments.Any(p => p.Method == paymentMethod && Math.Abs(p.Amount - order.PaidAmount) < 0.0001m) ?? false))
                {
                    order.Payment?.Payments.Add(new PaymentTransaction
                    {
                        Amount = order.PaidAmount,
                        Method = paymentMethod,
                        PaidAt = DateTime.Now
                    });
                }
                // Transactions with this method are made to add up to PaidAmount. For example,
                // with PaidAmount 100 and matching transactions totalling 60, the last one grows
                // by 40. If they total 130, the last one is removed instead, and the remainder is
                // not readjusted.
                var adjustedPayments = order.Payment?.Payments
                    .Where(p => p.Method == paymentMethod)
                    .ToList();

                if (adjustedPayments?.Any() == true)
                {
                    var adjustedTotal = adjustedPayments.Sum(p => p.Amount);
                    var delta = order.PaidAmount - adjustedTotal;
                    if (delta > 0)
                        adjustedPayments.Last().Amount += delta;
                    else if (delta < 0)
                        order.Payment!.Payments.Remove(adjustedPayments.Last());
                }

                if (order.Status == PurchaseOrderStatus.Received)
                {
                    order.Status = PurchaseOrderStatus.Received;
                    // The fully-paid flag is computed after the item edits have adjusted
                    // TotalAmount. For example, 100 paid on a total of 120 leaves it false. The
                    // second save persists this flag together with the payment changes.
                    order.IsFullyPaid = order.PaidAmount >= order.TotalAmount;
                    order.ReceivedAt = DateTime.Now;
                    await context.SaveChangesAsync();
                }

                if (affectsDrawer)
                {
                    // With no paid amount given, the whole order total is treated as the amount
                    // paid out.
                    var amountToDeduct = paidAmount ?? order.TotalAmount;
                    string notes = _localizer.Get("cashdrawer.reason.purchasereceiving", "Purchase Receiving", order.OrderNumber ?? order.Id.ToString());
                    // For a store currency other than IQD, the note gets a USD figure. The divisor
                    // is the configured exchange rate when the base currency is USD, and a fixed
                    // 1500 otherwise. For example, 30000 at 1500 appends "(20.00 USD)".
                    if (_settingsService.CurrentSettings.StoreCurrency != "IQD")
                    {
                        var curRate = _settingsService.CurrentSettings.BaseCurrency == "USD" ? _settingsService.CurrentSettings.ExchangeRate : 1500m;
                        notes += " " + $" ({amountToDeduct / curRate:N2} USD)";
                    }
                    var drawerSession = await _cashDrawerService.GetCurrentSessionAsync();
                    var drawerId = cashDrawerSessionId;
                    var transactionType = CashDrawerTransactionType.SupplierPayment;

                    // Cash already in drawer for this order here.
                    if (drawerSession != null && drawerId == null)
                    {
                        // Computes the net drawer amount already recorded for this order, counting
                        // refunds as positive and payments as negative. This cap applies only when
                        // a session is open and no session id was passed.
                        var cashInOnDrawer = await context.CashDrawerTransactions
                            .Where(t => t.PurchaseOrderId == order.Id &&
                                       (t.Type == CashDrawerTransactionType.SupplierPayment ||
                                        t.Type == CashDrawerTransactionType.SupplierRefund))
                            .GroupBy(t => t.Id)
                            .Select(g => g.Sum(t => t.Type == CashDrawerTransactionType.SupplierRefund ? t.Amount : -t.Amount))
                            .SumAsync();
                        // Capping at the net amount changes the outcome. With no earlier rows the
                        // net is 0, so a positive amount becomes 0 and nothing is recorded. After
                        // an earlier payment of 50000 the net is -50000, and the refund path below
                        // is taken.
                        amountToDeduct = Math.Min(amountToDeduct, cashInOnDrawer);
                    }

                    // Reverse a paid return that was previously deducted from the drawer.
                    if (drawerSession != null && drawerId == null && amountToDeduct < 0)
                    {
                        var link = order.Id;

                        var returnAmount = Math.Abs(amountToDeduct);
                        var priorReturnCount = await context.CashDrawerTransactions
                            .CountAsync(t => t.PurchaseOrderId == order.Id &&
                                             t.Type == CashDrawerTransactionType.SupplierRefund);

                        await _cashDrawerService.AddTransactionAsync(
                            CashDrawerTransactionType.SupplierRefund,
                            returnAmount,
                            $"{notes} ({priorReturnCount + 1})",
                            link);
                    }
                    else if (amountToDeduct != 0)
                    {
                        // Non-cash payments are recorded without a session id. Cash payments pass
                        // the caller's session id, which may be null.
                        if (paymentMethod != PaymentMethod.Cash)
                        {
                            await _cashDrawerService.AddTransactionAsync(
                                transactionType,
                                amountToDeduct,
                                notes,
                                order.Id,
                                null,
                                paymentMethod);
                        }
                        else
                        {
                            await _cashDrawerService.AddTransactionAsync(
                                transactionType,
                                amountToDeduct,
                                notes,
                                order.Id,
                                drawerId,
                                paymentMethod);
                        }
                    }
                }
                else if (paymentMethod == PaymentMethod.FastPay)
                {
                    // Reached only when the drawer flag above is false and the method is FastPay.
                    // The same amount and note rules apply, but there is no cap and no session id,
                    // and nothing is recorded unless the caller allows drawer effects.
                    var amountToDeduct = paidAmount ?? order.TotalAmount;
                    string notes = _localizer.Get("cashdrawer.reason.purchasereceiving", "Purchase Receiving", order.OrderNumber ?? order.Id.ToString());
                    if (_settingsService.CurrentSettings.StoreCurrency != "IQD")
                    {
                        var curRate = _settingsService.CurrentSettings.BaseCurrency == "USD" ? _settingsService.CurrentSettings.ExchangeRate : 1500m;
                        notes += " " + $" ({amountToDeduct / curRate:N2} USD)";
                    }
                    var drawerId = cashDrawerSessionId;
                    var transactionType = CashDrawerTransactionType.SupplierPayment;

                    if (affectsCashDrawer)
                    {
                        await _cashDrawerService.AddTransactionAsync(
                            transactionType,
                            amountToDeduct,
                            notes,
                            order.Id,
                            null,
                            paymentMethod);
                    }
                }
            }
            // Written even when the order was missing or not Pending, so a log entry does not
            // prove that anything changed.
            await _auditService.LogAsync("POReceive", $"PO #{orderId} received.");
            stopwatch.Stop();
            SlowQueryLogger.TrackQuery("PurchaseOrderService.ReceiveOrderAsync", stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Permission is checked before anything is loaded, and a failure throws
        /// UnauthorizedAccessException. A missing order does nothing and writes no audit entry. An
        /// order in Return status throws. Only a Received order has stock and drawer effects
        /// reversed; any other status is simply marked Void.
        /// </summary>
        public async Task VoidOrderAsync(int orderId, int userId, string reason)
        {
            var stopwatch = Stopwatch.StartNew();
            if (!await _authService.IsUserInPermissionGroupAsync(userId, "VoidPO"))
            {
                throw new UnauthorizedAccessException(_localizer.Get("po.voiderror.nopermission", "User does not have permission to void Purchase Orders."));
            }

            using var context = await _contextFactory.CreateDbContextAsync();
            var order = await context.PurchaseOrders
                .Include(o => o.Items)
                .Include(o => o.Expenses)
                .Include(o => o.Payment)
                .ThenInclude(p => p!.Payments)
                .Include(o => o.Supplier)
                .ThenInclude(s => s.Payments)
                .FirstOrDefaultAsync(o => o.Id == orderId);

            if (order != null)
            {
                if (order.Status == PurchaseOrderStatus.Return)
                {
                    throw new InvalidOperationException(_localizer.Format("po.voiderror.returns", "Cannot void a fully returned order. It has {0} return records associated with it. Please reverse the returns first before voiding.", order.PaidAmount));
                }

                if (order.Status == PurchaseOrderStatus.Received)
                {
                    // 1. Reverse Stock
                    var productIds = new HashSet<Guid>();
                    // Reverses stock per item. Virtual products get one warehouse adjustment and
                    // one negative transaction per distinct product. Non-virtual products lose
                    // each item's stored quantity whatever its pack type.
                    foreach (var item in order.Items)
                    {
                        if (item.ProductId.HasValue)
                        {
                            var product = await context.Products.FindAsync(item.ProductId.Value);
                            if (product != null && product.IsVirtual)
                            {
                                int unitsPerBase = PackTypeMode2Service.GetUnitsPerBase(product, item.PackType);
                                decimal stockQty = PackTypeMode2Service.ConvertToStock(item.Quantity, item.PackType, unitsPerBase);
                                if (!productIds.Contains(product.Id))
                                {
                                    productIds.Add(product.Id);
                                    var reversed = StockService.G(context, products: new List<Product> { product }, item.PackType, out var _,
                                        nonStockableBarcodes: new List<string> { item.Barcode }).GetValueOrDefault(product.Id);
                                    // When the lookup has no entry for the product, the warehouse
                                    // and the transaction both fall back to the negated converted
                                    // stock quantity.
                                    WarehouseInventoryService.Apply(context, product.Id, reversed?.WarehouseQty ?? -(decimal)stockQty);
                                    context.StockTransactions.Add(new StockTransaction
                                    {
                                        ProductId = product.Id,
                                        Product = product,
                                        Type = StockTransactionType.Purchase,
                                        Quantity = reversed?.Delta ?? -(decimal)stockQty,
                                        UnitPrice = 0,
                                        Date = DateTime.Now
                                    });
                                }
                            }
                            else if (product != null)
                            {
                                product.StockQuantity -= item.Quantity;
                                context.Products.Update(product);
                                context.StockTransactions.Add(new StockTransaction { ProductId = product.Id, Product = product, Quantity = -item.Quantity, UnitPrice = 0, Date = DateTime.Now, Type = StockTransactionType.Purchase });
                            }
                        }
                    }

                    // 2. Adjust Cash Drawer
                    var amountToAdjust = JalneVik.Infrastructure.Ledger.VoidAdjustmentService.EffectiveRecordedAmount(JalneVik.Infrastructure.Accounting.PurchaseOrderAccountingService.PurchaseCashImpact(order));

                    if (amountToAdjust != 0)
                    {
                        var currentSession = await _cashDrawerService.GetCurrentSessionAsync();
                        if (currentSession != null)
                        {
                            // A negative paid amount is recorded as a supplier payment, and
                            // anything else as a supplier refund. The row goes straight into this
                            // context rather than through the drawer service, so the single save
                            // below persists it.
                            var cashType = order.PaidAmount < 0 ? CashDrawerTransactionType.SupplierPayment : CashDrawerTransactionType.SupplierRefund;
                            var voidNotes = _localizer.Format("po.capacity.void", "Void PO #{0} - {1}", order.OrderNumber, reason);
                            await context.CashDrawerTransactions.AddAsync(new CashDrawerTransaction
                            {
                                SessionId = currentSession.Id,
                                Type = cashType,
                                Amount = amountToAdjust,
                                TransactionDate = DateTime.Now,
                                Notes = voidNotes,
                                PurchaseOrderId = order.Id
                            });
                        }
                    }
                }

                // The status changes even for orders that were never received. The final save
                // persists the status, cost and discount resets, stock reversals and the drawer
                // row together.
                order.Status = PurchaseOrderStatus.Void;
                order.AdditionalCost = 0; // Zero out additional cost from Total
                order.TotalDiscountPercent = 0;
                order.TotalDiscountAmount = 0;
                await context.SaveChangesAsync();
                await _auditService.LogAsync("POVoid", $"PO #{orderId} voided, {reason}");
            }
            stopwatch.Stop();
            SlowQueryLogger.TrackQuery("PurchaseOrderService.VoidOrderAsync", stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Writes a supplier payment for an order. Nothing happens when the order or its supplier
        /// is missing, or when the amount is 0. A null amount passes the check and is stored as 0.
        /// A negative amount also gets a linked drawer transaction id from the refund service
        /// before saving.
        /// </summary>
        private async Task AddSupplierPaymentAsync(int orderId, string notes, decimal? amount = 0m)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var order = await context.PurchaseOrders.Include(o => o.Supplier).FirstOrDefaultAsync(o => o.Id == orderId);
            if (order?.Supplier != null && amount != 0)
            {
                var entry = new SupplierPayment
                {
                    SupplierId = order.SupplierId,
                    ContactName = order.Supplier.Name,
                    Amount = amount ?? 0,
                    PurchaseOrderId = order.Id,
                    Notes = notes,
                    TransactionDate = DateTime.Now
                };
                context.SupplierPayments.Add(entry);
                if (amount < 0)
                {
                    entry.CashDrawerTransactionId =
                        JalneVik.Infrastructure.Ledger.PurchaseRefundService.BankCashRefund(context, entry);
                }

                await context.SaveChangesAsync();
                await _auditService.LogAsync(
                    "SupplierPayment",
                    _localizer.Format("po.supplierpayment.update", "Supplier #{0} PO #{1} amount: {2}", order.SupplierId, order.Id, amount));
                // The supplier's balance is invalidated only after the payment is saved and
                // audited.
                JalneVik.Infrastructure.Data.SupplierBalanceInvalidation.InvalidateForSupplier(context, order.SupplierId);
            }
        }

        /// <summary>
        /// Filters twice. The database query keeps orders marked not fully paid, plus those with a
        /// positive paid amount but no payment transactions. The in-memory pass also requires
        /// TotalAmount above PaidAmount for the not-fully-paid orders. Results are sorted by
        /// outstanding amount, largest first.
        /// </summary>
        public async Task<IEnumerable<PurchaseOrder>> GetUnpaidBySupplierIdAsync(int supplierId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var orders = await PurchaseOrderQueryHelper.WithPaymentsIncluded(context.PurchaseOrders.Where(o => o.SupplierId == supplierId && (o.IsFullyPaid == false || (!o.Payment!.Payments.Any() && o.PaidAmount > 0))), PurchaseOrderQueryHelper.WithSupplierContact(context.PurchaseOrders).Include(o => o.Supplier))
                .OrderByDescending(o => o.TotalAmount - o.PaidAmount)
                .ToListAsync();
            // && binds tighter than ||. So an order flagged unpaid with 120 paid on a total of 100
            // is dropped, unless it has no transactions and a positive paid amount.
            return orders.Where(o => !o.IsFullyPaid && o.TotalAmount > o.PaidAmount || !o.Payment.Payments.Any() && o.PaidAmount > 0);
        }

        /// <summary>
        /// Normalize runs before anything reads the query object. The filters then narrow a query
        /// that includes supplier contact, all payments and expenses and ignores model query
        /// filters, and the sorted result is paged by page number and page size.
        /// </summary>
        public async Task<PagedResult<PurchaseOrder>> QueryAsync(PurchaseOrderListQuery q)
        {
            q.Normalize();
            using var context = await _contextFactory.CreateDbContextAsync();

            var query = PurchaseOrderQueryHelper.WithAllPaymentsIncluded(context.PurchaseOrders, PurchaseOrderQueryHelper.WithSupplierContact(context.PurchaseOrders)).Include(o => o.Expenses).IgnoreQueryFilters();

            if (q.SupplierId.HasValue)
                query = query.Where(o => o.SupplierId == q.SupplierId.Value);

            if (q.Status.HasValue)
                query = query.Where(o => o.Status == q.Status.Value);

            var trimmed = q.SearchText?.Trim();
            if (!string.IsNullOrWhiteSpace(trimmed))
            {
                // The trimmed text is matched against the order number, the linked supplier's
                // name, or the supplier name stored on the order.
                query = query.Where(o => o.OrderNumber.Contains(trimmed) || (o.Supplier != null && o.Supplier.Name.Contains(trimmed)) || (o.SupplierName != null && o.SupplierName.Contains(trimmed)));
            }

            if (q.From.HasValue)
            {
                var from = q.From.Value;
                // The date filters use the received date for Received orders that have one, and
                // the creation date otherwise. For example, a Received order created on the 1st
                // and received on the 5th matches a From of the 3rd.
                query = query.Where(o => (o.Status == PurchaseOrderStatus.Received && o.ReceivedAt.HasValue ? o.ReceivedAt.Value.Date : o.CreatedAt.Date) >= from);
            }

            if (q.To.HasValue)
            {
                var to = q.To.Value;
                query = query.Where(o => (o.Status == PurchaseOrderStatus.Received && o.ReceivedAt.HasValue ? o.ReceivedAt.Value.Date : o.CreatedAt.Date) <= to);
            }

            // Sorting by "actiondate" uses the same received-or-created timestamp as the date
            // filters.
            if (q.SortBy == "actiondate")
            {
                query = q.SortDescending
                    ? query.OrderByDescending(o => o.Status == PurchaseOrderStatus.Received && o.ReceivedAt.HasValue ? o.ReceivedAt.Value : o.CreatedAt)
                    : query.OrderBy(o => o.Status == PurchaseOrderStatus.Received && o.ReceivedAt.HasValue ? o.ReceivedAt.Value : o.CreatedAt);
            }
            else
            {
                IOrderedQueryable<PurchaseOrder> orderedQuery = null;
                // Starts a new ordering, or chains ThenBy when an ordering already exists. Unknown
                // sort keys fall through to the default of sorting by creation time.
                IOrderedQueryable<PurchaseOrder> ApplyOrder<TKey>(Expression<Func<PurchaseOrder, TKey>> key, bool descending)
                {
                    if (orderedQuery != null)
                        return descending ? orderedQuery.ThenByDescending(key) : orderedQuery.ThenBy(key);
                    return descending ? query.OrderByDescending(key) : query.OrderBy(key);
                }

                switch (q.SortBy)
                {
                    case "ordernumber":
                        orderedQuery = ApplyOrder(o => o.OrderNumber, q.SortDescending);
                        break;
                    case "totalamount":
                        orderedQuery = ApplyOrder(o => o.TotalAmount, q.SortDescending);
                        break;
                    default:
                        orderedQuery = ApplyOrder(o => o.CreatedAt, q.SortDescending);
                        break;
                }

                query = orderedQuery;
            }

            return await query.ToPagedResultAsync(q.PageNumber, q.PageSize);
        }
    }
}
