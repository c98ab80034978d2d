/*
 * Builds one page of the sales list from invoices, plus summary totals. Invoices are first
 * narrowed by date range and deleted flag, then by search text, payment type and status. The
 * filtered set is counted and summed, and today's figures come from the date-and-deleted set
 * alone. Rows are then sorted, paged and projected into SalesReportDto. The unnamed-customer label
 * from the settings store both matches searches and names rows that have no customer.
 */
using System.Linq.Expressions;
using JalneVik.Application.DTOs;
using JalneVik.Application;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Options;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using DbContextFactory = Microsoft.EntityFrameworkCore.IDbContextFactory<JalneVik.Infrastructure.Data.JalneVikDbContext>;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services
{
    /// <summary>
    /// تقارير من الفواتير فقط (مبيعات) — لا تعتمد على بنود الفاتورة.
    /// </summary>
    public partial class ReportingService(IAppSettingsStore store, DbContextFactory factory) : IReportingService
    {
        public async Task<SalesListPage> GetSalesListAsync(SalesListQuery q)
        {
            // A fresh context serves this call only and is disposed when the method ends.
            using var ctx = await factory.CreateDbContextAsync();
            var (fromD, toD) = ReportDays.Range(q.StartDate, q.EndDate);
            // baseInv keeps only the date and deleted filters. The today figures reuse it, so
            // search, payment and status filters never change them.
            var baseInv = ctx.Invoices.AsNoTracking().Where(inv => inv.Date >= fromD && inv.Date <= toD && inv.IsDeleted == q.OnlyDeleted);
            var invoices = baseInv;
            var search = q.Search?.Trim();
            if (!string.IsNullOrEmpty(search))
            {
                // An invoice with no customer matches when the unnamed label contains the search
                // text, ignoring case. Searching part of that label therefore finds such invoices.
                var unnamedLabel = store.Get(AppSettingsStore.CUnnamedCustomerLabel);
                var matchesUnnamed = unnamedLabel != null &&
                                     unnamedLabel.Contains(search, StringComparison.OrdinalIgnoreCase);
                // An exact invoice-number match replaces the whole query with that number alone,
                // which drops the date range. Otherwise a substring match on number or customer
                // name applies within the range.
                var exactNoDigits = await ctx.Invoices
                    .AnyAsync(i => i.InvoiceNumber == search && i.IsDeleted == q.OnlyDeleted);
                if (exactNoDigits)
                    invoices = ctx.Invoices.AsNoTracking().Where(i => i.InvoiceNumber == search && i.IsDeleted == q.OnlyDeleted);
                else
                    invoices = invoices.Where(i => EF.Functions.Like(i.InvoiceNumber, $"%{search}%")
                        || (i.Customer != null
                            ? EF.Functions.Like(i.Customer.Name, $"%{search}%")
                            : matchesUnnamed));
            }

            // نوع الدفع
            if (q.PaymentType == SalesReportPaymentTypes.Cash)
                invoices = invoices.Where(i => (int)i.PaymentType == 0);
            else if (q.PaymentType == SalesReportPaymentTypes.Credit)
                invoices = invoices.Where(i => (int)i.PaymentType == 1);
            // حالة الفاتورة
            if (!q.OnlyDeleted && q.Status != SalesReportStatuses.All)
            {
                // Any status other than All, Draft or Cancelled maps to Finalized. This filter is
                // skipped when listing deleted invoices.
                var st = q.Status switch
                {
                    SalesReportStatuses.Draft => InvoiceStatus.Draft,
                    SalesReportStatuses.Cancelled => InvoiceStatus.Cancelled,
                    _ => InvoiceStatus.Finalized
                };
                invoices = invoices.Where(i => i.Status == st);
            }

            // This count is taken after every filter but before paging, so it is the total the
            // pager works from.
            var totalCount = await invoices.CountAsync();
            // Revenue and sales count leave out cancelled invoices, unless the view itself asks
            // for cancelled or deleted ones.
            var nonCancelled = q.Status == SalesReportStatuses.Cancelled || q.OnlyDeleted
                ? invoices
                : invoices.Where(i => i.Status != InvoiceStatus.Cancelled);
            // The nullable cast lets an empty set sum to null, which then becomes 0.
            var totalRevenue = await nonCancelled.SumAsync(i => (decimal?)i.Total) ?? 0;
            var salesCount = await nonCancelled.CountAsync();
            var (todayFrom, todayTo) = ReportDays.Range(DateTime.Today, DateTime.Today);
            // Only finalized invoices count. Because the query builds on baseInv, these are also
            // limited to the requested range.
            var todayInvoices = baseInv.Where(i =>
                i.Date >= todayFrom && i.Date <= todayTo &&
                i.Status == InvoiceStatus.Finalized);
            var todayRevenue = await todayInvoices.SumAsync(i => (decimal?)i.Total) ?? 0;
            var todaySalesCount = await todayInvoices.CountAsync();

            IOrderedQueryable<Invoice>? orderedInv = null;

            // The first key starts the ordering and later keys extend it with ThenBy, so keys
            // apply in the order given.
            IOrderedQueryable<Invoice> ApplySort<TKey>(Expression<Func<Invoice, TKey>> key, bool descending) =>
                orderedInv == null
                    ? (descending ? invoices.OrderByDescending(key) : invoices.OrderBy(key))
                    : (descending ? orderedInv.ThenByDescending(key) : orderedInv.ThenBy(key));

            foreach (var s in q.Sorts)
            {
                // For sorts [Customer ascending, Total descending], rows are ordered by customer
                // name, with empty for none, then by total descending.
                orderedInv = s.Key switch
                {
                    SalesReportSortKeys.Total => ApplySort(i => i.Total, s.Descending),
                    SalesReportSortKeys.Customer =>
                        ApplySort(static i => i.Customer != null ? i.Customer.Name : "", s.Descending),
                    SalesReportSortKeys.Number => ApplySort(i => i.InvoiceNumber, s.Descending),
                    _ => ApplySort(i => i.Date, s.Descending)
                };
            }
            // With no sorts, rows run newest date first. The final Id tiebreaker keeps equal-key
            // rows in a stable order across pages.
            invoices = (orderedInv ?? invoices.OrderByDescending(i => i.Date)).ThenBy(i => i.Id);

            // A page below 1 becomes 1, and the size is held between 1 and 200. For example, page
            // 3 at size 50 skips 100 rows.
            var page = Math.Max(1, q.Page);
            var pageSize = Math.Clamp(q.PageSize, 1, 200);
            var unnamedCust = store.Get(AppSettingsStore.CUnnamedCustomerLabel);
            var items = await invoices
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .Select(inv => new SalesReportDto
                {
                    InvoiceId = inv.Id,
                    InvoiceNumber = inv.InvoiceNumber,
                    OrderNumber = inv.OrderNumber,
                    Date = inv.Date,
                    CustomerName = inv.Customer != null ? inv.Customer.Name : unnamedCust,
                    TotalAmount = inv.Total,
                    PaymentType = inv.PaymentType,
                    Status = inv.Status,
                    IsDeleted = inv.IsDeleted,
                    DeletedAt = inv.DeletedAt,
                    DeletedReason = inv.DeletedReason
                })
                .ToListAsync();

            // Items holds one page, while the counts and totals describe the whole filtered set.
            return new SalesListPage
            {
                Items = items,
                TotalCount = totalCount,
                TotalRevenue = totalRevenue,
                SalesCount = salesCount,
                TodayRevenue = todayRevenue,
                TodaySalesCount = todaySalesCount
            };
        }
    }
}
