using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Services
{
    /// <summary>
    /// The paged list query of IPurchaseOrderService (the newer interface), lifted from the newer
    /// copy PurchaseOrderService.NewerVersion onto this model's names: Total, OrderDate, ReceivedDate.
    /// </summary>
    public partial class PurchaseOrderService
    {
        public async Task<PagedResult<PurchaseOrder>> QueryAsync(PurchaseOrderListQuery q)
        {
            q.Normalize();
            using var context = await _contextFactory.CreateDbContextAsync();

            // Normalize runs before any value of q is read. Global query filters are bypassed, so
            // rows they would hide are listed too.
            var query = context.PurchaseOrders.AsNoTracking().Include(o => o.Supplier).Include(o => o.Items).ThenInclude(i => i.Product).Include(o => o.Expenses).IgnoreQueryFilters();

            if (q.SupplierId.HasValue)
                query = query.Where(o => o.SupplierId == q.SupplierId.Value);

            if (q.Status.HasValue)
                query = query.Where(o => o.Status == q.Status.Value);

            var trimmed = q.SearchText?.Trim();
            if (!string.IsNullOrWhiteSpace(trimmed))
            {
                // LIKE, as the supplier search: SQLite's Contains (instr) would tell "mill" from "Mill".
                query = query.Where(o => EF.Functions.Like(o.OrderNumber, $"%{trimmed}%") || (o.Supplier != null && EF.Functions.Like(o.Supplier.Name, $"%{trimmed}%")));
            }

            if (q.From.HasValue)
            {
                var from = q.From.Value;
                // The action date is the receive date for received orders that have one, and the
                // order date otherwise. Both bounds compare against its date part and are
                // inclusive.
                query = query.Where(o => (o.Status == PurchaseOrderStatus.Received && o.ReceivedDate.HasValue ? o.ReceivedDate.Value.Date : o.OrderDate.Date) >= from);
            }

            if (q.To.HasValue)
            {
                var to = q.To.Value;
                query = query.Where(o => (o.Status == PurchaseOrderStatus.Received && o.ReceivedDate.HasValue ? o.ReceivedDate.Value.Date : o.OrderDate.Date) <= to);
            }

            if (q.SortBy == "actiondate")
            {
                // Uses the same action-date rule, compared as full timestamps.
                query = q.SortDescending
                    ? query.OrderByDescending(o => o.Status == PurchaseOrderStatus.Received && o.ReceivedDate.HasValue ? o.ReceivedDate.Value : o.OrderDate)
                    : query.OrderBy(o => o.Status == PurchaseOrderStatus.Received && o.ReceivedDate.HasValue ? o.ReceivedDate.Value : o.OrderDate);
            }
            else
            {
                // Unknown sort names fall back to the order date.
                IOrderedQueryable<PurchaseOrder> ApplyOrder<TKey>(Expression<Func<PurchaseOrder, TKey>> key, bool descending)
                    => descending ? query.OrderByDescending(key) : query.OrderBy(key);

                query = q.SortBy switch
                {
                    "ordernumber" => ApplyOrder(o => o.OrderNumber, q.SortDescending),
                    "totalamount" => ApplyOrder(o => o.Total, q.SortDescending),
                    _ => ApplyOrder(o => o.OrderDate, q.SortDescending)
                };
            }

            // Paging runs after filtering and sorting.
            var totalCount = await query.CountAsync();
            var items = await query.Skip((q.PageNumber - 1) * q.PageSize).Take(q.PageSize).ToListAsync();
            return new PagedResult<PurchaseOrder> { Items = items, TotalCount = totalCount };
        }
    }
}
