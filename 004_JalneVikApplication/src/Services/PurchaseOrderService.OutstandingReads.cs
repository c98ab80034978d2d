/*
 * Read-only purchase order queries; each method opens its own context from the factory, runs one
 * no-tracking query and disposes the context before returning, so callers get detached entities.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class PurchaseOrderService : IPurchaseOrderService
    {
        /// <summary>
        /// Includes Supplier and Items and sorts newest OrderDate first, with no filter beyond any
        /// global query filters.
        /// </summary>
        public async Task<IEnumerable<PurchaseOrder>> GetAllAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.PurchaseOrders
                .AsNoTracking()
                .Include(o => o.Supplier)
                .Include(o => o.Items)
                .OrderByDescending(o => o.OrderDate)
                .ToListAsync();
        }

        public async Task<IEnumerable<PurchaseOrder>> GetOutstandingBySupplierAsync(int supplierId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // Status is compared as the integer 1, and PaidAmount < Total keeps partly paid orders
            // (paid 40 of 100 stays, 100 of 100 drops); navigations are not loaded.
            return await context.PurchaseOrders
                .AsNoTracking()
                .Where(o => o.SupplierId == supplierId 
                         && (int)o.Status == 1
                         && o.PaidAmount < o.Total) // Not fully paid
                .OrderByDescending(o => o.OrderDate)
                .ToListAsync();
        }

        public async Task<PurchaseOrder?> GetByIdIncludingDeletedAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // IgnoreQueryFilters lifts global filters; Items is included twice so each Product
            // gets both Units and Barcodes. Returns null when no id matches.
            return await context.PurchaseOrders
                .AsNoTracking()
                .IgnoreQueryFilters()
                .Include(o => o.Supplier)
                .Include(o => o.Items)
                    .ThenInclude(i => i.Product)
                        .ThenInclude(p => p.Units)
                .Include(o => o.Items)
                    .ThenInclude(i => i.Product)
                        .ThenInclude(p => p.Barcodes)
                .Include(o => o.Expenses)
                .FirstOrDefaultAsync(o => o.Id == id);
        }
    }
}
