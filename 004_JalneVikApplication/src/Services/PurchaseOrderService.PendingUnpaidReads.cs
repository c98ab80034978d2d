/*
 * Reads purchase orders with a new context from contextFactory on each call, so every method
 * returns detached entities once its context is disposed. The single-order lookup loads the whole
 * order graph, while the lists load only order rows, with the supplier added for pending orders.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Common;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class PurchaseOrderService : IPurchaseOrderService
{
    public async Task<PurchaseOrder?> GetByIdAsync(int id)
    {
        using var db = await contextFactory.CreateDbContextAsync();
        // Items is included twice so that one chain loads product Units and the other loads
        // Barcodes. IgnoreQueryFilters also returns rows that the model's global filters would
        // hide.
        return await db.PurchaseOrders.AsNoTracking().IgnoreQueryFilters().Include(static (PurchaseOrder order) => order.Supplier).Include(static (PurchaseOrder order) => order.Items).ThenInclude(static (PurchaseOrderItem item) => item.Product).ThenInclude(static (Product product) => product.Units).Include(static (PurchaseOrder order) => order.Items).ThenInclude(static (PurchaseOrderItem item) => item.Product).ThenInclude(static (Product product) => product.Barcodes)
            .Include(static (PurchaseOrder order) => order.Expenses)
            .FirstOrDefaultAsync(order => order.Id == id);
    }

    public async Task<IEnumerable<PurchaseOrder>> GetPendingOrdersAsync()
    {
        using var db = await contextFactory.CreateDbContextAsync();
        return await db.PurchaseOrders.AsNoTracking().Include(static (PurchaseOrder order) => order.Supplier).Where(static (PurchaseOrder order) => order.Status == PurchaseOrderStatus.Pending).OrderByDescending(static (PurchaseOrder order) => order.OrderDate).ToListAsync();
    }

    public async Task<IEnumerable<PurchaseOrder>> GetUnpaidOrdersAsync(int supplierId)
    {
        using var db = await contextFactory.CreateDbContextAsync();
        // Only Received orders count here, so Total 500 with PaidAmount 499 is listed and
        // PaidAmount 500 is not. Supplier is not loaded.
        return await db.PurchaseOrders.AsNoTracking().Where(x => x.SupplierId == supplierId && x.Status == PurchaseOrderStatus.Received && x.PaidAmount < x.Total).OrderByDescending(static (PurchaseOrder order) => order.OrderDate)
            .ToListAsync();
    }
}
