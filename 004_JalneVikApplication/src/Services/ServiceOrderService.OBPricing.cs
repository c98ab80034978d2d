/*
 * Checks submitted service order lines against OBPricingService.IsOB using each line's or
 * material's unit price, its product id and, when a matching stored line exists, that line's
 * earlier price; the first flagged price returns true.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    public async Task<bool> CheckOBPricingAsync(
        List<ServiceOrderLine> lines,
        JalneVikDbContext db,
        ServiceOrder order)
    {
        // Product ids come from both product lines and material entries, deduplicated so each is
        // queried once.
        var productIds = lines
            .Where(l => l.ProductId.HasValue)
            .Select(l => l.ProductId!.Value)
            .Concat(lines.SelectMany(l => l.Materials)
                        .Select(m => m.ProductId))
            .Distinct()
            .ToList();

        // With no product referenced there is nothing to check, so the database is not queried.
        if (productIds.Count == 0) return false;

        var products = await db.Products.AsNoTracking()
            .Include(p => p.Promotions)
            .Where(p => productIds.Contains(p.Id))
            .ToListAsync();

        var currentPriceMap = products.ToDictionary(p => p.Id, p => p.UnitPrice);

        foreach (var nl in lines)
        {
                      // New lines carry Id 0 and have no stored counterpart.
                      var existing = nl.Id == 0
                                          ? null : order.Lines.FirstOrDefault(l => l.Id == nl.Id);

            if (nl.ProductId.HasValue)
            {
                // The stored price is passed only when the product is unchanged; a swapped product
                // is compared with no prior price.
                if (OBPricingService.IsOB(nl.UnitPrice, nl.ProductId!.Value,
                                          existing?.ProductId == nl.ProductId ? existing.UnitPrice : null))
                    return true;
            }
            else if (nl.MaterialsSet)
                foreach (var nm in nl.Materials)
                    if (OBPricingService.IsOB(nm.UnitPrice, nm.ProductId,
                                              existing?.Materials.FirstOrDefault(m => m.Id == nm.Id)?.UnitPrice))
                        return true;
        }

        return false;
    }
}
