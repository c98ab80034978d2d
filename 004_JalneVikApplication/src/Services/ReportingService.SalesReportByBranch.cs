using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    // ─────────────────────────────────────────
    // Sales Report
    // ─────────────────────────────────────────
    public async Task<List<SalesReportDto>> GetSalesReportAsync(DateTime from, DateTime to, int branchId)
    {
        await using var context = await _dbContextFactory.CreateDbContextAsync();
        // From and to are both inclusive and are compared with the time of day. Rows are grouped
        // by calendar date, newest day first. A payment method other than cash, card or credit
        // counts in TotalAmount but in none of the three splits.
        return await context.Invoices
            .Where(i => i.IsActive && !i.IsDeleted
                && i.Status != InvoiceStatus.Cancelled
                && i.InvoiceDate >= from
                && i.InvoiceDate <= to
                && i.BranchId == branchId)
            .GroupBy(i => i.InvoiceDate.Date)
            .Select(g => new SalesReportDto
            {
                Date = g.Key,
                TotalInvoices = g.Count(),
                TotalSubtotal = g.Sum(i => (decimal?)i.Subtotal) ?? 0,
                TotalDiscount = g.Sum(i => (decimal?)i.DiscountAmount) ?? 0,
                TotalTax = g.Sum(i => (decimal?)i.TaxAmount) ?? 0,
                TotalAmount = g.Sum(i => (decimal?)i.TotalAmount) ?? 0,
                PaidAmount = g.Sum(i => (decimal?)i.PaidAmount) ?? 0,
                OutstandingAmount = g.Sum(i => (decimal?)i.TotalAmount - i.PaidAmount) ?? 0,
                CashSales = g.Where(i => i.PaymentMethod == PaymentMethod.Cash)
                                .Sum(i => (decimal?)i.TotalAmount) ?? 0,
                CardSales = g.Where(i => i.PaymentMethod == PaymentMethod.Card)
                                .Sum(i => (decimal?)i.TotalAmount) ?? 0,
                CreditSales = g.Where(i => i.PaymentMethod == PaymentMethod.Credit)
                                .Sum(i => (decimal?)i.TotalAmount) ?? 0,
            })
            .OrderByDescending(d => d.Date)
            .ToListAsync();
    }

    // ─────────────────────────────────────────
    // Sales report (paginated + filters)
    // ─────────────────────────────────────────
    public async Task<SalesListPage> GetSalesReportPagedAsync(SalesListQuery query)
    {
        // Every query below awaits the one before it, because a single DbContext cannot run two
        // operations at once.
        await using var context = await _dbContextFactory.CreateDbContextAsync();

        // Clamp inbound args defensively — phone clients may send anything.
        var page = Math.Max(1, query.Page);
        // A page of 0 becomes 1, and a page size of 0 becomes 1. For example, page 3 with size 20
        // skips 40 rows.
        var pageSize = Math.Clamp(query.PageSize, 1, MaxSalesPageSize);

        // Base filter — same WHERE the unpaged report uses, so totals
        // and rows always come from the same slice of Invoices.
        IQueryable<Invoice> filteredInvoices = context.Invoices
            .Where(i => i.IsActive && !i.IsDeleted
                && i.Status != InvoiceStatus.Cancelled
                && i.InvoiceDate >= query.From
                && i.InvoiceDate <= query.To
                && i.BranchId == query.BranchId);

        // Optional filters — gated on null so the unbounded
        // backwards-compatible path stays cheap.
        if (query.CustomerId.HasValue)
            filteredInvoices = filteredInvoices.Where(i => i.CustomerId == query.CustomerId.Value);
        // The optional filters combine with AND.
        if (query.PaymentMethod.HasValue)
            filteredInvoices = filteredInvoices.Where(i => i.PaymentMethod == query.PaymentMethod.Value);
        // An invoice matches when any of its lines has the item, and it is counted once however
        // many lines match.
        if (query.ItemId.HasValue)
            filteredInvoices = filteredInvoices.Where(i => i.Items.Any(x => x.ItemId == query.ItemId.Value));

        // ── Groups (lightweight — driven by the FULL filter set, not
        // the page slice, so the daily-totals card still reconciles
        // even when the user is paging through deep results).
        var groups = await filteredInvoices
            .GroupBy(i => i.InvoiceDate.Date)
            .Select(g => new SalesReportDto
            {
                Date = g.Key,
                TotalInvoices = g.Count(),
                TotalSubtotal = g.Sum(i => (decimal?)i.Subtotal) ?? 0,
                TotalDiscount = g.Sum(i => (decimal?)i.DiscountAmount) ?? 0,
                TotalTax = g.Sum(i => (decimal?)i.TaxAmount) ?? 0,
                TotalAmount = g.Sum(i => (decimal?)i.TotalAmount) ?? 0,
                PaidAmount = g.Sum(i => (decimal?)i.PaidAmount) ?? 0,
                OutstandingAmount = g.Sum(i => (decimal?)i.TotalAmount - i.PaidAmount) ?? 0,
                CashSales = g.Where(i => i.PaymentMethod == PaymentMethod.Cash)
                                .Sum(i => (decimal?)i.TotalAmount) ?? 0,
                CardSales = g.Where(i => i.PaymentMethod == PaymentMethod.Card)
                                .Sum(i => (decimal?)i.TotalAmount) ?? 0,
                CreditSales = g.Where(i => i.PaymentMethod == PaymentMethod.Credit)
                                .Sum(i => (decimal?)i.TotalAmount) ?? 0,
            })
            .OrderByDescending(d => d.Date)
            .ToListAsync();

        // ── Total count of filtered rows (drives "of N" badge and
        // hasMore flag) — one COUNT(*), no row materialisation.
        var totalCount = await filteredInvoices.CountAsync();

        // ── Page slice — explicit Skip/Take pushed down to SQL.
        // Order MUST be deterministic; ties broken by Id DESC so the
        // most recent invoice on the same minute appears first
        // (otherwise the user sees the same sale flip positions when
        // it lands on a page boundary). Take caps the projection at
        // pageSize rows.
        var rows = await filteredInvoices
            .OrderByDescending(i => i.InvoiceDate)
            .ThenByDescending(i => i.Id)
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .Select(i => new InvoiceDto
            {
                Id = i.Id,
                InvoiceNumber = i.InvoiceNumber,
                CustomerId = i.CustomerId,
                CustomerName = i.Customer != null ? i.Customer.Name : null,
                UserId = i.UserId,
                UserName = i.User != null ? i.User.FullName : null,
                InvoiceDate = i.InvoiceDate,
                Subtotal = i.Subtotal,
                TaxAmount = i.TaxAmount,
                DiscountAmount = i.DiscountAmount,
                TotalAmount = i.TotalAmount,
                Profit = i.Profit,
                ProfitMargin = i.ProfitMargin,
                Status = i.Status,
                PaymentMethod = i.PaymentMethod,
                PaidAmount = i.PaidAmount,
                Notes = i.Notes,
                BranchId = i.BranchId,
                QrCode = i.QrCode,
                QrCodeData = i.QrCodeData,
                // Items deliberately not selected on list view.
                Items = new(),
            })
            .ToListAsync();

        // Sum is recomputed across the SAME filtered slice — not
        // across the Skip/Take page, because that would couple the
        // total to the visible page.
        var balance = await filteredInvoices
            .SumAsync(i => (decimal?)(i.TotalAmount - i.PaidAmount));

        // Page and PageSize are the clamped values, not the ones requested. More rows remain while
        // Page * PageSize < TotalCount, for example 2 * 20 = 40 < 45. BalanceTotal is 0 when
        // nothing matches.
        return new SalesListPage
        {
            Groups = groups,
            Rows = rows,
            TotalCount = totalCount,
            Page = page,
            PageSize = pageSize,
            BalanceTotal = balance ?? 0,
        };
    }

    /// <summary>
    /// Unlike the reports, this filters only on IsDeleted and branch. Inactive and cancelled
    /// invoices still count, and the full timestamp is returned.
    /// </summary>
    public async Task<DateTime?> GetLastSaleDateAsync(int branchId)
    {
        await using var context = await _dbContextFactory.CreateDbContextAsync();
        // Projecting to DateTime? makes a branch with no invoices return null rather than
        // DateTime.MinValue.
        var lastInvoice = await context.Invoices
            .AsNoTracking()
            .Where(i => !i.IsDeleted && i.BranchId == branchId)
            .OrderByDescending(i => i.InvoiceDate)
            .Select(i => (DateTime?)i.InvoiceDate)
            .FirstOrDefaultAsync();
        return lastInvoice;
    }
}
