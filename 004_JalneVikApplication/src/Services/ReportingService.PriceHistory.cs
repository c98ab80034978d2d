/*
 * Builds one product's price history over a date range from two sources. Invoice lines from
 * completed, non-deleted invoices give sell prices with their recorded cost. Purchase order lines
 * from orders not cancelled or deleted give buy prices. Both queries can be narrowed to one unit.
 * They are merged, sorted by date, and each date is moved to its local day before returning.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    /// <summary>
    /// The bounds are normalized by ReportDays.Range before either query uses them.
    /// </summary>
    public async Task<List<PricePointDto>> GetProductPriceHistoryAsync(int productId, int? unitId, DateTime start, DateTime end)
    {
        (start, end) = Helpers.ReportDays.Range(start, end);
        using var context = await contextFactory.CreateDbContextAsync();
        // 1. Sell Prices from Invoices
        var sellQuery = context.InvoiceItems
            .AsNoTracking()
            .Where(ii => ii.ProductId == productId && ii.Invoice!.Date >= start && ii.Invoice!.Date <= end
                         && ii.Invoice.Status == InvoiceStatus.Completed && !ii.Invoice.IsDeleted);
            
        // A null, zero or negative unitId means no unit filter, so every unit's prices are
        // included.
        if (unitId.HasValue && unitId.Value > 0)
            sellQuery = sellQuery.Where(ii => ii.ProductUnitId == unitId.Value);

        var sells = await sellQuery
            .OrderBy(ii => ii.Invoice!.Date)
            .Select(ii => new PricePointDto 
            { 
                Date = ii.Invoice!.Date, 
                SellPrice = ii.UnitPrice,
                BuyPrice = ii.CostPrice
            })
            .ToListAsync();

        // 2. Buy Prices from Purchase Orders (a voided or deleted order bought nothing)
        var buyQuery = context.PurchaseOrderItems
            .AsNoTracking()
            .Where(poi => poi.ProductId == productId && poi.PurchaseOrder!.OrderDate >= start && poi.PurchaseOrder!.OrderDate <= end
                          && poi.PurchaseOrder.Status != PurchaseOrderStatus.Cancelled && poi.PurchaseOrder.Status != PurchaseOrderStatus.Deleted);
            
        if (unitId.HasValue && unitId.Value > 0)
            buyQuery = buyQuery.Where(poi => poi.ProductUnitId == unitId.Value);
            
        // Purchase points get SellPrice 0 because an order line has no sale price.
        var buys = await buyQuery
            .Select(poi => new PricePointDto 
            { 
                Date = poi.PurchaseOrder!.OrderDate, 
                BuyPrice = poi.UnitCost,
                SellPrice = 0 
            })
            .ToListAsync();
            
        // OrderBy is stable, so sales come before purchases at equal moments. Sorting uses the
        // exact stored times, before they are reduced to local days.
        var points = sells.Concat(buys).OrderBy(x => x.Date).ToList();
        // The chart labels and groups its points by day: each stored UTC moment goes to its local day.
        points.ForEach(p => p.Date = Helpers.ReportDays.LocalDay(p.Date));
        return points;
    }
}
