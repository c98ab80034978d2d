/*
 * Reports stock for the requested materials by reading each product's current quantity and adding
 * the summed quantity of stock movements recorded under the given service order's reference.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using System.Text.Json;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    public async Task<List<ServiceStockDto>> GetStockAsync(List<int> materialIds, int serviceOrderId)
    {
        using var db = await _contextFactory.CreateDbContextAsync();
        // Duplicates are dropped before the lookup; ids that match no product are simply absent
        // from the result.
        var ids = materialIds.Distinct().ToList();
        var productSnapshots = await db.Products.AsNoTracking()
            .Where(p => ids.Contains(p.Id))
            .Select(p => new { p.Id, p.Name, p.TrackStock, p.Quantity })
            .ToListAsync();
        var returnedQtyByMaterialId = new Dictionary<int, decimal>();
        // An id of zero or less skips the query, and an unknown id also yields null, so no
        // movements are added.
        long? workOrderNumber = serviceOrderId > 0
            ? await db.ServiceOrders
                .Where(w => w.Id == serviceOrderId)
                .Select(w => (long?)w.OrderNumber)
                .FirstOrDefaultAsync()
            : null;
        if (workOrderNumber.HasValue)
        {
            // Example: order number 1042 gives the reference "MAT-WO-1042".
            string reference = $"MAT-WO-{workOrderNumber.Value}";
            var returnedMoves = await db.StockMovements.AsNoTracking()
                .Where(m => m.Reference == reference && ids.Contains(m.ProductId))
                .ToListAsync();
            returnedQtyByMaterialId = returnedMoves
                .GroupBy(m => m.ProductId)
                .ToDictionary(g => g.Key, g => g.Sum(m => m.Quantity));
        }
        // Products without matching movements add 0; quantity 5 with movements summing 3 reports 8
        // available.
        return productSnapshots.Select(p => new ServiceStockDto
        {
            ProductId = p.Id,
            Name = p.Name,
            TrackStock = p.TrackStock,
            Available = p.Quantity + returnedQtyByMaterialId.GetValueOrDefault(p.Id, 0m)
        }).ToList();
    }
}
