/*
 * Manages purchase orders from creation to receipt or cancellation: it lists and loads orders,
 * creates and edits pending ones, soft-deletes them, receives them into stock and supplier debt,
 * and voids them. Each public method opens its own short-lived context from the factory, so no
 * tracked entities are shared between calls. ReceiveOrderAsync turns order lines into base-unit
 * stock, stock movements, expense rows, a supplier payment and a debt increase, and VoidOrderAsync
 * reverses these using the Total and PaidAmount that receipt stored. Writing methods save first
 * and only then log to the user's cash drawer session and the audit service, so a failure in those
 * later steps leaves the saved change in place.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class PurchaseOrderService : IPurchaseOrderService
    {
        /// <summary>
        /// Used once per call to create a fresh context that is disposed when the method returns,
        /// so entities returned by one method are not tracked by any other.
        /// </summary>
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuthService _authService;
        private readonly ICashDrawerService _cashDrawerService;
        private readonly IAuditService _auditService;
        private readonly JalneVik.Core.Interfaces.IStringLocalizer _localizer;

        public PurchaseOrderService(
            IDbContextFactory<JalneVikDbContext> contextFactory, 
            IAuthService authService,
            ICashDrawerService cashDrawerService,
            IAuditService auditService,
            JalneVik.Core.Interfaces.IStringLocalizer localizer)
        {
            _contextFactory = contextFactory;
            _authService = authService;
            _cashDrawerService = cashDrawerService;
            _auditService = auditService;
            _localizer = localizer;
        }

        /// <summary>
        /// Returns every order the context's query filters allow, newest first, with supplier and
        /// lines loaded but not their products; the results are untracked, so changing them has no
        /// effect on the database.
        /// </summary>
        public async Task<IEnumerable<PurchaseOrder>> GetAllAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.PurchaseOrders
                .AsNoTracking()
                .Include(po => po.Supplier)
                .Include(po => po.Items)
                .OrderByDescending(po => po.OrderDate)
                .ToListAsync();
        }

        /// <summary>
        /// Unlike GetAllAsync, this does not load the lines, so Items on the returned orders is not
        /// populated from the database.
        /// </summary>
        public async Task<IEnumerable<PurchaseOrder>> GetPendingAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.PurchaseOrders
                .AsNoTracking()
                .Include(po => po.Supplier)
                .Where(po => po.Status == PurchaseOrderStatus.Pending)
                .OrderByDescending(po => po.OrderDate)
                .ToListAsync();
        }

        /// <summary>
        /// IgnoreQueryFilters lets this load an order that GetAllAsync would hide behind a global
        /// filter. Each product's Units and Barcodes need their own Include chain starting from
        /// Items, because one ThenInclude path cannot branch into two collections. Returns null for
        /// an unknown id.
        /// </summary>
        public async Task<PurchaseOrder?> GetByIdAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.PurchaseOrders
                .AsNoTracking()
                .IgnoreQueryFilters()
                .Include(po => po.Supplier)
                .Include(po => po.Items).ThenInclude(i => i.Product).ThenInclude(p => p.Units)
                .Include(po => po.Items).ThenInclude(i => i.Product).ThenInclude(p => p.Barcodes)
                .Include(po => po.Expenses)
                .FirstOrDefaultAsync(po => po.Id == id);
        }

        /// <summary>
        /// Inserts the order as given, lines and expenses included, but always as Pending and with
        /// OrderDate set to the current UTC time, whatever the caller passed in.
        /// </summary>
        public async Task<PurchaseOrder> CreateAsync(PurchaseOrder order)
        {
            // The stopwatch is restarted after each step, so each [PERF] console line shows that
            // step's time alone and not a running total.
            var sw = System.Diagnostics.Stopwatch.StartNew();
            using var context = await _contextFactory.CreateDbContextAsync();
            // Generate simple order number
            if (string.IsNullOrEmpty(order.OrderNumber))
            {
                // A caller-supplied number is kept. Otherwise the number is "PO-", the local date
                // as eight digits (year, month, day), a hyphen, and the first four characters of a
                // new GUID in upper case. Orders created on the same day are told apart only by
                // those four characters.
                order.OrderNumber = $"PO-{DateTime.Now:yyyyMMdd}-{Guid.NewGuid().ToString().Substring(0, 4).ToUpper()}";
            }

            order.Status = PurchaseOrderStatus.Pending;
            order.OrderDate = DateTime.UtcNow;
            
            context.PurchaseOrders.Add(order);
            // The cash drawer log and audit entry below use order.Id, so they must come after this
            // save, which fills in the key the database assigns.
            await context.SaveChangesAsync();
            Console.WriteLine($"[PERF] PO Create - DB Save: {sw.ElapsedMilliseconds}ms");
            sw.Restart();

            // Writes nothing if no user is signed in or the user has no open drawer session, and
            // never throws; see LogPurchaseOrderAction.
            await LogPurchaseOrderAction(order.Id, _localizer.Get("PurchaseOrder_Legacy_092", "en"));
            Console.WriteLine($"[PERF] PO Create - CashDrawer Log: {sw.ElapsedMilliseconds}ms");
            sw.Restart();
            
            // Audit Log
            var newValues = System.Text.Json.JsonSerializer.Serialize(new 
            { 
                OrderNumber = order.OrderNumber, 
                SupplierId = order.SupplierId.ToString(), 
                Total = order.Total, 
                OrderDate = order.OrderDate,
                ItemsCount = order.Items?.Count ?? 0
            });
            // The audit service is called after the insert is saved, so an exception here reaches
            // the caller even though the order already exists.
            await _auditService.LogAsync(AuditActionType.PurchaseOrderCreated, "PurchaseOrder", order.Id.ToString(), _localizer.Get("PurchaseOrder_Legacy_092", "en"), null, newValues);
            Console.WriteLine($"[PERF] PO Create - Audit Log: {sw.ElapsedMilliseconds}ms");
            sw.Stop();

            return order;
        }

        /// <summary>
        /// Copies an edited order onto the stored one and syncs its lines and expenses. The method
        /// returns the tracked entity it loaded, not the argument. Received orders are rejected.
        /// The order number, order date and received date are always kept from the database. Status
        /// changes only when a Pending order is being cancelled.
        /// </summary>
        public async Task<PurchaseOrder> UpdateAsync(PurchaseOrder order)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            using var context = await _contextFactory.CreateDbContextAsync();
            // The query is tracked so that the SetValues call and the edits to the loaded lines
            // and expenses are all written by the single SaveChangesAsync below. Products are
            // loaded only to give names and images to the audit entries for removed and changed
            // lines.
            var existingOrder = await context.PurchaseOrders
                .IgnoreQueryFilters()
                .Include(po => po.Items).ThenInclude(i => i.Product)
                .FirstOrDefaultAsync(po => po.Id == order.Id);

            // The check for a missing order comes before the status check, so an unknown id gets
            // this generic exception and never the localized Received message.
            if (existingOrder == null) throw new Exception($"Order with ID {order.Id} not found");

            if (existingOrder.Status == PurchaseOrderStatus.Received) 
                throw new InvalidOperationException(_localizer.Get("PurchaseOrder_Legacy_213"));

            // Capture old state
            var oldNotes = existingOrder.Notes;
            // These values are read before SetValues overwrites the tracked entity; the change
            // list below compares them with the incoming order.
            var oldOrderDate = existingOrder.OrderDate;
            var oldSupplierId = existingOrder.SupplierId;
            var oldStatus = existingOrder.Status;
            var oldTotal = existingOrder.Total;
            var oldPaidAmount = existingOrder.PaidAmount;

            // Preserve original order number and dates
            order.OrderNumber = existingOrder.OrderNumber;
            order.OrderDate = existingOrder.OrderDate;
            order.ReceivedDate = existingOrder.ReceivedDate; // Preserve received date

            // Keep the stored status unless a pending order is being cancelled
            if (order.Status != PurchaseOrderStatus.Cancelled || existingOrder.Status != PurchaseOrderStatus.Pending)
            {
                // Example: stored Pending with incoming Cancelled keeps Cancelled; stored Pending
                // with incoming Received, or stored Cancelled with incoming Pending, keeps the
                // stored status. So this method can only move an order from Pending to Cancelled.
                order.Status = existingOrder.Status;
            }
            
            // Keep existing notes when none are sent
            if (order.Notes == null)
            {
                // An empty string counts as sent and clears the notes; only null keeps the stored
                // text.
                order.Notes = existingOrder.Notes;
            }

            // SetValues copies only scalar properties, so Total and PaidAmount are taken from the
            // caller as given and are not recomputed from the lines. The Items and Expenses
            // collections are synced by hand below.
            context.Entry(existingOrder).CurrentValues.SetValues(order);

            // Track Changes
            var changes = new List<string>();
            var itemChanges = new List<object>();

            if (oldNotes != order.Notes) changes.Add($"Updated Notes: '{oldNotes}' -> '{order.Notes}'");
            if (oldOrderDate != order.OrderDate) changes.Add($"Updated Date: {oldOrderDate} -> {order.OrderDate}");
            if (oldSupplierId != order.SupplierId) changes.Add($"Updated Supplier: {oldSupplierId} -> {order.SupplierId}");
            if (oldStatus != order.Status) changes.Add($"Updated Status: {oldStatus} -> {order.Status}");
            if (oldTotal != order.Total) changes.Add($"Updated Total: {oldTotal} -> {order.Total}");
            if (oldPaidAmount != order.PaidAmount) changes.Add($"Updated PaidAmount: {oldPaidAmount} -> {order.PaidAmount}");
            
            // Handle Items: Delete missing ones
            existingOrder.Items ??= new List<PurchaseOrderItem>();
            // Ids of 0 or less mark lines added in the UI, so they are left out of this set. A
            // null Items list yields an empty set, which removes every stored line.
            var newIds = order.Items?.Select(i => i.Id).Where(id => id > 0).ToHashSet() ?? new HashSet<int>();
            var itemsToRemove = existingOrder.Items.Where(i => i.Id > 0 && !newIds.Contains(i.Id)).ToList();
            
            if (itemsToRemove.Count > 0)
            {
                foreach (var it in itemsToRemove) 
                {
                    // Track Removal
                    itemChanges.Add(new 
                    { 
                        type = "Remove", 
                        name = (it.Product?.Name ?? "Unknown") + (it.ProductUnitId.HasValue ? $" ({it.UnitName})" : ""), 
                        image = it.Product?.ImagePath,
                        oldQty = it.Quantity, 
                        newQty = 0, 
                        oldCost = it.UnitCost, 
                        newCost = 0
                    });

                    // Taking the line out of the tracked collection is what removes it. Whether EF
                    // deletes the row or only clears its foreign key depends on the relationship's
                    // configuration.
                    existingOrder.Items.Remove(it);
                }
            }
            
            // Update/Add Items
            foreach (var newItem in order.Items ?? Enumerable.Empty<PurchaseOrderItem>())
            {
                PurchaseOrderItem? existingItem = null;
                if (newItem.Id > 0)
                {
                    // An incoming id that matches no stored line gives null here. That line then
                    // goes through the add path, and its id is reset to 0.
                    existingItem = existingOrder.Items.FirstOrDefault(i => i.Id == newItem.Id);
                }

                if (existingItem != null)
                {
                    // Track Update
                    if (existingItem.Quantity != newItem.Quantity || 
                        existingItem.UnitCost != newItem.UnitCost ||
                        existingItem.ProductUnitId != newItem.ProductUnitId) // Track unit change
                    {
                        itemChanges.Add(new 
                        { 
                            type = "Update", 
                            name = (existingItem.Product?.Name ?? "Unknown") + (newItem.ProductUnitId.HasValue ? $" ({newItem.UnitName})" : ""), 
                            image = existingItem.Product?.ImagePath,
                            oldQty = existingItem.Quantity, 
                            newQty = newItem.Quantity, 
                            oldCost = existingItem.UnitCost, 
                            newCost = newItem.UnitCost
                        });
                    }

                    // Total is copied from the caller and not computed as Quantity × UnitCost,
                    // unlike the receive path.
                    existingItem.Quantity = newItem.Quantity;
                    existingItem.UnitCost = newItem.UnitCost;
                    existingItem.Total = newItem.Total;
                    existingItem.ProductUnitId = newItem.ProductUnitId;
                    existingItem.UnitName = newItem.UnitName;
                    existingItem.ConversionFactor = newItem.ConversionFactor;
                }
                else
                {
                    // Track Add
                    var product = await context.Products.FindAsync(newItem.ProductId);
                    itemChanges.Add(new 
                    { 
                        type = "Add", 
                        name = (product?.Name ?? "Unknown") + (newItem.ProductUnitId.HasValue ? $" ({newItem.UnitName})" : ""), 
                        image = product?.ImagePath,
                        oldQty = 0,
                        newQty = newItem.Quantity,
                        oldCost = 0,
                        newCost = newItem.UnitCost
                    });

                    // Ensure ID is 0
                    newItem.Id = 0; 
                    // The line is tied to the order by explicit key and added to the tracked
                    // collection, so the save inserts it under this order.
                    newItem.PurchaseOrderId = existingOrder.Id;
                    newItem.Product = null; // Prevent EF attempting to save/update the related entity with nulls
                    existingOrder.Items.Add(newItem);
                }
            }
            // Sync Expenses
            existingOrder.Expenses ??= new List<PurchaseOrderExpense>();
            
            // We know ID 0 indicates a new expense being added from UI
            var newExpenseIds = order.Expenses?.Where(e => e.Id > 0).Select(e => e.Id).ToHashSet() ?? new HashSet<int>();
            // Unlike the item rule, ids are not filtered here, so any stored expense missing from
            // the incoming set is removed. A null Expenses list removes them all.
            var expensesToRemove = existingOrder.Expenses.Where(e => !newExpenseIds.Contains(e.Id)).ToList();
            
            // Cash drawer entries for expenses are created on receipt.
            if (expensesToRemove.Count > 0)
            {
                foreach (var exp in expensesToRemove)
                {
                    existingOrder.Expenses.Remove(exp);
                }
            }

            foreach (var newExp in order.Expenses ?? Enumerable.Empty<PurchaseOrderExpense>())
            {
                if (newExp.Id > 0)
                {
                    // An incoming expense with a positive id that matches no stored expense is
                    // ignored, not inserted.
                    var existingExp = existingOrder.Expenses.FirstOrDefault(e => e.Id == newExp.Id);
                    if (existingExp != null)
                    {
                        existingExp.Description = newExp.Description;
                        existingExp.Amount = newExp.Amount;
                        existingExp.IsCashPayment = newExp.IsCashPayment;
                        existingExp.AffectsCashDrawer = newExp.AffectsCashDrawer;
                    }
                }
                else
                {
                    // New expenses have id 0 and are attached to this order. Per the existing
                    // note, no drawer entries are made for them until receipt.
                    newExp.PurchaseOrderId = existingOrder.Id;
                    existingOrder.Expenses.Add(newExp);
                }
            }
            
            // Everything in this block, including the drawer log and audit entry, runs after the
            // save. An audit failure rethrows, but the edit stays saved.
            try
            {
                await context.SaveChangesAsync();
                Console.WriteLine($"[PERF] PO Update - DB Save: {sw.ElapsedMilliseconds}ms");
                sw.Restart();
                
                await LogPurchaseOrderAction(order.Id, _localizer.Get("PurchaseOrder_Legacy_063", "en"));
                Console.WriteLine($"[PERF] PO Update - CashDrawer Log: {sw.ElapsedMilliseconds}ms");
                sw.Restart();

                // Audit Log
                string? details = null;
                // When nothing was detected, details stays null and the audit entry is written
                // without a change payload.
                if (changes.Count > 0 || itemChanges.Count > 0)
                {
                    var detailsObj = new Dictionary<string, object>();
                    if (changes.Count > 0) detailsObj.Add("OrderChanges", string.Join("\n", changes));
                    if (itemChanges.Count > 0) detailsObj.Add("ItemChanges", itemChanges);

                    // Example payload: {"OrderChanges":"Updated Total: 100 ->
                    // 120","ItemChanges":[{type:"Update",oldQty:2,newQty:3,...}]}. Order-level
                    // changes are joined with newlines into one string, while line changes stay a
                    // JSON array.
                    details = System.Text.Json.JsonSerializer.Serialize(detailsObj);
                }

                await _auditService.LogAsync(AuditActionType.Update, "PurchaseOrder", order.Id.ToString(), _localizer.Get("PurchaseOrder_Legacy_063", "en"), null, details);
                Console.WriteLine($"[PERF] PO Update - Audit Log: {sw.ElapsedMilliseconds}ms");
                sw.Stop();
            }
            catch (System.Exception)
            {
                throw;
            }
            return existingOrder;
        }

        /// <summary>
        /// A soft delete: the row remains with status Deleted. An unknown id does nothing and
        /// returns without error. Only Pending orders may be deleted, so received stock and debt
        /// never need reversing here.
        /// </summary>
        public async Task DeleteAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var order = await context.PurchaseOrders.FirstOrDefaultAsync(po => po.Id == id);
            if (order != null)
            {
                if (order.Status != PurchaseOrderStatus.Pending)
                    throw new InvalidOperationException(_localizer.Get("PurchaseOrder_CannotDeleteNotPending"));

                order.Status = PurchaseOrderStatus.Deleted;
                // A bracketed note with the UTC time and the signed-in user's name ("System" if
                // nobody is signed in) is appended to any existing notes.
                order.Notes = (order.Notes ?? "") + $" [Deleted on {DateTime.UtcNow:yyyy-MM-dd HH:mm} by User {_authService.CurrentUser?.FullName ?? "System"}]";
                await context.SaveChangesAsync();

                var deleteLog = new { Id = order.Id, OrderNumber = order.OrderNumber, Supplier = order.SupplierId, Total = order.Total, Status = order.Status.ToString(), Date = DateTime.UtcNow };
                // Unlike create and update, the audit snapshot goes in the old-values slot, and
                // the new-values slot is null.
                await _auditService.LogAsync(AuditActionType.Delete, "PurchaseOrder", order.Id.ToString(), _localizer.Get("PurchaseOrder_Legacy_214", "en"), System.Text.Json.JsonSerializer.Serialize(deleteLog), null, null);
            }
        }

        /// <summary>
        /// Receives an order inside one database transaction. It applies any edited quantities and
        /// costs from the receive dialog (updatedItems, keyed by line id), adds base-unit stock,
        /// syncs expenses, records payment and supplier debt, and marks the order Received. Calling
        /// it again for a received or unknown order returns without error.
        /// </summary>
        public async Task ReceiveOrderAsync(int orderId, decimal? paidAmount = null, Dictionary<int, (decimal Quantity, decimal Cost, int? ProductUnitId, string? UnitName, decimal ConversionFactor)>? updatedItems = null, int? cashDrawerSessionId = null, PaymentMethod paymentMethod = PaymentMethod.Cash, bool affectsCashDrawer = true, List<PurchaseOrderExpense> expenses = null!)
        {
            if (_authService.CurrentUser == null)
                throw new System.UnauthorizedAccessException(_localizer.Get("PurchaseOrder_Legacy_215"));

            var sw = System.Diagnostics.Stopwatch.StartNew();
            using var context = await _contextFactory.CreateDbContextAsync();
            // The committed flag below lets the catch block tell a failure before commit, which is
            // rolled back, from one after commit, such as in the drawer log or audit, which is
            // rethrown with the receipt kept.
            using var transaction = await context.Database.BeginTransactionAsync();
            var committed = false;
            try
            {
                var order = await context.PurchaseOrders
                    .IgnoreQueryFilters()
                    .Include(po => po.Items).ThenInclude(i => i.Product).ThenInclude(p => p.Units)
                    .Include(po => po.Items).ThenInclude(i => i.Product).ThenInclude(p => p.Barcodes)
                    .FirstOrDefaultAsync(po => po.Id == orderId);

                // This returns before any change is made, so the transaction is disposed without
                // commit and nothing is written.
                if (order == null || order.Status == PurchaseOrderStatus.Received) return;

                // VALIDATION: STRICT CASH DRAWER REQUIREMENT
                if (cashDrawerSessionId.HasValue)
                {
                    var session = await context.CashDrawerSessions.FindAsync(cashDrawerSessionId.Value);
                    // An unknown or already closed session aborts the whole receipt. When no
                    // session id is given, this check is skipped and no drawer transactions are
                    // created.
                    if (session == null || session.ClosedAt != null)
                    {
                        throw new InvalidOperationException(_localizer.Get("PurchaseOrder_Legacy_216"));
                    }
                }

                // Capture item changes for Audit
                var itemChanges = new List<object>();

                // Update Quantities/Cost if provided from UI (Receive Modal)
                if (updatedItems != null)
                {
                    foreach (var item in order.Items)
                    {
                        // Lines whose id is not in the dictionary keep their stored values,
                        // including their stored Total.
                        if (updatedItems.TryGetValue(item.Id, out var newVal))
                        {
                            // Track Change
                            if (item.Quantity != newVal.Quantity || item.UnitCost != newVal.Cost || item.ProductUnitId != newVal.ProductUnitId)
                            {
                                itemChanges.Add(new 
                                { 
                                    type = "Receive", 
                                    name = item.Product?.Name ?? "Unknown", 
                                    image = item.Product?.ImagePath, // Add Image
                                    oldQty = item.Quantity, 
                                    newQty = newVal.Quantity, 
                                    oldUnit = item.UnitName,
                                    newUnit = newVal.UnitName,
                                    oldCost = item.UnitCost, 
                                    newCost = newVal.Cost
                                });
                            }

                            item.Quantity = newVal.Quantity;
                            item.UnitCost = newVal.Cost;
                            item.ProductUnitId = newVal.ProductUnitId;
                            item.UnitName = newVal.UnitName;
                            item.ConversionFactor = newVal.ConversionFactor;
                            // Example: Quantity 3 at UnitCost 40 gives Total 120. The order Total
                            // is then re-summed over all lines; expenses are added to it further
                            // down.
                            item.Total = item.Quantity * item.UnitCost;
                        }
                    }
                    // This runs whenever a dictionary is passed, even an empty one. In that case
                    // the stored Total is replaced by the sum of the stored line totals.
                    order.Total = order.Items.Sum(i => i.Total);
                }

                foreach (var item in order.Items)
                {
                    var product = item.Product;
                    // Product is dereferenced without a null check, so every line needs its
                    // product loaded by the Include above.
                    var oldStock = product.Quantity;
                    // Convert to base units
                    var baseQtyToAdd = item.Quantity * item.ConversionFactor;

                    // A variant line goes into the variant's stock; the product keeps the sum of its variants.
                    if (item.ProductVariantId is > 0 && await Validation.StockHelper.FindVariantAsync(context, product, item.ProductVariantId.Value) is { } variant)
                    {
                        // The variant path does its own stock and movement handling through
                        // StockHelper. The `continue` skips the product-level price, quantity,
                        // movement and unit InStock updates below.
                        Validation.StockHelper.RecordStockMovement(context, product, variant, baseQtyToAdd, MovementType.In,
                            string.Format(_localizer.Get("PurchaseOrder_Legacy_217", "en"), item.Quantity, item.BaseUnitName ?? product.BaseUnitName), $"PO-{order.OrderNumber}", order.UserId);
                        // Its cost is the variant's purchase price (what its sales cost); the product's stays.
                        if (item.UnitCost > 0) variant.PurchasePrice = item.UnitCost;
                        continue;
                    }

                    // UnitCost may be a packet cost; PurchasePrice on Product is the base unit cost.
                    if (item.UnitCost > 0 && item.ConversionFactor > 0)
                    {
                         // Example: a carton costing 60 with ConversionFactor 12 sets the base
                         // purchase price to 5. A zero cost or factor leaves the old price.
                         product.PurchasePrice = item.UnitCost / item.ConversionFactor;
                    }
                    product.Quantity += baseQtyToAdd;

                    var movement = new StockMovement
                    {
                        ProductId = product.Id,
                        Type = MovementType.In,
                        Quantity = baseQtyToAdd, // Store normalized delta
                        BalanceBefore = oldStock,
                        BalanceAfter = product.Quantity,
                        Reason = string.Format(_localizer.Get("PurchaseOrder_Legacy_217", "en"), item.Quantity, (string.IsNullOrEmpty(item.UnitName) || item.UnitName == "الأساسية" || item.UnitName == "Base" || item.UnitName == "Base/Piece") ? (item.BaseUnitName ?? product.BaseUnitName) : item.UnitName),
                        Date = DateTime.UtcNow,
                        UserId = order.UserId,
                        Reference = $"PO-{order.OrderNumber}"
                    };
                    context.StockMovements.Add(movement);

                    // Update UnitsInStock (Cartons/Boxes) - All Units based on new total
                    if (product.Units != null)
                    {
                        foreach (var unit in product.Units)
                        {
                            // Example: 48 base units in stock and a unit with ConversionFactor 12
                            // give InStock 4. Every unit is recomputed from the new total, not
                            // only the unit that was received.
                            unit.InStock = product.Quantity / unit.ConversionFactor;
                        }
                    }
                }

                // Handle Expenses (Landed Cost)
                decimal totalExpensesSum = 0;
                decimal totalCashExpenses = 0;

                // The expenses are loaded tracked, so edits to them below are saved by the next
                // SaveChangesAsync.
                var existingExpenses = await context.PurchaseOrderExpenses
                    .Where(e => e.PurchaseOrderId == order.Id)
                    .ToListAsync();
                
                // 1. SYNC EXPENSES STATE (Delete/Update/Add)
                if (expenses != null && expenses.Count > 0)
                {
                    // A. Identify Deleted (Exist in Context but NOT in Incoming)
                    var incomingIds = expenses.Where(e => e.Id > 0).Select(e => e.Id).ToHashSet();
                    // This block runs only for a non-empty list. A null or empty list leaves
                    // stored expenses untouched, adds nothing to Total and creates no cash expense
                    // entries.
                    var toDelete = existingExpenses.Where(e => !incomingIds.Contains(e.Id)).ToList();
                    if (toDelete.Count > 0)
                    {
                        context.PurchaseOrderExpenses.RemoveRange(toDelete);
                    }

                    // B. Update or Add Incoming
                    foreach (var expense in expenses)
                    {
                        // Every incoming expense, cash or not, adds to the landed cost that is
                        // added to the order Total.
                        totalExpensesSum += expense.Amount;

                        if (expense.Id > 0)
                        {
                            // UPDATE
                            var existing = existingExpenses.FirstOrDefault(e => e.Id == expense.Id);
                            if (existing != null)
                            {
                                existing.Description = expense.Description;
                                existing.Amount = expense.Amount;
                                existing.IsCashPayment = expense.IsCashPayment;
                                existing.AffectsCashDrawer = expense.AffectsCashDrawer;
                                // Preserve ID/PO
                            }
                            else
                            {
                                expense.PurchaseOrderId = order.Id;
                                // A positive id not among this order's stored expenses is attached
                                // with Update and pointed at this order, so it is written as an
                                // update to the row with that id.
                                context.Update(expense);
                            }
                        }
                        else
                        {
                            // ADD NEW (ID=0)
                            expense.PurchaseOrderId = order.Id;
                            context.PurchaseOrderExpenses.Add(expense);
                        }

                        // C. Cash Drawer Logic for Expenses (Only for Cash Expenses)
                        if (expense.IsCashPayment)
                        {
                            totalCashExpenses += expense.Amount;

                            if (cashDrawerSessionId.HasValue && expense.AffectsCashDrawer)
                            {
                                // A cash expense reduces the drawer only when a session was given
                                // and the expense is flagged AffectsCashDrawer. It still counts
                                // toward totalCashExpenses either way.
                                var expenseTx = new CashDrawerTransaction
                                {
                                    CashDrawerSessionId = cashDrawerSessionId.Value,
                                    Amount = -expense.Amount,
                                    Type = CashDrawerTransactionType.Expense,
                                    Reason = string.Format(_localizer.Get("PurchaseOrder_Legacy_218", "en"), expense.Description, order.OrderNumber),
                                    Date = DateTime.UtcNow,
                                    PurchaseOrderId = order.Id
                                };
                                context.CashDrawerTransactions.Add(expenseTx);
                            }
                        }
                    }
                    
                    // Update Order Total with sum
                    order.Total += totalExpensesSum;
                }

                // 2. Payment (On Receipt) -> DEBIT Supplier
                // We capture the payment to return it for Audit Logging later
                SupplierPayment? createdPayment = null;

                if (paidAmount.HasValue && paidAmount.Value > 0)
                {
                    // Cash expenses are counted as paid on top of the supplier payment
                    order.PaidAmount = paidAmount.Value + totalCashExpenses;
                    
                    // Create SupplierPayment Record
                    decimal supplierPortion = paidAmount.Value;

                    if (supplierPortion > 0)
                    {
                        var payment = new SupplierPayment
                        {
                            SupplierId = order.SupplierId,
                            Amount = supplierPortion,
                            PaymentMethod = paymentMethod,
                            AffectsCashDrawer = affectsCashDrawer, 
                            PaymentDate = DateTime.UtcNow,
                            Notes = string.Format(_localizer.Get("PO_PaymentOnReceipt"), order.OrderNumber),
                            UserId = order.UserId,
                            PurchaseOrderId = order.Id
                        };
                        context.SupplierPayments.Add(payment);
                        createdPayment = payment; // Capture for transaction log
                    }

                    // Debt grows by the order value not paid as cash expenses, less the supplier payment
                    var supplier = await context.Suppliers.FindAsync(order.SupplierId);
                    if (supplier != null)
                    {
                        var debtIncrease = order.Total - totalCashExpenses;
                        // Continuing the example: debt rises by (1080 − 50) − 600 = 430. This
                        // equals Total − PaidAmount, the amount VoidOrderAsync subtracts when it
                        // reverses the receipt.
                        supplier.TotalDebt += debtIncrease - supplierPortion; 
                    }
                }
                else
                {
                    // With no positive payment, PaidAmount is just the cash expenses, and debt
                    // rises by Total − cash expenses. This again equals Total − PaidAmount.
                    order.PaidAmount = totalCashExpenses; // At least expenses were paid
                    var supplier = await context.Suppliers.FindAsync(order.SupplierId);
                    if (supplier != null)
                    {
                        supplier.TotalDebt += (order.Total - totalCashExpenses);
                    }
                }

                order.Status = PurchaseOrderStatus.Received;
                order.ReceivedDate = DateTime.UtcNow;

                // The first save writes the receipt inside the transaction before the ledger call
                // works on the same context. The second save writes whatever that call changed.
                // Both become permanent only at CommitAsync.
                await context.SaveChangesAsync();
                // The ledger settles the supplier: free credit goes to the new order.
                await JalneVik.Infrastructure.Ledger.SupplierLedger.SettleAsync(context, order.SupplierId);
                await context.SaveChangesAsync();
                Console.WriteLine($"[PERF] PO Receive - DB Save: {sw.ElapsedMilliseconds}ms");
                sw.Restart();
                await transaction.CommitAsync();
                committed = true;
                Console.WriteLine($"[PERF] PO Receive - Transaction Committed: {sw.ElapsedMilliseconds}ms");
                sw.Restart();

                // 3. Record the supplier payment in the cash drawer (a cash one only, as RecordPaymentAsync does)
                if (createdPayment != null && cashDrawerSessionId.HasValue && affectsCashDrawer && paymentMethod == PaymentMethod.Cash)
                {
                    // This goes through the drawer service after commit, using the payment id
                    // assigned by the save. It is skipped for non-cash methods, when no session
                    // was given, or when affectsCashDrawer is false.
                    await _cashDrawerService.RecordTransactionAsync(
                        cashDrawerSessionId.Value, 
                        -createdPayment.Amount, 
                        CashDrawerTransactionType.SupplierPayment, 
                        string.Format(_localizer.Get("PurchaseOrder_Legacy_219", "en"), order.OrderNumber), 
                        order.Id, 
                        createdPayment.Id
                    );
                    Console.WriteLine($"[PERF] PO Receive - CashDrawer Log (Payment): {sw.ElapsedMilliseconds}ms");
                    sw.Restart();
                }

                // paidAmount is passed as the amount of this action entry; LogPurchaseOrderAction
                // records null as 0.
                await LogPurchaseOrderAction(orderId, _localizer.Get("PurchaseOrder_Legacy_093", "en"), paidAmount);
                Console.WriteLine($"[PERF] PO Receive - CashDrawer Log (Action): {sw.ElapsedMilliseconds}ms");
                sw.Restart();

                // Audit Log
                var auditDetails = new Dictionary<string, object>
                {
                    { "OrderNumber", order.OrderNumber },
                    { "PaidAmount", paidAmount ?? 0 },
                    { "Total", order.Total },
                    { "ReceivedDate", DateTime.UtcNow },
                    { "SessionId", cashDrawerSessionId }
                };

                if (itemChanges.Count > 0)
                {
                    auditDetails.Add("ItemChanges", itemChanges);
                }

                // PaidAmount here is the supplier payment as passed in, or 0. It is not the stored
                // PaidAmount, which also includes cash expenses.
                var details = System.Text.Json.JsonSerializer.Serialize(auditDetails);
                await _auditService.LogAsync(AuditActionType.PurchaseOrderReceived, "PurchaseOrder", order.Id.ToString(), _localizer.Get("PurchaseOrder_Legacy_093", "en"), null, details);
                Console.WriteLine($"[PERF] PO Receive - Audit Log: {sw.ElapsedMilliseconds}ms");
                sw.Stop();
            }
            catch (Exception)
            {
                // Work done after commit is not undone: the catch only rethrows once committed is
                // true.
                if (!committed) await transaction.RollbackAsync();
                throw;
            }
        }
        /// <summary>
        /// Cancels a purchase order, reversing stock, supplier debt, supplier payments and expenses.
        /// </summary>
        public async Task VoidOrderAsync(int orderId, int userId, string reason)
        {
            // The whole reversal, including the ledger resettlement, runs in one transaction. The
            // audit entry is written only after commit.
            using var context = await _contextFactory.CreateDbContextAsync();
            using var transaction = await context.Database.BeginTransactionAsync();
            var committed = false;

            try
            {
                var order = await context.PurchaseOrders
                    .IgnoreQueryFilters()
                    .Include(o => o.Items)
                    .FirstOrDefaultAsync(o => o.Id == orderId);

                if (order == null) throw new ArgumentException("Order not found");
                // Any status other than Cancelled may be voided, Pending and Deleted included.
                // Stock and debt are reversed only for Received orders, but payments, expenses and
                // cash refunds are handled for every status.
                if (order.Status == PurchaseOrderStatus.Cancelled) throw new InvalidOperationException("Order is already cancelled.");

                // 1. Reverse Inventory IF it was already received
                if (order.Status == PurchaseOrderStatus.Received)
                {
                    foreach (var item in order.Items)
                    {
                        // Units are loaded because the non-variant path recomputes each unit's
                        // InStock from the reduced total.
                        var product = await context.Products
                            .Include(p => p.Units)
                            .FirstOrDefaultAsync(p => p.Id == item.ProductId);
                            
                        if (product != null)
                        {
                            // The same base-unit conversion as on receipt. For example, 3 cartons
                            // with a factor of 12 remove 36 units, even if some of that stock has
                            // since been sold.
                            var qtyToRemove = item.Quantity * item.ConversionFactor;
                            var oldStock = product.Quantity;
                            
                            // A variant line leaves the variant's stock; the product keeps the sum of its variants.
                            if (item.ProductVariantId is > 0 && await Validation.StockHelper.FindVariantAsync(context, product, item.ProductVariantId.Value) is { } variant)
                            {
                                Validation.StockHelper.RecordStockMovement(context, product, variant, -qtyToRemove, MovementType.Adjustment,
                                    $"Void PO #{order.OrderNumber}: {reason}", order.OrderNumber, userId);
                                continue;
                            }
                            // A line whose product no longer exists is skipped without a movement
                            // or an error.
                            product.Quantity -= qtyToRemove;
                            
                            // Update Unit InStock
                            if (product.Units != null)
                            {
                                foreach (var unit in product.Units)
                                {
                                    unit.InStock = product.Quantity / unit.ConversionFactor;
                                }
                            }

                            context.StockMovements.Add(new StockMovement
                            {
                                ProductId = product.Id,
                                Type = MovementType.Adjustment, // Stock removal due to void
                                Quantity = -qtyToRemove,
                                BalanceBefore = oldStock,
                                BalanceAfter = product.Quantity,
                                Reason = $"Void PO #{order.OrderNumber}: {reason}",
                                Date = DateTime.UtcNow,
                                UserId = userId,
                                Reference = order.OrderNumber
                            });
                        }
                    }
                }

                // 2. Reverse Supplier Debt (only a received order added to it)
                var supplier = await context.Suppliers.FindAsync(order.SupplierId);
                // This runs before the status is set to Cancelled in step 5; if it ran afterwards,
                // the Received check would never pass.
                if (supplier != null && order.Status == PurchaseOrderStatus.Received)
                {
                    var effectiveDebt = order.Total - order.PaidAmount;
                    // Example: Total 1080 and PaidAmount 650 take 430 off the debt, the same
                    // amount that receipt added.
                    supplier.TotalDebt -= effectiveDebt;
                }

                // 3. Handle Payment Reversal & Refund
                var supplierPayments = await context.SupplierPayments
                    .Where(p => p.SupplierId == order.SupplierId && (p.PurchaseOrderId == order.Id || (p.Notes != null && p.Notes.Contains(order.OrderNumber))))
                    .ToListAsync();
                // The ids are cast to int? so that Contains can be compared with the nullable
                // SupplierPaymentId column in the SQL query below.
                var paymentIds = supplierPayments.Where(p => !p.IsVoided).Select(p => (int?)p.Id).ToList();
                var voidedPaymentIds = supplierPayments.Where(p => p.IsVoided).Select(p => (int?)p.Id).ToList();
                
                foreach (var sp in supplierPayments)
                {
                    var linkedTxs = await context.CashDrawerTransactions
                        .Where(t => t.SupplierPaymentId == sp.Id)
                        .ToListAsync();
                    // Linked drawer transactions are unlinked and kept rather than deleted, so the
                    // payment row can be removed while the drawer history stays.
                    foreach (var tx in linkedTxs) tx.SupplierPaymentId = null;
                    context.SupplierPayments.Remove(sp);
                }

                // 4. Refund Expenses (Delete them)
                var expenses = await context.PurchaseOrderExpenses
                    .Where(e => e.PurchaseOrderId == orderId)
                    .ToListAsync();
                
                context.PurchaseOrderExpenses.RemoveRange(expenses);

                // Sum cash paid out for this order and for the payments removed with it; a voided payment's void gave its cash back already
                var expenseTransactions = await context.CashDrawerTransactions
                    .Where(t => (t.PurchaseOrderId == orderId || paymentIds.Contains(t.SupplierPaymentId)) && !voidedPaymentIds.Contains(t.SupplierPaymentId) && t.Amount < 0)
                    .SumAsync(t => t.Amount);

                // Example: an expense entry of −50 and a payment entry of −600 sum to −650, so 650
                // is returned to the drawer.
                decimal totalCashRefund = Math.Abs(expenseTransactions);

                if (totalCashRefund > 0)
                {
                    // The refund goes to the voiding user's current session, whichever session the
                    // original cash left from. With no open session, no refund entry is written,
                    // but the void still goes ahead.
                    var currentSession = await _cashDrawerService.GetCurrentSessionAsync(userId);
                    if (currentSession != null)
                    {
                        context.CashDrawerTransactions.Add(new CashDrawerTransaction
                        {
                            CashDrawerSessionId = currentSession.Id,
                            Amount = totalCashRefund,
                            Type = CashDrawerTransactionType.VoidSupplierPayment,
                            Reason = string.Format(_localizer.Get("PurchaseOrder_Legacy_220", "en"), order.OrderNumber, reason),
                            Date = DateTime.UtcNow,
                            PurchaseOrderId = orderId,
                            UserId = userId.ToString(),
                            UserName = _authService.CurrentUser?.FullName ?? "System"
                        });
                    }
                }

                // 5. Mark Order as Cancelled
                order.Status = PurchaseOrderStatus.Cancelled;
                // If Notes was null, string concatenation yields just the bracketed note.
                order.Notes += $"\n[Cancelled by User {userId} on {DateTime.UtcNow:yyyy-MM-dd HH:mm}: {reason}]";
                
                await context.SaveChangesAsync();
                // The ledger settles the supplier again: what other payments had settled on this order is credit again.
                await JalneVik.Infrastructure.Ledger.SupplierLedger.SettleAsync(context, order.SupplierId);
                await context.SaveChangesAsync();
                await transaction.CommitAsync();
                committed = true;

                var details = System.Text.Json.JsonSerializer.Serialize(new 
                { 
                    reason, 
                    total = order.Total, 
                    date = DateTime.UtcNow 
                });
                // The audit entry is written after commit, so a failure here rethrows with the
                // cancellation already permanent.
                await _auditService.LogAsync(AuditActionType.PurchaseOrderCancelled, "PurchaseOrder", orderId.ToString(), _localizer.Get("PurchaseOrder_Legacy_221", "en"), null, details);
            }
            catch (Exception)
            {
                if (!committed) await transaction.RollbackAsync();
                throw;
            }
        }

        /// <summary>
        /// Adds a PurchaseOrderAction entry to the signed-in user's open drawer session, with
        /// amount defaulting to 0. It does nothing without a user or an open session. Any exception
        /// is only written to the console, so a logging failure never fails the operation that
        /// called it.
        /// </summary>
        private async Task LogPurchaseOrderAction(int purchaseOrderId, string action, decimal? amount = 0)
        {
            try
            {
                var user = _authService.CurrentUser;
                if (user == null) return;
                
                var session = await _cashDrawerService.GetCurrentSessionAsync(user.Id);
                
                if (session != null)
                {
                    await _cashDrawerService.RecordTransactionAsync(
                        session.Id, 
                        amount ?? 0, 
                        CashDrawerTransactionType.PurchaseOrderAction, 
                        action, 
                        purchaseOrderId);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to log PO action: " + ex.Message);
            }   
        }


        /// <summary>
        /// Lists a supplier's received orders with a balance still due (PaidAmount below Total),
        /// newest first. Pending, cancelled and fully paid orders are excluded.
        /// </summary>
        public async Task<IEnumerable<PurchaseOrder>> GetUnpaidBySupplierIdAsync(int supplierId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.PurchaseOrders
                .AsNoTracking()
                .Where(po => po.SupplierId == supplierId && 
                             po.Status == PurchaseOrderStatus.Received && 
                             po.PaidAmount < po.Total)
                .OrderByDescending(po => po.OrderDate)
                .ToListAsync();
        }
    }
}
