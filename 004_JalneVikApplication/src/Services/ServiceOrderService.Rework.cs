/*
 * Creates a rework order from an already invoiced service order. After a permission check, it
 * loads the original with its lines, materials and asset values inside one transaction. It copies
 * the customer, asset type, worker, asset values and lines into a new order placed in the first
 * open status, and adds a history entry. The new order is saved and committed before the audit
 * entry is written, then reloaded through the same context so the caller gets the fully loaded
 * order.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Constants;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    public async Task<ServiceOrder> CreateReworkAsync(int originalOrderId, string? notes = null, int? userId = null, string? userName = null)
    {
        // The permission check runs before any context or transaction is opened, so a refused user
        // causes no database work.
        await PermissionGuard.EnsureUserHasPermissionAsync(_contextFactory, _auth, userId, PermissionKeys.ServiceOrderManage);

        using var db = await _contextFactory.CreateDbContextAsync();
        using var transaction = await db.Database.BeginTransactionAsync();

        // Load original order with lines, materials, asset values
        var original = await db.ServiceOrders
            .Include(o => o.Lines).ThenInclude(l => l.Materials)
            .Include(o => o.AssetValues)
            .FirstOrDefaultAsync(o => o.Id == originalOrderId)
            ?? throw UserErrors.WithText(new ArgumentException("Service order not found."), "Service order not found.");
        // Only billed orders can be reworked; if this or the previous lookup throws, the
        // transaction is disposed without a commit.
        if (original.InvoiceId == null)
            throw UserErrors.WithText(new ArgumentException("Cannot rework an unbilled order."), "Cannot rework an unbilled order.");

        // The first open status is picked by SortOrder with Id as tie-breaker; for example, two
        // statuses with SortOrder 1 and Ids 4 and 7 give status 4.
        var initialStatus = await db.ServiceOrderStatuses
            .Where(s => !s.IsDeleted && s.IsActive && !s.IsClosed)
            .OrderBy(s => s.SortOrder)
            .ThenBy(s => s.Id)
            .FirstOrDefaultAsync()
            ?? throw UserErrors.WithText(new ArgumentException("No active service order status found."), "No active service order status found.");

        // Generate new order number
        var nextOrderNumber = await GenerateOrderNumberAsync(db);
        var newOrder = new ServiceOrder
        {
            OrderNumber = nextOrderNumber,
            CustomerId = original.CustomerId,
            AssetTypeId = original.AssetTypeId,
            AssetTypeName = original.AssetTypeName,
            WorkerId = original.WorkerId,
            StatusId = initialStatus.Id,
            ReworkOfOrderId = original.Id,  // link to original
            Notes = string.IsNullOrWhiteSpace(notes) ? null : notes.Trim(),
            CreatedAt = DateTime.UtcNow,
            CreatedByUserId = userId,
            Total = 0m
        };

        // Copy asset values (fresh snapshot)
        foreach (var av in original.AssetValues.OrderBy(x => x.SortOrder))
        {
            newOrder.AssetValues.Add(new ServiceOrderAssetValue
            {
                AssetFieldId = av.AssetFieldId,
                FieldName = av.FieldName,
                Value = av.Value,
                SortOrder = av.SortOrder
            });
        }

        // Copy all lines & materials (no progress carried over — re‑do all)
        foreach (var origLine in original.Lines.OrderBy(l => l.Id))
        {
            // Quantity, cost, materials flag and worker carry over, but price and line total start
            // at zero, matching the order Total of zero, so the rework is not charged again.
            var newLine = new ServiceOrderLine
            {
                ServiceItemId = origLine.ServiceItemId,
                ProductId = origLine.ProductId,
                UnitCost = origLine.UnitCost,
                MaterialsSet = origLine.MaterialsSet,
                Name = origLine.Name,
                Quantity = origLine.Quantity,
                UnitPrice = 0m,
                LineTotal = 0m,
                WorkerId = origLine.WorkerId
            };
            foreach (var mat in origLine.Materials)
            {
                newLine.Materials.Add(new ServiceOrderMaterial
                {
                    ProductId = mat.ProductId,
                    Quantity = mat.Quantity,
                    UnitCost = mat.UnitCost
                });
            }
            newOrder.Lines.Add(newLine);
        }

        // Add initial history entry
        newOrder.History.Add(new ServiceOrderHistory
        {
            StatusId = initialStatus.Id,
            StatusName = initialStatus.Name,
            ChangedAt = newOrder.CreatedAt,
            UserId = userId,
            UserName = userName,
            Note = $"Rework of order #{original.OrderNumber}"
        });

        // Adding the root order is enough, because the asset values, lines, materials and history
        // attached through its collections are inserted with it in one SaveChanges.
        db.ServiceOrders.Add(newOrder);
        await db.SaveChangesAsync();
        await transaction.CommitAsync();

        // The audit entry is written after the commit, so an exception here leaves the new order
        // saved.
        await _audit.LogAsync(AuditActionType.Create,
            "ServiceOrder", newOrder.Id.ToString(),
            $"خدمة معدلة #{newOrder.OrderNumber} - أصل #{original.OrderNumber}");
        // newOrder.Id is filled in by SaveChanges, and the null-forgiving operator relies on the
        // just-committed row being found.
        return (await LoadOrderAsync(db, o => o.Id == newOrder.Id))!;
    }
}
