/*
 * Loads one service order matching a predicate, then fills its lines, materials, asset values,
 * history and payments through separate untracked queries keyed by the order's id. Materials for
 * all lines come from a single query, get product names from one lookup, and are then split per
 * line in memory. Because nothing is tracked, edits to the returned graph are not picked up by a
 * later SaveChanges on this context.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    private static async Task<ServiceOrder?> LoadOrderAsync(
        JalneVikDbContext context,
        Expression<Func<ServiceOrder, bool>> predicate)
    {
        // Without an ordering, if the predicate matches several orders, whichever row the database
        // returns first is used.
        var entity = await context.ServiceOrders.AsNoTracking()
            .FirstOrDefaultAsync(predicate);
        // No match returns null before any child query runs.
        if (entity == null) return null;

        var id = entity.Id;

        // Load Lines
        entity.Lines = await context.ServiceOrderLines.AsNoTracking()
            .Where(l => l.ServiceOrderId == id)
            .OrderBy(l => l.Id)
            .ToListAsync();

        var lineIds = entity.Lines.Select(l => l.Id).ToList();
        // With no lines, the materials query is skipped and an empty list stands in.
        var materials = lineIds.Count > 0
            ? await context.ServiceOrderMaterials.AsNoTracking()
                .Where(m => lineIds.Contains(m.ServiceOrderLineId))
                .OrderBy(m => m.Id)
                .ToListAsync()
            : new List<ServiceOrderMaterial>();

        if (materials.Count > 0)
        {
            // Distinct keeps each product id once, so three materials using two products query two
            // ids.
            var productIds = materials.Select(m => m.ProductId).Distinct().ToList();
            var products = await context.Products.AsNoTracking()
                .Where(p => productIds.Contains(p.Id))
                .ToDictionaryAsync(p => p.Id, p => p.Name);
            // A material whose product row is not found keeps a null ProductName.
            foreach (var m in materials)
                m.ProductName = products.GetValueOrDefault(m.ProductId);
        }

        // Assign materials per line
        foreach (var line in entity.Lines)
            line.Materials = materials.Where(m => m.ServiceOrderLineId == line.Id).ToList();

        // Load Asset Values
        entity.AssetValues = await context.ServiceOrderAssetValues.AsNoTracking()
            .Where(a => a.ServiceOrderId == id)
            .OrderBy(a => a.SortOrder)
            .ThenBy(a => a.Id)
            .ToListAsync();

        // Load History
        entity.History = await context.ServiceOrderHistory.AsNoTracking()
            .Where(h => h.ServiceOrderId == id)
            .OrderBy(h => h.ChangedAt)
            .ThenBy(h => h.Id)
            .ToListAsync();

        // Load Payments
        entity.Payments = await context.ServiceOrderPayments.AsNoTracking()
            .Where(p => p.ServiceOrderId == id)
            .OrderBy(p => p.Date)
            .ThenBy(p => p.Id)
            .ToListAsync();

        return entity;
    }
}
