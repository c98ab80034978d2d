/*
 * Builds a service-order report for a date range by turning the local calendar dates into a
 * half-open UTC window, loading every status and every order summary, and counting in memory.
 * Orders that have an invoice and closed inside the window count as delivered, and their IDs
 * narrow each later query in turn: invoices, order lines, materials, then product names. Revenue,
 * commission and the per-service and per-part tables come only from delivered orders whose invoice
 * is active and not deleted. Pending counts, unpaid balances and deposits ignore the window and
 * look at all orders. Each call opens one context from the factory and disposes it on return.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public class ServiceReportService(IDbContextFactory<JalneVikDbContext> contextFactory) : IServiceReportService
{
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory = contextFactory;

    public async Task<ServiceReportDto> GetReportAsync(DateTime from, DateTime to)
    {
        // Both bounds fall at local midnight, and the window runs from fromUtc inclusive to toUtc
        // exclusive.
        var fromUtc = DateTime.SpecifyKind(from.Date, DateTimeKind.Local).ToUniversalTime();
        // Adding one day includes the whole of the last date, so equal from and to cover one full
        // local day.
        var toUtc = DateTime.SpecifyKind(to.Date.AddDays(1), DateTimeKind.Local).ToUniversalTime();

        using var ctx = await _contextFactory.CreateDbContextAsync();

        var dto = new ServiceReportDto();

        // Keyed by Id for the lookups below; an order whose StatusId is missing here counts as
        // neither closed nor pending.
        var allStatuses = await ctx.ServiceOrderStatuses
            .AsNoTracking()
            .ToDictionaryAsync(s => s.Id);

        // All orders are loaded, and every window test below runs in memory against these rows.
        var orders = await ctx.ServiceOrders
            .AsNoTracking()
            .Select(o => new
            {
                o.Id, o.StatusId, o.Total, o.CreatedAt, o.ClosedAt, o.InvoiceId
            })
            .ToListAsync();

        dto.OrdersCreated = orders.Count(o => o.CreatedAt >= fromUtc && o.CreatedAt < toUtc);

        // Status is not checked here, only an invoice link and a ClosedAt inside the window.
        var delivered = orders
            .Where(o => o.InvoiceId != null && o.ClosedAt >= fromUtc && o.ClosedAt < toUtc)
            .ToList();
        dto.OrdersDelivered = delivered.Count;

        dto.OrdersClosedWithoutInvoice = orders.Count(o =>
            o.InvoiceId == null
            && o.ClosedAt != null && o.ClosedAt >= fromUtc && o.ClosedAt < toUtc
            && allStatuses.TryGetValue(o.StatusId, out var st) && st.IsClosed);

        // Not limited to the window: any order whose status is not marked closed counts as
        // pending.
        var stillOpen = orders.Where(o =>
            allStatuses.TryGetValue(o.StatusId, out var st) && !st.IsClosed).ToList();
        dto.OrdersPending = stillOpen.Count;

        // The indexer cannot miss because stillOpen only holds orders whose status was found;
        // sorting looks the status up by name, so duplicate names take the first match's
        // SortOrder.
        dto.OpenByStatus = stillOpen
            .GroupBy(o => o.StatusId)
            .Select(g => new ServiceReportStatusRow
            {
                StatusName = allStatuses[g.Key].Name,
                Color = allStatuses[g.Key].Color,
                Orders = g.Count(),
                Value = g.Sum(o => o.Total),
            })
            .OrderBy(r => allStatuses.Values.First(s => s.Name == r.StatusName).SortOrder)
            .ToList();

        var deliveredIds = delivered.Select(o => o.Id).ToList();
        var invoiceIds = delivered.Where(o => o.InvoiceId != null).Select(o => o.InvoiceId!.Value).ToList();

        // Cost is summed per invoice inside the query as CostPrice times Quantity over its items.
        var invoices = await ctx.Invoices
            .AsNoTracking()
            .Where(i => invoiceIds.Contains(i.Id) && !i.IsDeleted
                        && i.Status == JalneVik.Core.Enums.InvoiceStatus.Active)
            .Select(i => new
            {
                i.Id,
                i.Total,
                Cost = i.Items.Sum(it => it.CostPrice * it.Quantity),
            })
            .ToListAsync();

        dto.Revenue = invoices.Sum(i => i.Total);
        dto.ResourceCost = Math.Round(invoices.Sum(i => i.Cost), 2);

        var serviceOrderLines = await ctx.ServiceOrderLines
            .AsNoTracking()
            .Where(l => deliveredIds.Contains(l.ServiceOrderId))
            .Select(l => new
            {
                l.Id, l.ServiceOrderId, l.ServiceItemId, l.ProductId,
                l.Name, l.Quantity, l.LineTotal, l.CommissionAmount
            })
            .ToListAsync();

        // Delivered orders whose invoice was filtered out by the query above are dropped here, so
        // their lines add no commission and appear in no breakdown.
        var billedOrderIds = invoices.Count == 0
            ? new HashSet<int>()
            : delivered
                .Where(o => invoices.Any(i => i.Id == o.InvoiceId))
                .Select(o => o.Id)
                .ToHashSet();

        var billedLines = serviceOrderLines
            .Where(l => billedOrderIds.Contains(l.ServiceOrderId))
            .ToList();

        dto.Commission = billedLines.Sum(l => l.CommissionAmount);

        // Lines without a product count as services, grouped by ServiceItemId, or by lowercased
        // name when there is none, so names differing only in case merge and the row shows the
        // first line's spelling.
        dto.ByService = billedLines
            .Where(l => l.ProductId == null)
            .GroupBy(l => l.ServiceItemId == null
                ? "name:" + l.Name.ToLowerInvariant()
                : "item:" + l.ServiceItemId.Value)
            .Select(g => new ServiceReportServiceRow
            {
                Name = g.First().Name,
                Orders = g.Select(l => l.ServiceOrderId).Distinct().Count(),
                Quantity = g.Sum(l => l.Quantity),
                Revenue = g.Sum(l => l.LineTotal),
            })
            .OrderByDescending(r => r.Revenue)
            .ThenBy(r => r.Name)
            .ToList();

        var serviceOrderLineIds = billedLines.Select(l => l.Id).ToList();

        // Only materials with a positive quantity attached to billed lines are counted as parts.
        var materials = await ctx.ServiceOrderMaterials
            .AsNoTracking()
            .Where(m => serviceOrderLineIds.Contains(m.ServiceOrderLineId) && m.Quantity > 0)
            .Select(m => new
            {
                m.ServiceOrderLineId, m.ProductId, m.Quantity, m.UnitPrice
            })
            .ToListAsync();

        // Maps line Id to order Id so each material can be attributed to an order; every
        // material's line came from billedLines, so the indexer below finds it.
        var lineById = billedLines.ToDictionary(l => l.Id, l => l.ServiceOrderId);

        var productIds = billedLines
            .Where(l => l.ProductId != null)
            .Select(l => l.ProductId!.Value)
            .Concat(materials.Select(m => m.ProductId))
            .Distinct()
            .ToList();

        // The product query is skipped when no part or material is present.
        var productNames = productIds.Count == 0
            ? new Dictionary<int, string>()
            : await ctx.Products
                .AsNoTracking()
                .Where(p => productIds.Contains(p.Id))
                .ToDictionaryAsync(p => p.Id, p => p.Name);

        // Product lines keep their LineTotal, while material totals are rebuilt as Quantity times
        // UnitPrice rounded to two decimals.
        var byPartSource = billedLines
            .Where(l => l.ProductId != null)
            .Select(l => (ProductId: l.ProductId!.Value, OrderId: l.ServiceOrderId, l.Quantity, Total: l.LineTotal))
            .Concat(materials.Select(m => (
                ProductId: m.ProductId,
                OrderId: lineById[m.ServiceOrderLineId],
                Quantity: m.Quantity,
                Total: Math.Round(m.Quantity * m.UnitPrice, 2))));

        dto.ByPart = byPartSource
            .GroupBy(p => p.ProductId)
            .Select(g => new ServiceReportServiceRow
            {
                Name = productNames.GetValueOrDefault(g.Key) ?? $"Producto #{g.Key}",
                Orders = g.Select(p => p.OrderId).Distinct().Count(),
                Quantity = g.Sum(p => p.Quantity),
                Revenue = g.Sum(p => p.Total),
            })
            .OrderByDescending(r => r.Revenue)
            .ThenBy(r => r.Name)
            .ToList();

        // Unlike revenue, this covers every invoiced order regardless of the window.
        var invoicedIds = orders.Where(o => o.InvoiceId != null).Select(o => o.InvoiceId!.Value).ToList();
        var unpaidInvoices = await ctx.Invoices
            .AsNoTracking()
            .Where(i => invoicedIds.Contains(i.Id)
                        && !i.IsDeleted && i.Status == JalneVik.Core.Enums.InvoiceStatus.Active && !i.IsPaid)
            .Select(i => new { i.Total, i.ReturnedAmount, i.PaidAmount })
            .ToListAsync();
        // The balance floors at zero twice: Total 100, Returned 30, Paid 50 gives 20, while
        // Returned 120 gives 0 rather than a negative value.
        dto.UnpaidOnAccount = unpaidInvoices.Sum(i =>
            Math.Max(0, Math.Max(0, i.Total - i.ReturnedAmount) - i.PaidAmount));

        // Deposits are payments on orders without an invoice, summed across all time.
        var depositOrderIds = orders.Where(o => o.InvoiceId == null).Select(o => o.Id).ToList();
        dto.DepositsHeld = await ctx.ServiceOrderPayments
            .AsNoTracking()
            .Where(p => depositOrderIds.Contains(p.ServiceOrderId))
            .SumAsync(p => p.Amount);

        return dto;
    }
}
