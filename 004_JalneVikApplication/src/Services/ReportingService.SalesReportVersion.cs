/*
 * Builds a sales report of invoices dated within a range, mapped to SalesReportDto rows and
 * ordered newest first. One database context is created per call, the date bounds come from
 * ReportDays.Range, and a flag picks between soft-deleted and active invoices. Invoices without a
 * customer get a localized walk-in name.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class ReportingService : IReportingService
    {
        public async Task<List<SalesReportDto>> GetSalesReportAsync(DateTime from, DateTime to, bool showDeleted)
        {
            // The context is disposed when the method returns, so both branches run the query to
            // completion with ToListAsync before that happens.
            await using var context = await _contextFactory.CreateDbContextAsync();
            
            // Both returned bounds are used inclusively in the date filter below.
            var (start, end) = ReportDays.Range(from, to);

            // The rows are only read and projected, so change tracking is turned off.
            var query = context.Invoices
                .AsNoTracking()
                .Include(i => i.Customer)
                .Where(i => i.Date >= start && i.Date <= end)
                .OrderByDescending(i => i.Date);

            // True returns only deleted invoices, never deleted and active together; false returns
            // only active ones. Both branches project the same fields, so a field added to the
            // report must be added in both.
            if (showDeleted)
                return await query
                    .Where(i => i.IsDeleted)
                    .Select(i => new SalesReportDto
                    {
                        InvoiceId       = i.Id,
                        InvoiceNumber   = i.InvoiceNumber,
                        OrderNumber     = i.OrderNumber,
                        Date            = i.Date,
                        CustomerName    = i.Customer != null ? i.Customer.Name : _localizer.Get("WalkinCustomer"),
                        TotalAmount     = i.Total,
                        PaymentType     = i.PaymentType,
                        Status          = i.Status,
                        IsDeleted       = i.IsDeleted,
                        DeletedAt       = i.DeletedAt,
                        DeletedReason   = i.DeletedReason,
                    })
                    .ToListAsync();
            else
                return await query
                    .Where(i => !i.IsDeleted)
                    .Select(i => new SalesReportDto
                    {
                        InvoiceId       = i.Id,
                        InvoiceNumber   = i.InvoiceNumber,
                        OrderNumber     = i.OrderNumber,
                        Date            = i.Date,
                        CustomerName    = i.Customer != null ? i.Customer.Name : _localizer.Get("WalkinCustomer"),
                        TotalAmount     = i.Total,
                        PaymentType     = i.PaymentType,
                        Status          = i.Status,
                        IsDeleted       = i.IsDeleted,
                        DeletedAt       = i.DeletedAt,
                        DeletedReason   = i.DeletedReason,
                    })
                    .ToListAsync();
        }
    }
}
