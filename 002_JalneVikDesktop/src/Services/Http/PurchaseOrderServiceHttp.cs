/*
 * Implements the purchase-order service contract over HTTP, with each method sending a single
 * request to a route under api/purchase-orders. Request and response bodies use the shared
 * ServerApiClient.JsonOptions so both sides agree on JSON naming. Methods that post or delete
 * check the status through EnsureSuccess before reading any body. The injected HttpClient is the
 * only state, and the list methods fall back to an empty list when the body reads as null.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using System.Net.Http.Json;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// Client implementation of IPurchaseOrderService that forwards each call to the back-office web
/// API under api/purchase-orders and serializes with ServerApiClient.JsonOptions.
/// </summary>
public class PurchaseOrderServiceHttp : IPurchaseOrderService
{
    /// <summary>
    /// Every route here is relative, so this client must have a BaseAddress, or HttpClient rejects
    /// the request.
    /// </summary>
    private readonly HttpClient _http;

    public PurchaseOrderServiceHttp(HttpClient http) => _http = http;

    public async Task<PagedResult<PurchaseOrder>> QueryAsync(PurchaseOrderListQuery query)
    {
        // Filter and paging criteria travel in a POST body rather than a query string, and the
        // status is checked first so an error body is never read as a page.
        var response = await _http.PostAsJsonAsync("api/purchase-orders/query", query, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<PagedResult<PurchaseOrder>>(ServerApiClient.JsonOptions) ?? new PagedResult<PurchaseOrder>();
    }

    /// <summary>
    /// GetFromJsonAsync throws on a non-success status by itself, which is why no EnsureSuccess
    /// call appears in the GET list methods.
    /// </summary>
    public async Task<IEnumerable<PurchaseOrder>> GetAllAsync()
        => await _http.GetFromJsonAsync<List<PurchaseOrder>>("api/purchase-orders/", ServerApiClient.JsonOptions) ?? new();

    public async Task<IEnumerable<PurchaseOrder>> GetPendingAsync()
        => await _http.GetFromJsonAsync<List<PurchaseOrder>>("api/purchase-orders/pending", ServerApiClient.JsonOptions) ?? new();

    public Task<PurchaseOrder?> GetByIdAsync(int id)
        => _http.GetAsync<PurchaseOrder>($"api/purchase-orders/{id}");

    public async Task<PurchaseOrder> CreateAsync(PurchaseOrder order)
    {
        var response = await _http.PostAsJsonAsync("api/purchase-orders/", order, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<PurchaseOrder>(ServerApiClient.JsonOptions);
    }

    public async Task<PurchaseOrder> UpdateAsync(PurchaseOrder order)
    {
        // The update goes to the collection route with PUT, so the order's identity comes only
        // from the serialized body, not the URL.
        var response = await _http.PutAsJsonAsync("api/purchase-orders/", order, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<PurchaseOrder>(ServerApiClient.JsonOptions);
    }

    public async Task DeleteAsync(int id)
    {
        var response = await _http.DeleteAsync($"api/purchase-orders/{id}");
        await response.EnsureSuccess();
    }

    public async Task ReceiveOrderAsync(
        int orderId,
        decimal? paidAmount = null,
        Dictionary<int, (decimal Quantity, decimal Cost, int? ProductUnitId, string? UnitName, decimal ConversionFactor)>? updatedItems = null,
        int? cashDrawerSessionId = null,
        PaymentMethod paymentMethod = PaymentMethod.Cash,
        bool affectsCashDrawer = true,
        List<PurchaseOrderExpense>? expenses = null)
    {
        // The order id goes in the route and everything else in one anonymous body whose property
        // names come from the parameter names, so renaming a parameter changes the JSON the server
        // receives.
        var response = await _http.PostAsJsonAsync(
            $"api/purchase-orders/{orderId}/receive",
            new
            {
                paidAmount,
                updatedItems,
                cashDrawerSessionId,
                paymentMethod,
                affectsCashDrawer,
                expenses
            },
            ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
    }

    public async Task VoidOrderAsync(int orderId, int userId, string reason)
    {
        // Voiding sends the acting user and the reason in the body, and no response body is read.
        var response = await _http.PostAsJsonAsync(
            $"api/purchase-orders/{orderId}/void",
            new
            {
                userId,
                reason
            },
            ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
    }

    /// <summary>
    /// The supplier id is placed in the path, so the query returns that supplier's unpaid orders.
    /// </summary>
    public async Task<IEnumerable<PurchaseOrder>> GetUnpaidBySupplierIdAsync(int supplierId)
        => await _http.GetFromJsonAsync<List<PurchaseOrder>>($"api/purchase-orders/unpaid-by-supplier/{supplierId}", ServerApiClient.JsonOptions) ?? new();
}
