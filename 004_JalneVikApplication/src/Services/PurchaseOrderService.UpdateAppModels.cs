/*
 * Applies an edited purchase order onto the stored one and records what changed. The stored order
 * is loaded with its items, their products and its expenses. Protected fields and status are taken
 * from the stored order, scalar values are copied over, and then the item and expense collections
 * are matched up by Id. One SaveChangesAsync writes all of this; totals are then recalculated by
 * id, and an audit entry is logged with a JSON summary of field and item changes.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Application.Models;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

using System.Text.Json;
using System.Diagnostics;

namespace JalneVik.Application.Services;

public partial class PurchaseOrderService : IPurchaseOrderService
{
    /// <summary>
    /// Throws if the order is missing or Completed. The passed-in object is changed in place:
    /// protected fields are overwritten, and its Items and Expenses may be replaced, so callers
    /// should not expect it back unchanged.
    /// </summary>
    public async Task<PurchaseOrder> UpdatePurchaseOrderAsync(PurchaseOrder purchaseOrder)
    {
        var sw = Stopwatch.StartNew();
        using var context = await _dbFactory.CreateDbContextAsync();
        try
        {
            // IgnoreQueryFilters lets an order that global query filters would hide still be found
            // and updated here.
            var existingOrder = await context.PurchaseOrders
                .IgnoreQueryFilters()
                .Include(po => po.Items)
                    .ThenInclude(i => i.Product)
                .Include(po => po.Expenses)
                .FirstOrDefaultAsync(po => po.Id == purchaseOrder.Id);

            if (existingOrder == null) throw new Exception($"Purchase Order {purchaseOrder.Id} not found");

            if (existingOrder.Status == PurchaseOrderStatus.Completed)
            {
                 throw new InvalidOperationException(_localization.Get("Inventory.EditReceived"));
            }

            
            // These values are captured before SetValues overwrites the tracked entity, and the
            // audit comparisons below depend on them.
            var oldNotes = existingOrder.Notes;
            var oldDate = existingOrder.OrderDate;
            var oldSupplierId = existingOrder.SupplierId;
            var oldStatus = existingOrder.Status;
            var oldTotal = existingOrder.Total;
            var oldPaidAmount = existingOrder.PaidAmount;
            
            // These fields always come from the stored record, so any client values for them are
            // discarded.
            purchaseOrder.OrderNumber = existingOrder.OrderNumber;
            purchaseOrder.UserId = existingOrder.UserId;
            purchaseOrder.OrderDate = existingOrder.OrderDate;
            purchaseOrder.ReceivedDate = existingOrder.ReceivedDate;
            // The incoming status is kept only for a Draft-to-Received move. For example, stored
            // Draft with incoming Received gives Received, but stored Received with incoming Draft
            // stays Received.
            if (purchaseOrder.Status != PurchaseOrderStatus.Received || existingOrder.Status != PurchaseOrderStatus.Draft)
            {
                purchaseOrder.Status = existingOrder.Status;
            }
            if (purchaseOrder.Notes == null) purchaseOrder.Notes = existingOrder.Notes;
            
            // When the resulting status is not Draft, the incoming lists are swapped for copies of
            // the stored ones. Every stored Id is then found below and each row is updated with
            // its own values. This includes the Draft-to-Received move, so item edits sent with it
            // are not applied.
            if (purchaseOrder.Status != PurchaseOrderStatus.Draft)
            {
                purchaseOrder.Items = existingOrder.Items.ToList();
                purchaseOrder.Expenses = existingOrder.Expenses.ToList();
            }

            // SetValues copies scalar properties only; the Items and Expenses collections are
            // reconciled by hand below.
            context.Entry(existingOrder).CurrentValues.SetValues(purchaseOrder);

            
            var changes = new List<string>();
            var detailedChanges = new List<object>();
            
            // Each entry joins into the Details text of the audit metadata.
            if (oldNotes != purchaseOrder.Notes) changes.Add($"{_localization.Get("Audit.Field.Notes")}: {oldNotes} -> {purchaseOrder.Notes}");
            if (oldDate != purchaseOrder.OrderDate) changes.Add($"{_localization.Get("Audit.Field.Date")}: {oldDate} -> {purchaseOrder.OrderDate}");
            if (oldSupplierId != purchaseOrder.SupplierId) changes.Add($"{_localization.Get("Audit.Field.SupplierID")}: {oldSupplierId} -> {purchaseOrder.SupplierId}");
            if (oldStatus != purchaseOrder.Status) changes.Add($"{_localization.Get("Audit.Field.Status")}: {oldStatus} -> {purchaseOrder.Status}");
            if (oldTotal != purchaseOrder.Total) changes.Add($"{_localization.Get("Audit.Field.Total")}: {oldTotal} -> {purchaseOrder.Total}");
            if (oldPaidAmount != purchaseOrder.PaidAmount) changes.Add($"{_localization.Get("Audit.Field.Paid")}: {oldPaidAmount} -> {purchaseOrder.PaidAmount}");
            
            var savedOrder = existingOrder; // Alias for clarity
            
            savedOrder.Items ??= new List<PurchaseOrderItem>();

            // Only positive Ids count as references to stored rows. With stored items {5, 7} and
            // incoming Ids {5, 0}, item 7 is removed, 5 is updated and the 0 entry is added.
            var incomingItemIds = (purchaseOrder.Items ?? Enumerable.Empty<PurchaseOrderItem>())
                .Where(i => i.Id > 0)
                .Select(i => i.Id)
                .ToHashSet();
                
            var itemsToRemove = savedOrder.Items.Where(i => !incomingItemIds.Contains(i.Id)).ToList();
            
            if (itemsToRemove.Count > 0) {
                foreach(var item in itemsToRemove) {
                        // A deletion records the old quantity and cost with zero as the new
                        // values. The unit name is appended in parentheses only when a
                        // ProductUnitId is set.
                        detailedChanges.Add(new { 
                          Type = "ITEM_DELETED", 
                          ItemName = (item.Product?.Name ?? _localization.Get("Common.Unknown")) + (item.ProductUnitId != null ? $"({item.UnitName})" : ""),
                          Image = item.Product?.ImagePath,
                          Old = item.Quantity, 
                          New = 0, 
                          OldCost = item.UnitCost, 
                          NewCost = 0 
                      });
                    
                    savedOrder.Items.Remove(item);
                }
            }
            
            // An incoming item whose positive Id matches no stored item falls to the else branch
            // and is inserted as new.
            foreach (var newItem in purchaseOrder.Items ?? Enumerable.Empty<PurchaseOrderItem>())
            {
                PurchaseOrderItem? existingItem = null;
                
                if (newItem.Id > 0)
                {
                     existingItem = savedOrder.Items.FirstOrDefault(x => x.Id == newItem.Id);
                }
                
                if (existingItem != null)
                {

                    // A change entry is written only when quantity, unit cost or unit differs, but
                    // the remaining fields below are copied in every case.
                    if (existingItem.Quantity != newItem.Quantity || 
                        existingItem.UnitCost != newItem.UnitCost || 
                        existingItem.ProductUnitId != newItem.ProductUnitId) 
                    {
                         detailedChanges.Add(new { 
                             Type = "ITEM_CHANGE", 
                             ItemName = (existingItem.Product?.Name ?? _localization.Get("Common.Unknown")) + (newItem.ProductUnitId != null ? $"({newItem.UnitName})" : ""),
                             Image = existingItem.Product?.ImagePath,
                             Old = existingItem.Quantity, 
                             New = newItem.Quantity, 
                             OldCost = existingItem.UnitCost, 
                             NewCost = newItem.UnitCost 
                         });
                    }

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

                    // The product is fetched only for the audit name and image; when it is not
                    // found, the name falls back to the localized unknown text.
                    var prod = await context.Products.FindAsync(newItem.ProductId);
                    
                    detailedChanges.Add(new { 
                         Type = "ITEM_ADDED", 
                         ItemName = (prod?.Name ?? _localization.Get("Common.Unknown")) + (newItem.ProductUnitId != null ? $"({newItem.UnitName})" : ""),
                         Image = prod?.ImagePath,
                         Old = 0, 
                         New = newItem.Quantity, 
                         OldCost = 0, 
                         NewCost = newItem.UnitCost 
                     });

                    // The Id is reset so the row is inserted under a generated key rather than a
                    // client-supplied one. Clearing Product leaves ProductId as the only link, so
                    // no incoming product object is attached along with the item.
                    newItem.Id = 0; 
                    newItem.PurchaseOrderId = savedOrder.Id;
                    newItem.Product = null; 
                    savedOrder.Items.Add(newItem);
                }
            }
            
            // Runs on the same context before the save, over the final item set, including new
            // items still at Id 0.
            await GenerateItemBatchesAsync(context, savedOrder.Items);
            
            
            savedOrder.Expenses ??= new List<PurchaseOrderExpense>();

            var incomingExpenseIds = (purchaseOrder.Expenses ?? Enumerable.Empty<PurchaseOrderExpense>())
                .Where(e => e.Id > 0)
                .Select(e => e.Id)
                .ToHashSet();

            // Expenses are reconciled the same way as items, but no audit entries are recorded for
            // expense changes.
            var expensesToRemove = savedOrder.Expenses.Where(e => !incomingExpenseIds.Contains(e.Id)).ToList();

            if (expensesToRemove.Count > 0)
            {
                foreach(var exp in expensesToRemove)
                {
                    savedOrder.Expenses.Remove(exp);
                }
            }

            foreach (var newExp in purchaseOrder.Expenses ?? Enumerable.Empty<PurchaseOrderExpense>())
            {
                // Unlike items, an expense with a positive Id that matches nothing stored is
                // skipped rather than added.
                if (newExp.Id > 0)
                {
                    var existingExp = savedOrder.Expenses.FirstOrDefault(e => e.Id == newExp.Id);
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
                    // New expenses keep whatever non-positive Id they arrived with and only get
                    // the order's key.
                    newExp.PurchaseOrderId = savedOrder.Id;
                    savedOrder.Expenses.Add(newExp);
                }
            }


            // The scalar, item and expense changes are all written by this single save.
            await context.SaveChangesAsync();
            
            
            // Each phase's elapsed milliseconds are printed, and the stopwatch restarts so the
            // next figure covers only the next phase.
            Console.WriteLine($"⏱️ [PERF] PO Save (DB): {sw.ElapsedMilliseconds}ms");
            sw.Restart();
            // Recalculation receives only the order id, so it must come after the save.
            await RecalculatePurchaseOrderTotalsAsync(savedOrder.Id, _localization.Get("Audit.PO.Update", savedOrder.Id), 0m);
            Console.WriteLine($"⏱️ [PERF] PO Recalc: {sw.ElapsedMilliseconds}ms");
            sw.Restart();
            
            
            // metaData stays null when no field or item changed; its keys are localized strings.
            string? metaData = null;
            if (changes.Count > 0 || detailedChanges.Count > 0)
            {
                var metaDict = new Dictionary<string, object>();
                if (changes.Count > 0) metaDict.Add(_localization.Get("Log.Key.Details"), string.Join(_localization.Get("Common.Separator"), changes));
                if (detailedChanges.Count > 0) metaDict.Add(_localization.Get("Log.Key.Items"), detailedChanges);
                // The change records are held as object, and System.Text.Json serializes them by
                // runtime type, so their anonymous properties appear in the JSON.
                metaData = System.Text.Json.JsonSerializer.Serialize(metaDict);
            }
            

            // oldDetails is null because the before and after values are already inside metaData.
            await _auditService.LogAsync(AuditActionType.OrderUpdated, _localization.Get("Inventory.PurchaseOrder"), savedOrder.Id.ToString(), _localization.Get("Audit.PO.Update", savedOrder.Id), oldDetails: null, newDetails: metaData);
            Console.WriteLine($"⏱️ [PERF] PO Audit: {sw.ElapsedMilliseconds}ms");
            sw.Stop();

            return savedOrder;
        }
        catch (Exception) { throw; }
    }
}
