/*
 * Builds one filtered, sorted page of purchase orders from a new read-only context. The date, text
 * and status filters are stacked onto a single query. The total is counted before sorting and
 * paging. The chosen page is then loaded with its supplier and items included.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class PurchaseOrderService : IPurchaseOrderService
{
    public async Task<PagedResult<PurchaseOrder>> GetListAsync(PurchaseOrderListQuery query)
    {
        using var context = await contextFactory.CreateDbContextAsync();

        var baseQuery = context.PurchaseOrders.AsNoTracking();

        if (query.StartDate != null)
            baseQuery = baseQuery.Where(x => x.OrderDate >= query.StartDate.Value.Date);

        if (query.EndDate != null)
        {
            // Makes the end date inclusive for the whole day: an EndDate of 5 March becomes 5
            // March 23:59:59.9999999, so orders placed at any time that day still match.
            var end = query.EndDate.Value.Date.AddDays(1).AddTicks(-1);
            baseQuery = baseQuery.Where(x => x.OrderDate <= end);
        }

        // A search of only whitespace trims to empty, so no text filter is applied.
        var search = query.Search?.Trim();
        if (!string.IsNullOrEmpty(search))
        {
            baseQuery = baseQuery.Where(x =>
                (x.OrderNumber != null && EF.Functions.Like(x.OrderNumber, $"%{search}%")) ||
                (x.Supplier != null && EF.Functions.Like(x.Supplier.Name, $"%{search}%")));
        }

        switch (query.Status)
        {
            case "Taslak":
                baseQuery = baseQuery.Where(x => (int)x.Status == 0);
                break;
            case "Onaylandı":
                baseQuery = baseQuery.Where(x => (int)x.Status == 1);
                break;
            case "Sevk edildi":
                baseQuery = baseQuery.Where(x => (int)x.Status == 2);
                break;
            case "Tamamlandı":
                baseQuery = baseQuery.Where(x => (int)x.Status == 3);
                break;
            // A null or unrecognized status hides status 3, so those orders appear only when that
            // status is chosen by name.
            default:
                baseQuery = baseQuery.Where(x => (int)x.Status != 3);
                break;
        }

        // The count is taken before paging, so the total covers every matching order and not just
        // this page.
        var totalCount = await baseQuery.CountAsync();

        IOrderedQueryable<PurchaseOrder>? ordered = null;
        foreach (var sort in query.Sorts)
        {
            switch (sort.Key)
            {
                case "total":
                    ordered = ApplySort(x => x.Total, sort.Descending);
                    break;
                case "supplier":
                    ordered = ApplySort(x => x.Supplier != null ? x.Supplier.Name : string.Empty, sort.Descending);
                    break;
                default:
                    ordered = ApplySort(x => x.OrderDate, sort.Descending);
                    break;
            }
        }

        // With no sort keys, the list falls back to the newest order date first.
        ordered ??= baseQuery.OrderByDescending(x => x.OrderDate);
        // Id is the last tiebreaker, so rows with equal sort values keep a stable order across
        // pages.
        ordered = ordered.ThenBy(x => x.Id);

        var page = Math.Max(1, query.Page);
        // A page below 1 becomes 1, and the page size is held between 1 and 200. For example, a
        // requested size of 500 gives 200, so page 3 skips 400 rows.
        var pageSize = Math.Clamp(query.PageSize, 1, 200);
        var items = await ordered.Include(x => x.Supplier).Include(x => x.Items)
            .Skip((page - 1) * pageSize).Take(pageSize).ToListAsync();

        return new PagedResult<PurchaseOrder> { Items = items, TotalCount = totalCount };
    }
}
