/*
 * Turns a sales list query into one page of invoices and the figures shown beside it, with every
 * query running against a single context created per call. The date range and deleted flag form a
 * base query; search, payment kind and status filters narrow a copy of it. The match count comes
 * from that narrowed query. Revenue and sale count come from it too, minus invoices marked
 * deleted. Today's figures come from the base query alone. The narrowed query is then ordered,
 * tie-broken by Id, paged and projected into rows.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using System.Linq.Expressions;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    /// <summary>
    /// Orders the invoice query by <paramref name="by"/>, ascending or descending, after the keys of
    /// <paramref name="ordered"/> when it is set.
    /// </summary>
    private static IOrderedQueryable<Invoice> OrderInvoices<TKey>(IQueryable<Invoice> source, IOrderedQueryable<Invoice>? ordered,
        Expression<Func<Invoice, TKey>> by, bool descending)
    {
        // The first key starts the ordering on source; each later key extends the ordering so far
        // with ThenBy, so the earlier keys keep their priority.
        if (ordered != null)
            return descending ? ordered.ThenByDescending(by) : ordered.ThenBy(by);
        return descending
            ? source.OrderByDescending(by)
            : source.OrderBy(by);
    }

    public async Task<SalesListPage> QuerySalesAsync(SalesListQuery query)
    {
        using JalneVikDbContext context = await contextFactory.CreateDbContextAsync();

        (DateTime start, DateTime end) = ReportDays.Range(query.StartDate, query.EndDate);

        // The report is read-only, so it is queried untracked.
        IQueryable<Invoice> periodQ = context.Invoices
            .AsNoTracking()
            .Where(i => i.Date >= start && i.Date <= end && i.IsDeleted == query.OnlyDeleted);
        // The unfiltered periodQ is kept separately, so today's figures ignore search, payment
        // kind and status.
        IQueryable<Invoice> invoicesQ = periodQ;

        // A null or whitespace-only search applies no search filter.
        string? search = query.Search?.Trim();
        if (!string.IsNullOrEmpty(search))
        {
            string? unknownLabel = stringLocalizer.Get(AppStrings.Unknown);
            // Invoices without a customer appear under the localized unknown label, so a search
            // that is part of that label matches them; for example, search "unk" matches the label
            // "Unknown". This is evaluated once here and enters the query as a constant.
            bool matchesCustomerName = unknownLabel != null && unknownLabel.Contains(search, StringComparison.OrdinalIgnoreCase);

            // This check looks at all invoices with the matching deleted flag, not only those in
            // the date range. When it finds one, the query is rebuilt from context.Invoices, so
            // the date range no longer applies.
            bool hasExactInvoiceNumber = await context.Invoices.AnyAsync(i => i.InvoiceNumber == search && i.IsDeleted == query.OnlyDeleted);

            invoicesQ = hasExactInvoiceNumber
                ? context.Invoices.AsNoTracking()
                    .Where(i => i.InvoiceNumber == search && i.IsDeleted == query.OnlyDeleted)
                : invoicesQ.Where(i => EF.Functions.Like(i.InvoiceNumber, string.Format("%{0}%", search))
                    || (i.Customer != null
                        ? EF.Functions.Like(i.Customer.Name, string.Format("%{0}%", search))
                        : matchesCustomerName));
        }

        // Any other payment type value, null included, adds no payment filter.
        if (query.PaymentType == "cash")
            invoicesQ = invoicesQ.Where(i => i.PaymentType == PaymentType.Cash);
        else if (query.PaymentType == "credit")
            invoicesQ = invoicesQ.Where(i => i.PaymentType == PaymentType.Credit);

        // The status filter is skipped in the deleted-only view, and an unrecognised status such
        // as "open" falls through to Active.
        if (!query.OnlyDeleted && query.Status != "all")
        {
            InvoiceStatus status = query.Status switch
            {
                "paid"    => InvoiceStatus.Completed,
                "deleted" => InvoiceStatus.Cancelled,
                _         => InvoiceStatus.Active
            };
            invoicesQ = invoicesQ.Where(i => i.Status == status);
        }

        // This counts every remaining status, so the pager covers all matching rows.
        int totalCount = await invoicesQ.CountAsync();

        // Revenue and sale count leave out invoices whose status is Deleted, unless the user asked
        // for deleted ones.
        IQueryable<Invoice> activeQ = (query.Status == "deleted" || query.OnlyDeleted)
            ? invoicesQ
            : invoicesQ.Where(i => i.Status != InvoiceStatus.Cancelled);

        // The cast to decimal? lets an empty set sum to null and become 0 rather than throw.
        decimal totalRevenue = await activeQ.SumAsync(i => (decimal?)i.Total) ?? 0m;
        int salesCount = await activeQ.CountAsync();

        (DateTime todayStart, DateTime todayEnd) = ReportDays.Range(DateTime.Today, DateTime.Today);

        // Because this starts from periodQ, today counts only when it lies in the requested range;
        // for a range covering last month, both today figures are 0. Only Active status counts, so
        // Paid invoices are left out.
        IQueryable<Invoice> todayBase = periodQ
            .Where(i => i.Date >= todayStart && i.Date <= todayEnd && i.Status == InvoiceStatus.Active);

        decimal todayRevenue = await todayBase.SumAsync(i => (decimal?)i.Total) ?? 0m;
        int todaySalesCount = await todayBase.CountAsync();

        IOrderedQueryable<Invoice>? ordered = null;
        foreach (ListSort sort in query.Sorts)
        {
            switch (sort.Key)
            {
                case SalesSortKeys.Total:
                    ordered = OrderInvoices(invoicesQ, ordered, i => i.Total, sort.Descending);
                    break;
                case SalesSortKeys.Customer:
                    // Invoices without a customer sort under the "—" placeholder.
                    ordered = OrderInvoices(invoicesQ, ordered, i => i.Customer != null ? i.Customer.Name : "—", sort.Descending);
                    break;
                case SalesSortKeys.InvoiceNumber:
                    ordered = OrderInvoices(invoicesQ, ordered, i => i.InvoiceNumber, sort.Descending);
                    break;
                default:
                    // Unrecognised sort keys order by date.
                    ordered = OrderInvoices(invoicesQ, ordered, i => i.Date, sort.Descending);
                    break;
            }
        }

        // With no sorts given, the newest invoices come first.
        ordered ??= invoicesQ.OrderByDescending(i => i.Date);
        // The invoice Id keeps the page order stable when the sort keys are tied.
        ordered = ordered.ThenBy(i => i.Id);

        // Page numbers below 1 become 1 and the size is held to 1–200; for example, page 3 with
        // size 50 skips 100 rows.
        int page      = Math.Max(1, query.Page);
        int pageSize  = Math.Clamp(query.PageSize, 1, 200);
        // This label fills the customer name for rows that have no customer.
        string? unknown = stringLocalizer.Get(AppStrings.Unknown);

        List<SalesReportDto> items = await ordered
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .Select(i => new SalesReportDto
            {
                InvoiceId = i.Id,
                InvoiceNumber = i.InvoiceNumber,
                OrderNumber = i.OrderNumber,
                Date = i.Date,
                CustomerName = i.Customer != null ? i.Customer.Name : unknown,
                TotalAmount = i.Total,
                PaymentType = i.PaymentType,
                Status = i.Status,
                IsDeleted = i.IsDeleted,
                DeletedAt = i.DeletedAt,
                DeletedReason = i.DeletedReason,
            })
            .ToListAsync();

        // Items hold only the current page, while the counts and revenue cover every match.
        return new SalesListPage
        {
            Items = items,
            TotalCount = totalCount,
            TotalRevenue = totalRevenue,
            SalesCount = salesCount,
            TodayRevenue = todayRevenue,
            TodaySalesCount = todaySalesCount,
        };
    }
}
