/*
 * Builds a receipt for one service order from a fresh context, with all reads done without change
 * tracking. The order is loaded in one query together with its lines, their materials, its
 * payments and its asset values. Product names, the worker and the customer are then looked up in
 * separate queries. Each service line is followed by its own materials in the receipt lines. When
 * the order is linked to an invoice that exists, the invoice's totals replace the order's own
 * figures.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class ServiceOrderService : IServiceOrderService
    {
        public async Task<ServiceOrderReceiptDto?> GetReceiptAsync(int id)
        {
            using var db = await _contextFactory.CreateDbContextAsync();

            var order = await db.ServiceOrders.AsNoTracking()
                .Include(o => o.Lines).ThenInclude(l => l.Materials)
                .Include(o => o.Payments)
                .Include(o => o.AssetValues)
                .FirstOrDefaultAsync(o => o.Id == id);
            // Returns null when no order has this id.
            if (order == null) return null;

            var productIds = order.Lines.SelectMany(l => l.Materials).Select(m => m.ProductId).Distinct().ToList();
            // All product names are fetched in one query, and the query is skipped when there are
            // no materials.
            var productNames = productIds.Count == 0 ? new Dictionary<int, string>()
                : await db.Products.AsNoTracking().Where(p => productIds.Contains(p.Id)).ToDictionaryAsync(p => p.Id, p => p.Name);

            var lines = new List<ServiceOrderReceiptLine>();
            foreach (var line in order.Lines.OrderBy(l => l.Id))
            {
                lines.Add(new ServiceOrderReceiptLine { Name = line.Name, Quantity = line.Quantity, UnitPrice = line.UnitPrice, Total = line.LineTotal });
                // A product missing from Products is shown by its id, such as "#42". The material
                // total is rounded to two places, so 3 × 2.333 gives 7.00.
                foreach (var mat in line.Materials.OrderBy(m => m.Id))
                    lines.Add(new ServiceOrderReceiptLine { Name = productNames.GetValueOrDefault(mat.ProductId) ?? $"#{mat.ProductId}", Quantity = mat.Quantity, UnitPrice = mat.UnitPrice, Total = Math.Round(mat.Quantity * mat.UnitPrice, 2) });
            }

            var dto = new ServiceOrderReceiptDto
            {
                OrderNumber = order.OrderNumber,
                CreatedAt = order.CreatedAt,
                AssetTypeName = order.AssetTypeName,
                AssetFields = order.AssetValues.OrderBy(a => a.SortOrder).Select(a => new ServiceOrderReceiptField { Name = a.FieldName, Value = a.Value ?? string.Empty }).ToList(),
                Lines = lines,
                Total = order.Total,
                Adjustment = order.Adjustment,
                Paid = order.Payments.Sum(p => p.Amount),
                Notes = order.Notes
            };

            if (order.WorkerId.HasValue)
            {
                var wid = order.WorkerId.Value;
                // WorkerName stays null when no worker row matches.
                dto.WorkerName = await db.Workers.AsNoTracking().Where(w => w.Id == wid).Select(w => w.Name).FirstOrDefaultAsync();
            }
            if (order.CustomerId.HasValue)
            {
                var cid = order.CustomerId.Value;
                var customer = await db.Customers.AsNoTracking().FirstOrDefaultAsync(c => c.Id == cid);
                dto.CustomerName = customer?.Name;
                dto.CustomerPhone = customer?.Phone;
            }

            // If InvoiceId is set but no invoice row exists, the delivered fields keep their
            // defaults and the order's totals stay.
            if (order.InvoiceId.HasValue && await db.Invoices.AsNoTracking().FirstOrDefaultAsync(i => i.Id == order.InvoiceId) is { } invoice)
            {
                dto.IsDelivered = true;
                dto.InvoiceNumber = invoice.InvoiceNumber;
                dto.Total = invoice.SubTotal;
                dto.Discount = invoice.DiscountAmount;
                dto.FinalTotal = invoice.Total;
                // A paid invoice counts as fully paid. Otherwise the invoice's paid amount (all
                // payments the customer ledger allotted to it) is capped at the invoice total.
                dto.PaidTotal = invoice.IsPaid ? invoice.Total : Math.Min(invoice.Total, invoice.PaidAmount);
                // The result never goes below zero: a total of 100 with 40 paid leaves 60 unpaid.
                dto.Unpaid = Math.Max(0, Math.Round(invoice.Total - dto.PaidTotal, 2));
            }

            return dto;
        }
    }
}
