/*
 * Reads workshop catalog data through a short-lived database context per call, created from the
 * factory and disposed when the method ends. Queries run without change tracking, so callers get
 * detached objects. Child collections are attached afterwards. Fields are filtered and sorted in
 * memory, and products are loaded by a second query and matched to their items.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JalneVik.Application.Services
{
    public partial class ServicesCatalogService : IServicesCatalogService
    {
        public async Task<List<AssetType>> GetAssetTypesAsync(bool includeInactive = false)
        {
            using var db = await dbContextFactory.CreateDbContextAsync();
            var types = await db.AssetTypes.AsNoTracking()
                .Include(t => t.Fields)
                .Where(t => !t.IsDeleted && (includeInactive || t.IsActive))
                .OrderBy(t => t.SortOrder).ThenBy(t => t.Id)
                .ToListAsync();

            foreach (var type in types)
            {
                // Include brings in every field of a type, so the inactive filter and the ordering
                // are applied here in memory. With includeInactive false, an active type keeps
                // only its active fields.
                type.Fields = type.Fields
                    .Where(f => includeInactive || f.IsActive)
                    .OrderBy(f => f.SortOrder).ThenBy(f => f.Id)
                    .ToList();
            }

            return types;
        }

        public async Task<List<ServiceOrderStatus>> GetOrderStatusesAsync(bool includeInactive = false)
        {
            using var db = await dbContextFactory.CreateDbContextAsync();
            return await db.ServiceOrderStatuses.AsNoTracking()
                .Where(s => !s.IsDeleted && (includeInactive || s.IsActive))
                .OrderBy(s => s.SortOrder).ThenBy(s => s.Id)
                .ToListAsync();
        }

        public async Task<List<ServiceItem>> GetServiceItemsAsync(bool includeInactive = false)
        {
            using var db = await dbContextFactory.CreateDbContextAsync();
            var itemsQuery = db.ServiceItems.AsNoTracking().Where(i => !i.IsDeleted);
            if (!includeInactive) itemsQuery = itemsQuery.Where(i => i.IsActive);

            // Items are ordered by name only, unlike the other lists, which sort by SortOrder and
            // then Id.
            var items = await itemsQuery.OrderBy(i => i.Name).ToListAsync();

            // Load the used products for all items in a single query.
            var itemIds = items.Select(i => i.Id).ToList();
            // With no items there is nothing to match, so the product query is skipped and the
            // method returns an empty list.
            if (itemIds.Count > 0)
            {
                var productsByItemId = await db.Products.AsNoTracking()
                    .Where(p => !p.IsDeleted && p.ServiceItemId != null && itemIds.Contains(p.ServiceItemId.Value))
                    .OrderBy(p => p.SortOrder).ThenBy(p => p.Name)
                    .ToListAsync();

                // GroupBy keeps source order, so each item's products stay sorted by SortOrder,
                // then Name.
                var dict = productsByItemId
                    .GroupBy(p => p.ServiceItemId!.Value)
                    .ToDictionary(g => g.Key, g => g.ToList());

                foreach (var item in items)
                {
                    // Items with no matching products get an empty list rather than keeping
                    // whatever UsedProducts held before.
                    item.UsedProducts = dict.TryGetValue(item.Id, out var list) ? list : new List<Product>();
                }
            }

            return items;
        }
    }
}
