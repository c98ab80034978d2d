/*
 * Reads sales data for the back office, and each method opens its own short-lived context from the
 * factory. A suspended sale comes back with its cashier. An invoice's returns become totals, named
 * lines and a profit figure. A sold line's returnable quantity is derived from what was already
 * returned.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.Validation;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService {
    /// <summary>
    /// Returns null when no suspended sale has this id; the User is loaded in the same query.
    /// </summary>
    public async Task<SuspendedInvoice> GetSuspendedInvoiceByIdAsync(int id) {
        using var context = await contextFactory.CreateDbContextAsync();
        return await context.SuspendedInvoices.Include(x => x.User).FirstOrDefaultAsync(x => x.Id == id);
    }

    public async Task<JalneVik.Application.DTOs.InvoiceReturnsInfo> GetInvoiceReturnsAsync(int id) {
        using var context = await contextFactory.CreateDbContextAsync();
        // Items are loaded to name each return by its sold line; a missing invoice stops here with
        // a user-facing error.
        var invoice = await context.Invoices
            .AsNoTracking()
            .Include(x => x.Items)
            .FirstOrDefaultAsync(x => x.Id == id) ?? throw UserErrors.WithText(new ArgumentException("Invoice not found."), "Fatura bulunamadı.");

        // Query filters are ignored so every return of the invoice is listed, with the id keeping
        // same-day returns in a stable order.
        var returns = await context.InvoiceReturns
            .AsNoTracking()
            .IgnoreQueryFilters()
            .Where(x => x.InvoiceId == id)
            .OrderBy(x => x.ReturnDate)
            .ThenBy(x => x.Id)
            .ToListAsync();

        // Returned and exchanged product ids share one distinct list, so one query fetches every
        // label.
        var productIds = returns
            .Select(x => x.ProductId)
            .Concat(returns.Where(x => x.EquivalentProductId.HasValue).Select(x => x.EquivalentProductId!.Value))
            .Distinct()
            .ToList();

        var productNames = await context.Products
            .AsNoTracking()
            .Where(x => productIds.Contains(x.Id))
            .ToDictionaryAsync(x => x.Id, x => x.Name);

        var itemsById = invoice.Items.ToDictionary(x => x.Id);

        var reportStart = await ReportingService.GetReportStartDateAsync(context);

        // Returns dated before the report start are skipped; with no start date all count. The two
        // expense terms reduce to quantity times EstimatedExpenseSnapshot: price 10, cost 6,
        // quantity 2, estimate 1.5 adds 8 - 3 = 5.
        var profit = invoice.Profit + returns.Where(x => (!reportStart.HasValue || x.ReturnDate >= reportStart.Value)).Sum(x =>
            (x.UnitPrice - x.CostPriceSnapshot) * x.ReturnedQuantity -
            x.ReturnedQuantity * invoice.RawExpenseTotal -
            x.ReturnedQuantity * (x.EstimatedExpenseSnapshot - invoice.RawExpenseTotal));

        // Profit is reported as 0 unless a signed-in user holds the reports permission.
        return new JalneVik.Application.DTOs.InvoiceReturnsInfo(
            invoice.Total, 
            invoice.ReturnedAmount, 
            Math.Round(invoice.Total - invoice.ReturnedAmount, 2),
            authService.CurrentUser is not null && authService.HasPermission(authService.CurrentUser, AppPermissions.Reports_View) ? Math.Round(profit, 2) : 0,
            returns.Select(x => new JalneVik.Application.DTOs.InvoiceReturnLine(
                x.Id, x.ProductId, productNames.GetValueOrDefault(x.ProductId, "Silinmiş ürün"),
                itemsById.GetValueOrDefault(x.InvoiceItemId)?.ProductName ?? "Silinmiş ürün",
                x.ReturnedQuantity, x.UnitPrice, x.RefundTotal, x.ReturnDate,
                x.EquivalentProductId, x.EquivalentProductId.HasValue ? productNames.GetValueOrDefault(x.EquivalentProductId.Value, "Silinmiş ürün") : null,
                x.EquivalentQuantity, x.ExchangeTotal)).ToList());
    }

    public async Task<JalneVik.Application.DTOs.ReturnableInfo> GetReturnableInfoAsync(int invoiceItemId) {
        using var context = await contextFactory.CreateDbContextAsync();
        var (item, invoice, returnedQuantity) = await GetProductStockChangeAsync(context, invoiceItemId);
        // Clamped at zero so over-returned lines never show a negative quantity.
        return new JalneVik.Application.DTOs.ReturnableInfo(Math.Max(0, item.Quantity - returnedQuantity), GetProrataUnitPrice(invoice, item), item.Quantity, returnedQuantity);
    }
}
