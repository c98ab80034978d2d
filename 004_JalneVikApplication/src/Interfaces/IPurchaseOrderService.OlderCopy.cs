/*
 * Declares asynchronous purchase-order operations: listing, pending and unpaid-by-supplier
 * queries, lookup by id, create, update, delete, receiving and voiding.
 */
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Interfaces;

public interface IPurchaseOrderService
{
    Task<IEnumerable<PurchaseOrder>> GetAllAsync();
    Task<IEnumerable<PurchaseOrder>> GetPendingAsync();
    Task<PurchaseOrder?> GetByIdAsync(int id);
    Task<PurchaseOrder> CreateAsync(PurchaseOrder order);
    Task<PurchaseOrder> UpdateAsync(PurchaseOrder order);
    Task DeleteAsync(int id);
    /// <summary>
    /// Every argument after orderId is optional, with paymentMethod Cash and affectsCashDrawer true
    /// by default; updatedItems maps an int key to units, cost, unit id, batch number and units per
    /// package.
    /// </summary>
    Task ReceiveOrderAsync(int orderId, decimal? paidAmount = null, Dictionary<int, (decimal ActualUnits, decimal CostPrice, int? ActualUnitId, string BatchNumber, decimal UnitsPerPackage)>? updatedItems = null, int? cashDrawerSessionId = null, PaymentMethod paymentMethod = PaymentMethod.Cash, bool affectsCashDrawer = true, List<PurchaseOrderExpense>? expenses = null);
    Task VoidOrderAsync(int orderId, int userId, string reason);
    Task<IEnumerable<PurchaseOrder>> GetUnpaidBySupplierIdAsync(int supplierId);
}
