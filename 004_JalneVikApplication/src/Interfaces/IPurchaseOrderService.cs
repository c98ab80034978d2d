/*
 * Declares the purchase-order lifecycle: listing and querying, pending orders, create, update,
 * delete, receiving, voiding and a supplier's unpaid orders. Receiving takes optional per-item
 * overrides, payment details and expenses.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.DTOs;

namespace JalneVik.Application.Interfaces
{
    public interface IPurchaseOrderService
    {
        Task<IEnumerable<PurchaseOrder>> GetAllAsync();
        Task<PagedResult<PurchaseOrder>> QueryAsync(PurchaseOrderListQuery query);
        Task<IEnumerable<PurchaseOrder>> GetPendingAsync();
        Task<PurchaseOrder?> GetByIdAsync(int id);
        Task<PurchaseOrder> CreateAsync(PurchaseOrder order);
        Task<PurchaseOrder> UpdateAsync(PurchaseOrder order);
        Task DeleteAsync(int id);

        /// <param name="orderId">ID of the purchase order to receive</param>
        /// <param name="paidAmount">Amount paid upfront</param>
        Task ReceiveOrderAsync(
            int orderId,
            decimal? paidAmount = null,
            Dictionary<int, (decimal Quantity, decimal Cost, int? ProductUnitId, string? UnitName, decimal ConversionFactor)>? updatedItems = null,
            int? cashDrawerSessionId = null,
            PaymentMethod paymentMethod = PaymentMethod.Cash,
            bool affectsCashDrawer = true,
            List<PurchaseOrderExpense>? expenses = null);

        Task VoidOrderAsync(int orderId, int userId, string reason);

        Task<IEnumerable<PurchaseOrder>> GetUnpaidBySupplierIdAsync(int supplierId);
    }
}
