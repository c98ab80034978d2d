/*
 * Declares service-order operations: filtered listing, a stock check for products on an order,
 * lookup by id or number, save, status change, deposits, finishing, rework and receipt building.
 */
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IServiceOrderService
{
    Task<List<ServiceOrderListItemDto>> GetOrdersAsync(ServiceOrderFilter filter);
    Task<List<ServiceStockDto>> GetStockAsync(List<int> productIds, int orderId);
    Task<ServiceOrder?> GetOrderAsync(int id);
    /// <summary>
    /// Order numbers are long while ids are int, so the two lookups use different keys.
    /// </summary>
    Task<ServiceOrder?> GetOrderByNumberAsync(long orderNumber);

    /// <summary>
    /// The mutating methods take an optional user id, user name and note, each defaulting to null.
    /// </summary>
    Task<ServiceOrder> SaveOrderAsync(ServiceOrder order, int? userId = null, string? userName = null, string? changeNote = null);

    Task<ServiceOrder> ChangeStatusAsync(int orderId, int statusId, string? note = null, int? userId = null, string? userName = null);

    Task<ServiceOrder> AddDepositAsync(
        int orderId,
        decimal amount,
        string? note = null,
        int? userId = null,
        string? userName = null);

    Task<ServiceOrder> RefundDepositsAsync(
        int orderId,
        string? note = null,
        int? userId = null,
        string? userName = null);

    Task<ServiceOrder> FinishOrderAsync(FinishOrderRequest request, int? userId = null, string? userName = null);

    Task<ServiceOrder> CreateReworkAsync(int orderId, string? note = null, int? userId = null, string? userName = null);

    Task<ServiceOrderReceiptDto> GetReceiptAsync(int orderId);
}
