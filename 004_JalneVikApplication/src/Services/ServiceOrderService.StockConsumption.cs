/*
 * Reconciles stock with a service order by working out how much of each product the order should
 * consume and comparing it with the net amount already recorded in stock movements carrying the
 * order's reference. Only the difference is written, as a new movement plus an adjusted product
 * quantity. Desired consumption comes from line materials, from the catalogue resources of service
 * lines without set materials, and from plain product lines. With revert the desired amounts stay
 * empty, so everything previously taken is returned.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Validators;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    /// <summary>
    /// Changes are only staged on ctx; nothing here saves them.
    /// </summary>
    private async Task ApplyStockConsumptionAsync(JalneVikDbContext ctx, ServiceOrder order, bool revert, int? userId)
    {
        var reference = $"{oa.ud.mz()}{order.OrderNumber}";
        // Lines marked Deleted in the change tracker are skipped so the tally matches the order as
        // it will be once saved.
        var lines = order.Lines.Where(l => ctx.Entry(l).State != EntityState.Deleted).ToList();

        var consumedByProduct = new Dictionary<int, decimal>();

        if (!revert)
        {
            foreach (var line in lines.Where(l => l.Materials != null))
            {
                foreach (var mat in line.Materials.Where(m => ctx.Entry(m).State != EntityState.Deleted))
                    consumedByProduct[mat.ProductId] =
                        consumedByProduct.GetValueOrDefault(mat.ProductId) + mat.Quantity;
            }

            // Set materials replace the service's catalogue parts, as the order editor counts them.
            var serviceLines = lines.Where(l => l.ServiceItemId != null && !l.MaterialsSet).ToList();
            // Distinct ids keep the resource query small, and an empty list skips the query
            // entirely.
            var productIds = serviceLines.Select(l => l.ServiceItemId!.Value).Distinct().ToList();

            var resources = productIds.Count == 0
                ? new List<ServiceResource>()
                : await ctx.ServiceResources
                    .Where(r => productIds.Contains(r.ServiceItemId))
                    .ToListAsync();

            foreach (var line in serviceLines)
            {
                // A line of quantity 2 whose service uses 1.5 of a product adds 3 to that product.
                foreach (var resource in resources.Where(r => r.ServiceItemId == line.ServiceItemId!.Value))
                    consumedByProduct[resource.ProductId] =
                        consumedByProduct.GetValueOrDefault(resource.ProductId)
                        + line.Quantity * resource.Quantity;
            }

            // Lines with a service are counted only through their materials or resources.
            foreach (var line in lines.Where(l => l.ServiceItemId == null && l.ProductId != null))
                consumedByProduct[line.ProductId!.Value] =
                    consumedByProduct.GetValueOrDefault(line.ProductId.Value) + line.Quantity;
        }

        var movements = await ctx.StockMovements
            .Where(m => m.Reference == reference).ToListAsync();

        // Exits count as positive and entries as negative, so an exit of 5 followed by an entry of
        // 2 leaves 3 already taken.
        var reservedByProduct = movements
            .GroupBy(m => m.ProductId)
            .ToDictionary(
                g => g.Key,
                g => g.Sum(m => m.Type == MovementType.Exit ? m.Quantity : -m.Quantity));

        var allProductIds = consumedByProduct.Keys.Union(reservedByProduct.Keys).ToList();

        // The first deduction time is kept on later calls and cleared on revert, even when no
        // product needs a movement.
        order.StockDeductedAt = revert ? null : order.StockDeductedAt ?? DateTime.UtcNow;

        if (allProductIds.Count == 0)
            return;

        bool strictStock = await _settingsService.GetSettingAsync<bool>(oa.ud.JJ(), false);

        var products = await ctx.Products
            .Where(p => allProductIds.Contains(p.Id))
            .ToListAsync();

        // Inactive products get no movement, so their difference stays outstanding.
        foreach (var product in products.Where(p => p.IsActive))
        {
            // If 4 is wanted and 3 was already taken, delta is 1 (an exit). If 0 is wanted and 3
            // was taken, delta is -3 (an entry). Rounding to three decimals stops tiny remainders
            // from creating movements.
            var delta = Math.Round(
                consumedByProduct.GetValueOrDefault(product.Id) - reservedByProduct.GetValueOrDefault(product.Id), 3);
            if (delta == 0m)
                continue;

            var before = product.Quantity;
            if (delta > 0m)
            {
                // This throws before this product changes, but products handled earlier in the
                // loop are already modified in ctx.
                if (strictStock && delta > before)
                {
                    var message = $"{oa.ud.Jm()}{product.Name}{oa.ud.Nb()}{delta.ToString(oa.ud.jM())}{oa.ud.JO()}{before.ToString(oa.ud.jM())}{oa.ud.Jo()}";
                    throw UserErrors.WithText<InvalidOperationException>(
                        new InvalidOperationException(message), oa.ud.NC(), product.Name, delta, before);
                }

                // Without strict stock the exit is capped at what is on hand. A delta of 5 against
                // 2 in stock takes 2, leaving 3 for a later call.
                delta = Math.Min(delta, before);
                if (delta <= 0m)
                    continue;

                product.Quantity = before - delta;
            }
            else
            {
                // A negative delta returns stock.
                product.Quantity = before - delta;
            }

            product.UpdatedAt = DateTime.UtcNow;

            // Tagging the movement with the reference lets the next call count it as already
            // taken.
            ctx.StockMovements.Add(new StockMovement
            {
                ProductId = product.Id,
                Type = delta > 0m ? MovementType.Exit : MovementType.Entry,
                Quantity = Math.Abs(delta),
                BalanceBefore = before,
                BalanceAfter = product.Quantity,
                Reason = delta > 0m
                    ? $"{oa.ud.My()}{order.OrderNumber}"
                    : $"{oa.ud.My()}{order.OrderNumber}{oa.ud.Nc()}",
                Reference = reference,
                Date = DateTime.UtcNow,
                UserId = userId
            });
        }
    }
}
