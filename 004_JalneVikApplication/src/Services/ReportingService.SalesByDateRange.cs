/*
 * Builds the sales report rows for a date range from a single database query, keeping either only
 * the deleted or only the active invoices, newest first, each with its customer name or a
 * localized fallback label.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    // ══════════════════════════════════════
    // Sales Report
    // ══════════════════════════════════════
    public async Task<List<SalesReportDto>> GetSalesByDateRangeAsync(DateTime from, DateTime to, bool isDeleted)
    {
        // The context is disposed when the method returns, after the list has been fully
        // materialized.
        using var db = await contextFactory.CreateDbContextAsync();
        // Both bounds are inclusive in the filter below.
        var (start, end) = ReportDays.Range(from, to);

        // Fetch invoices pre-mapped from DB together with their customers
        var ordered = db.Invoices
            .AsNoTracking()
            .Include(i => i.Customer)
            .Where(i => i.Date >= start && i.Date <= end)
            .OrderByDescending(i => i.Date);

        // The flag selects exactly one filter, so a report never mixes deleted and active
        // invoices.
        IQueryable<Invoice> query = isDeleted
            ? ordered.Where(i => i.IsDeleted)
            : ordered.Where(i => !i.IsDeleted);

        // Invoices without a customer get the "generic_cash" localized text instead of a name.
        var result = await query
            .Select(i => new SalesReportDto
            {
                InvoiceId = i.Id,
                InvoiceNumber = i.InvoiceNumber,
                OrderNumber = i.OrderNumber,
                Date = i.Date,
                CustomerName = i.Customer != null ? i.Customer.Name : stringLocalizer.Get("generic_cash"),
                TotalAmount = i.Total,
                PaymentType = i.PaymentType,
                Status = i.Status,
                IsDeleted = i.IsDeleted,
                DeletedAt = i.DeletedAt,
                DeletedReason = i.DeletedReason
            })
            .ToListAsync();

        // An empty list results when no invoice matches.
        return result;
    }
}
