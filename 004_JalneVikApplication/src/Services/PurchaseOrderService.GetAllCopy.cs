/*
 * Returns one page of purchase orders matching an optional date range, a text search on order
 * number or supplier name, and a status choice, along with the total count of matches. Filters are
 * built up on one untracked query, which is counted before any sorting or paging. A local helper
 * then chains the requested sort keys, and the page is loaded with its supplier and items.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Common;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Exceptions;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// Each call creates and disposes its own context from the factory, so no context is shared between
/// calls.
/// </summary>
public class PurchaseOrderService(IDbContextFactory<JalneVikDbContext> contextFactory) : IPurchaseOrderService
{
    public async Task<PagedResult<PurchaseOrder>> GetAllAsync(PurchaseOrderListQuery query)
    {
        await using var context = await contextFactory.CreateDbContextAsync();

        var baseQuery = context.PurchaseOrders.AsNoTracking();

        if (query.StartDate != null)
            baseQuery = baseQuery.Where(x => x.OrderDate >= query.StartDate.Value.Date);

        if (query.EndDate != null)
        {
            // Moves the end to the last tick of that day, so an end date at 14:30 still matches
            // orders placed at 23:00 the same day.
            var inclusiveEnd = query.EndDate.Value.Date.AddDays(1).AddTicks(-1);
            baseQuery = baseQuery.Where(x => x.OrderDate <= inclusiveEnd);
        }

        var normalizedSearch = query.Search?.Trim();
        if (!string.IsNullOrEmpty(normalizedSearch))
        {
            baseQuery = baseQuery.Where(x =>
                (x.OrderNumber != null && EF.Functions.Like(x.OrderNumber, $"%{normalizedSearch}%"))
                ||
                (x.Supplier != null && EF.Functions.Like(x.Supplier.Name, $"%{normalizedSearch}%")));
        }

        // Any status value other than the four named ones excludes cancelled orders instead of
        // applying no filter.
        baseQuery = query.Status switch
        {
            FilterOptions.Status.Draft => baseQuery.Where(x => (int)x.Status == (int)PurchaseOrderStatus.Draft),
            FilterOptions.Status.Approved => baseQuery.Where(x => (int)x.Status == (int)PurchaseOrderStatus.Approved),
            FilterOptions.Status.Received => baseQuery.Where(x => (int)x.Status == (int)PurchaseOrderStatus.Received),
            FilterOptions.Status.Cancelled => baseQuery.Where(x => (int)x.Status == (int)PurchaseOrderStatus.Cancelled),
            _ => baseQuery.Where(x => (int)x.Status != (int)PurchaseOrderStatus.Cancelled)
        };

        // Counted before sorting and paging, so the total covers every filtered row, not just one
        // page.
        var totalCount = await baseQuery.CountAsync();

        IOrderedQueryable<PurchaseOrder>? orderedQuery = null;

        // The first key uses OrderBy and later keys use ThenBy, so earlier entries in Sorts take
        // priority.
        IOrderedQueryable<PurchaseOrder> ApplySort<TKey>(Expression<Func<PurchaseOrder, TKey>> keySelector, bool descending)
        {
            if (orderedQuery == null)
                return descending ? baseQuery.OrderByDescending(keySelector) : baseQuery.OrderBy(keySelector);
            return descending ? orderedQuery.ThenByDescending(keySelector) : orderedQuery.ThenBy(keySelector);
        }

        foreach (var sort in query.Sorts)
        {
            switch (sort.Key)
            {
                case FilterOptions.Total:
                    orderedQuery = ApplySort(x => x.Total, sort.Descending);
                    break;
                case FilterOptions.Supplier:
                    // Orders without a supplier sort as if the name were an empty string.
                    orderedQuery = ApplySort(x => x.Supplier == null ? string.Empty : x.Supplier.Name, sort.Descending);
                    break;
                default:
                    // Unrecognized sort keys fall back to order date.
                    orderedQuery = ApplySort(x => x.OrderDate, sort.Descending);
                    break;
            }
        }

        if (orderedQuery == null)
            orderedQuery = baseQuery.OrderByDescending(x => x.OrderDate);

        // Id breaks ties, so rows with equal sort keys keep one order from page to page.
        orderedQuery = orderedQuery.ThenBy(x => x.Id);

        var page = Math.Max(1, query.Page);
        // Page 0 becomes 1 and PageSize 500 becomes 200; with page 3 and size 20, the query skips
        // 40 rows.
        var pageSize = Math.Clamp(query.PageSize, 1, 200);

        var items = await orderedQuery
            .Include(x => x.Supplier)
            .Include(x => x.Items)
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .ToListAsync();

        return new PagedResult<PurchaseOrder>
        {
            Items = items,
            TotalCount = totalCount
        };
    }
}
