/*
 * Builds an invoice for a service order from the order's lines, its materials and its adjustment,
 * without adding it to the context or saving it. Costs for service-item lines come from each
 * item's service resources priced at product CostPrice. Material item names come from a
 * product-name lookup. Every item uses the hidden service product as its ProductId, while
 * SourceProductId and SourceServiceItemId keep the real origin. The caller must add the returned
 * invoice and save it.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

public partial class ServiceOrderService : IServiceOrderService
{
    /// <summary>
    /// Builds an unsaved invoice for a service order. Every item uses the hidden service product,
    /// and the real product or service item goes in the Source fields.
    /// </summary>
    private static async Task<Invoice> EnsureInvoiceForOrder(
        JalneVikDbContext context,
        ServiceOrder order,
        decimal deductCash,
        decimal deferred,
        decimal cashAmount,
        int userId)
    {
        // Loaded once and reused as the ProductId of every item, the adjustment item included.
        var product = await GetHiddenServiceProductAsync(context);
        // Distinct ids mean a service item shared by several lines has its resources summed only
        // once.
        var serviceItemIds = order.Lines
            .Where(x => x.ServiceItemId.HasValue)
            .Select(x => x.ServiceItemId!.Value)
            .Distinct()
            .ToList();
        // Keyed by ServiceItemId. A service item with no resources has no entry, and the later
        // GetValueOrDefault then gives a cost of 0.
        var resourceCosts = new Dictionary<int, decimal>();
        // Both queries are skipped when no line refers to a service item.
        if (serviceItemIds.Count > 0)
        {
            // Fetches the resources of every referenced service item in one query, then groups
            // them in memory.
            var serviceResources = await context.ServiceResources
                .Where(r => serviceItemIds.Contains(r.ServiceItemId))
                .ToListAsync();
            // Only products used by the loaded resources are fetched, mapped from id to CostPrice.
            var resourceProducts = await context.Products
                .Where(p => serviceResources.Select(r => r.ProductId).Contains(p.Id))
                .ToDictionaryAsync(p => p.Id, p => p.CostPrice);
            // Unit cost per service item is the sum of quantity × product cost, rounded to 2
            // places; a missing product counts as 0. Example: 2 × 3.455 + 1 × 4 = 10.91.
            foreach (var groupedResources in serviceResources.GroupBy(r => r.ServiceItemId))
            {
                resourceCosts[groupedResources.Key] = Math.Round(
                    groupedResources.Sum(r => r.Quantity * resourceProducts.GetValueOrDefault(r.ProductId)), 2);
            }
        }
        // Collects ids from all materials, including non-billable ones, so the name lookup covers
        // every material that may later be billed.
        var materialProductIds = order.Lines
            .SelectMany(line => line.Materials)
            .Select(m => m.ProductId)
            .Distinct()
            .ToList();
        // When no line has materials, an empty map is used and no query runs. A material whose
        // product is absent gets a fallback text containing its product id.
        var materialProductNames = materialProductIds.Count == 0
            ? new Dictionary<int, string>()
            : await context.Products
                .Where(p => materialProductIds.Contains(p.Id))
                .ToDictionaryAsync(p => p.Id, p => p.Name);

        // Both values are UTC, so the numbering day runs from midnight to midnight UTC.
        var localCreatedAt = DateTime.UtcNow;
        var localDay = localCreatedAt.Date;
        // Counts invoices dated within the same UTC day and adds one, so the third invoice of a
        // day gets the suffix 0003.
        var exists = await context.Invoices.CountAsync(i =>
            i.Date >= localDay &&
            i.Date < localDay.AddDays(1)) + 1;

        // A negative adjustment adds to both subtotal and discount. Example: Total 100, Adjustment
        // -15, deductCash 10 gives SubTotal 115, Discount 25, Total 90. Any deferred amount makes
        // the invoice credit and unpaid with PaidAmount 0.
        var invoice = new Invoice
        {
            InvoiceNumber = $"SO-{localDay:yyyyMMdd}-{exists:D4}",
            UserId = userId,
            CustomerId = order.CustomerId,
            Date = DateTime.UtcNow,
            CreatedAt = DateTime.UtcNow,
            SubTotal = order.Total + Math.Max(-order.Adjustment, 0),
            DiscountAmount = deductCash + Math.Max(-order.Adjustment, 0),
            Total = order.Total - deductCash,
            PaymentType = deferred > 0 ? PaymentType.Credit : PaymentType.Cash,
            IsPaid = deferred <= 0,
            PaidAmount = deferred > 0 ? 0 : (order.Total - deductCash),
            Status = InvoiceStatus.Completed,
            PaymentMethod = PaymentMethod.Cash,
            AffectsCashDrawer = cashAmount > 0,
            DiscountType = deductCash + Math.Max(-order.Adjustment, 0) > 0
                ? DiscountType.Fixed
                : DiscountType.None,
            Notes = $"Service order #{order.OrderNumber}"
        };

        // A positive adjustment becomes its own one-piece item with no cost.
        if (order.Adjustment > 0)
        {
            // Added before any line item, so it is always the first item of the invoice.
            invoice.Items.Add(new InvoiceItem
            {
                ProductId = product.Id,
                ProductName = "Service Discount",
                Quantity = 1,
                UnitPrice = order.Adjustment,
                OriginalPrice = order.Adjustment,
                Total = order.Adjustment,
                PriceType = PriceType.Retail,
                UnitType = UnitType.Piece,
                UnitName = string.Empty,
                BaseUnitName = "piece",
                ConversionFactor = 1,
                CostPrice = 0
            });
        }

        foreach (var line in order.Lines.OrderBy(x => x.Position))
        {
            // SourceServiceItemId is set only when the line has no product, so each item has at
            // most one source. The cost is chosen as follows: a product line uses its UnitCost, a
            // line with MaterialsSet gets 0, and otherwise the line gets the summed resource cost.
            // Example: a line with no product, MaterialsSet false and service item 7 costed at
            // 10.91 gets CostPrice 10.91.
            invoice.Items.Add(new InvoiceItem
            {
                ProductId = product.Id,
                SourceProductId = line.ProductId,
                SourceServiceItemId = line.ProductId == null ? line.ServiceItemId : null,
                ProductName = line.Name,
                Quantity = line.Quantity,
                UnitPrice = line.UnitPrice,
                OriginalPrice = line.UnitPrice,
                Total = line.LineTotal,
                PriceType = PriceType.Retail,
                UnitType = UnitType.Piece,
                UnitName = string.Empty,
                BaseUnitName = "piece",
                ConversionFactor = 1,
                CostPrice = line.ProductId != null
                    ? line.UnitCost
                    : line.MaterialsSet
                        ? 0
                        : (line.ServiceItemId.HasValue ? resourceCosts.GetValueOrDefault(line.ServiceItemId.Value) : 0)
            });

            // Only billable materials become items, in Position order, each directly after its
            // line.
            foreach (var material in line.Materials.OrderBy(x => x.Position).Where(x => x.IsBillable))
            {
                // The total is rounded to two places with the default midpoint-to-even rule.
                // Example: 3 × 1.255 = 3.765, which becomes 3.76.
                invoice.Items.Add(new InvoiceItem
                {
                    ProductId = product.Id,
                    SourceProductId = material.ProductId,
                    ProductName = materialProductNames.GetValueOrDefault(material.ProductId) ?? $"تنفذ بدون سعر {material.ProductId}",
                    Quantity = material.Quantity,
                    UnitPrice = material.UnitPrice,
                    OriginalPrice = material.UnitPrice,
                    Total = Math.Round(material.Quantity * material.UnitPrice, 2),
                    PriceType = PriceType.Retail,
                    UnitType = UnitType.Piece,
                    UnitName = string.Empty,
                    BaseUnitName = "piece",
                    ConversionFactor = 1,
                    CostPrice = material.UnitCost
                });
            }
        }
        // The invoice is only built here. Its number comes from the count taken above, and it is
        // not yet tracked by the context.
        return invoice;
    }
}
