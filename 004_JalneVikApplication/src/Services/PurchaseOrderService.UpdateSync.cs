/*
 * Applies an edited purchase order onto the stored one and returns the stored entity with the
 * changes made. It loads the order with its items, products and expenses, copies allowed header
 * values from the request, then syncs items and expenses by id: stored rows missing from the
 * request are removed, matched rows are updated and the rest are added. Everything is committed in
 * one SaveChanges, and only then are the adjustment and the audit entry written, in that order.
 * Header changes go into a text summary and item changes into a list of entries; both are
 * serialized into one JSON payload for the audit log.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;


namespace JalneVik.Application.Services;

public partial class PurchaseOrderService(IDbContextFactory<JalneVikDbContext> contextFactory, TranslationService localizer, IAuditService auditService) : IPurchaseOrderService
{
    public async Task<PurchaseOrder> UpdatePurchaseOrderAsync(PurchaseOrder purchaseOrder)
    {
        // Started before the context is created, so the first timing that is logged also covers
        // loading and syncing, not just SaveChanges.
        var sw = System.Diagnostics.Stopwatch.StartNew();
        using var context = await contextFactory.CreateDbContextAsync();

        // Global query filters are bypassed, so an order they would hide is still found and can be
        // edited; products are included so removed and modified item entries can show a name and
        // image.
        var existing = await context.PurchaseOrders
            .IgnoreQueryFilters()
            .Include(p => p.Items)
            .ThenInclude(i => i.Product)
            .Include(p => p.Expenses)
            .FirstOrDefaultAsync(p => p.Id == purchaseOrder.Id);

        if (existing == null) throw UserErrors.WithText(new Exception($"PO #{purchaseOrder.Id} Not Found"), "PO Not Found");

        // Cancelled orders are rejected outright, before any request value is copied.
        if (existing.Status == PurchaseOrderStatus.Cancelled)
            throw new InvalidOperationException(localizer.Get("specific_error_cannot_modify_cancelled_order"));

        // Capture old values for audit diff
        var oldNotes = existing.Notes;
        var oldOrderDate = existing.OrderDate;
        var oldSupplierId = existing.SupplierId;
        var oldStatus = existing.Status;
        var oldTotal = existing.Total;
        var oldPaidAmount = existing.PaidAmount;

        // Keep the stored values of fields that may not change
        purchaseOrder.OrderNumber = existing.OrderNumber;
        purchaseOrder.UserId = existing.UserId;
        purchaseOrder.OrderDate = existing.OrderDate;
        purchaseOrder.ReceivedDate = existing.ReceivedDate;
        
        // Status may only move from Draft to Received
        if (purchaseOrder.Status != PurchaseOrderStatus.Received || existing.Status != PurchaseOrderStatus.Draft)
        {
            purchaseOrder.Status = existing.Status;
        }
        
        if (purchaseOrder.Notes == null)
            purchaseOrder.Notes = existing.Notes;

        // Once the order is no longer Draft, the request's items and expenses are replaced by the
        // stored ones. Every stored id is then present in the incoming sets, so nothing is
        // deleted, and each item is matched with itself, so no changes are written or recorded.
        if (purchaseOrder.Status != PurchaseOrderStatus.Draft)
        {
            purchaseOrder.Items = existing.Items.ToList();
            purchaseOrder.Expenses = existing.Expenses.ToList();
        }

        // SetValues copies only scalar properties with matching names, including the locked fields
        // set above and the requested Total and PaidAmount. Collections are not copied, which is
        // why items and expenses are synced by hand below.
        context.Entry(existing).CurrentValues.SetValues(purchaseOrder);

        // Build audit diff
        var diffs = new List<string>();
        var jsonDiffs = new List<object>();
        if (oldNotes != purchaseOrder.Notes) diffs.Add($"notes: {oldNotes} → {purchaseOrder.Notes}");
        if (oldOrderDate != purchaseOrder.OrderDate) diffs.Add($"orderDate: {oldOrderDate} → {purchaseOrder.OrderDate}");
        if (oldSupplierId != purchaseOrder.SupplierId) diffs.Add($"supplierId: {oldSupplierId} → {purchaseOrder.SupplierId}");
        if (oldStatus != purchaseOrder.Status) diffs.Add($"status: {oldStatus} → {purchaseOrder.Status}");
        if (oldTotal != purchaseOrder.Total) diffs.Add($"total: {oldTotal} → {purchaseOrder.Total}");
        if (oldPaidAmount != purchaseOrder.PaidAmount) diffs.Add($"paidAmount: {oldPaidAmount} → {purchaseOrder.PaidAmount}");

        var order = existing;
        
        if (order.Items == null) order.Items = [];

        // Delete removed items
        var incomingItemIds = (purchaseOrder.Items ?? Enumerable.Empty<PurchaseOrderItem>()).Where(i => i.Id > 0).Select(i => i.Id).ToHashSet();
        // Only positive ids count as kept. For example, stored items {1,2,3} with incoming ids
        // {1,3,0} give the set {1,3}, so item 2 is removed and the item with id 0 is added later.
        var itemsToDelete = order.Items.Where(i => !incomingItemIds.Contains(i.Id)).ToList();
        
        if (itemsToDelete.Count > 0)
        {
            foreach (var item in itemsToDelete)
            {
                // Each removed item is recorded with a new quantity and cost of zero. A unit name
                // is appended only when a product unit is set.
                jsonDiffs.Add(new
                {
                    Type = "Removed",
                    ProductName = $"{item.Product?.Name ?? "Unknown"}{(item.ProductUnitId != null ? $" ({item.UnitName})" : "")}",
                    ImagePath = item.Product?.ImagePath,
                    OldQty = item.Quantity,
                    NewQty = 0,
                    OldCost = item.UnitCost,
                    NewCost = 0
                });
                order.Items.Remove(item);
            }
        }
        
        // Update or Add items
        foreach (var newItem in purchaseOrder.Items ?? Enumerable.Empty<PurchaseOrderItem>())
        {
            PurchaseOrderItem? existingItem = null;
            if (newItem.Id > 0)
            {
                existingItem = order.Items.FirstOrDefault(i => i.Id == newItem.Id);
            }

            if (existingItem != null)
            {
                // Build diff label from the ORIGINAL values before overwriting them
                bool qtyChanged = existingItem.Quantity != newItem.Quantity;
                // The change flags are taken before the fields are overwritten; otherwise the old
                // and new values in the entry would always match.
                bool costChanged = existingItem.UnitCost != newItem.UnitCost;
                bool unitChanged = existingItem.ProductUnitId != newItem.ProductUnitId;

                // An item that matches but has no quantity, cost or unit change still has its
                // other fields copied, yet no diff entry is made for it.
                if (qtyChanged || costChanged || unitChanged)
                {
                    jsonDiffs.Add(new
                    {
                        Type = "Modified",
                        ProductName = $"{existingItem.Product?.Name ?? "Unknown"}{(newItem.ProductUnitId != null ? $" ({newItem.UnitName})" : "")}",
                        ImagePath = existingItem.Product?.ImagePath,
                        OldQty = existingItem.Quantity,
                        NewQty = newItem.Quantity,
                        OldCost = existingItem.UnitCost,
                        NewCost = newItem.UnitCost
                    });
                }
                
                // Update existing
                existingItem.Quantity = newItem.Quantity;
                existingItem.UnitCost = newItem.UnitCost;
                existingItem.Total = newItem.Total;
                existingItem.ProductUnitId = newItem.ProductUnitId;
                existingItem.UnitName = newItem.UnitName;
                existingItem.ConversionFactor = newItem.ConversionFactor;
                existingItem.ProductVariantId = newItem.ProductVariantId;
            }
            else
            {
                // Add new item
                var product = await context.Products.FindAsync(newItem.ProductId);

                jsonDiffs.Add(new
                {
                    Type = "Added",
                    ProductName = $"{product?.Name ?? "Unknown"}{(newItem.ProductUnitId != null ? $" ({newItem.UnitName})" : "")}",
                    ImagePath = product?.ImagePath,
                    OldQty = 0,
                    NewQty = newItem.Quantity,
                    OldCost = 0,
                    NewCost = newItem.UnitCost
                });
                
                // A positive id that matches no stored item also lands here and is reset to 0, so
                // it is inserted as a new row instead of being taken as an update of another
                // order's item.
                newItem.Id = 0;
                newItem.PurchaseOrderId = order.Id;
                newItem.Product = null; // Avoid tracking issues
                order.Items.Add(newItem);
            }
        }

        await SaveItemsAsync(context, order.Items);

        // Delete removed expenses
        order.Expenses ??= [];
        var incomingExpenseIds = (purchaseOrder.Expenses ?? Enumerable.Empty<PurchaseOrderExpense>()).Where(e => e.Id > 0).Select(e => e.Id).ToHashSet();
        var expensesToDelete = order.Expenses.Where(e => !incomingExpenseIds.Contains(e.Id)).ToList();
        
        if (expensesToDelete.Count > 0)
        {
            foreach (var expense in expensesToDelete)
                order.Expenses.Remove(expense);
        }

        // Update or Add Expenses
        foreach (var newExpense in purchaseOrder.Expenses ?? Enumerable.Empty<PurchaseOrderExpense>())
        {
            // Unlike items, an expense with a positive id that matches no stored expense is
            // silently ignored rather than added.
            if (newExpense.Id > 0)
            {
                var existingExpense = order.Expenses.FirstOrDefault(e => e.Id == newExpense.Id);
                if (existingExpense != null)
                {
                    existingExpense.Description = newExpense.Description;
                    existingExpense.Amount = newExpense.Amount;
                    existingExpense.IsCashPayment = newExpense.IsCashPayment;
                    existingExpense.AffectsCashDrawer = newExpense.AffectsCashDrawer;
                }
            }
            else
            {
                newExpense.PurchaseOrderId = order.Id;
                order.Expenses.Add(newExpense);
            }
        }

        try
        {
            // One SaveChanges commits the header, item and expense changes together.
            await context.SaveChangesAsync();
            Console.WriteLine($"[PERF-49] EF Core SaveChanges took: {sw.ElapsedMilliseconds}ms");
            sw.Restart();

            // Runs only after the save succeeds, so a failed save posts no adjustment and writes
            // no audit entry.
            await PostOrderAdjustmentAsync(purchaseOrder.Id, localizer.Get("success_purchase_order_updated", "Purchase order updated"), 0m);
            Console.WriteLine($"[PERF-49] Update ProductCosts took: {sw.ElapsedMilliseconds}ms");
            sw.Restart();

            string? diffJson = null;
            // Built only when something changed. For a Draft to Received move with one quantity
            // edit, the JSON holds "audit_meta" with the status text and "label_products_affected"
            // with one Modified entry; with no changes, null is logged.
            if (diffs.Count > 0 || jsonDiffs.Count > 0)
            {
                var jsonObj = new Dictionary<string, object>();
                if (diffs.Count > 0) jsonObj.Add("audit_meta", string.Join(", ", diffs));
                if (jsonDiffs.Count > 0) jsonObj.Add("label_products_affected", jsonDiffs);
                diffJson = System.Text.Json.JsonSerializer.Serialize(jsonObj);
            }

            await auditService.LogAsync(
                AuditActionType.PurchaseOrderUpdated,
                "audit_entity_purchase_order",
                order.Id.ToString(),
                localizer.Get("success_purchase_order_updated", "Purchase order updated"),
                null,
                diffJson,
                null
            );
            Console.WriteLine($"[PERF-49] Audit Log took: {sw.ElapsedMilliseconds}ms");
            sw.Stop();
        }
        catch (Exception)
        {
            throw;
        }

        // The stored entity is returned, not the request object. Its context is disposed when the
        // method exits.
        return order;
    }
}
