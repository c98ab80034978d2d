using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using System.Net.Http.Json;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// Client implementation of IPurchaseOrderService that forwards each call to the back-office web
/// API under api/purchaseorders and serializes with LocalJsonOptions.Default.
/// </summary>
public class PurchaseOrderServiceHttp : IPurchaseOrderService
{
    private readonly HttpClient _http;

    public PurchaseOrderServiceHttp(HttpClient http) => _http = http;

    public async Task<PagedResult<PurchaseOrder>> QueryAsync(PurchaseOrderListQuery query)
    {
        var response = await _http.PostAsJsonAsync("api/purchaseorders/query", query, LocalJsonOptions.Default);
        // Status is checked before the body is read, so an error response is never parsed as a
        // page.
        await response.EnsureSuccessAsync();
        // A JSON null body yields an empty page instead of null.
        return await response.Content.ReadFromJsonAsync<PagedResult<PurchaseOrder>>(LocalJsonOptions.Default) ?? new PagedResult<PurchaseOrder>();
    }

    public async Task<IEnumerable<PurchaseOrder>> GetAllAsync()
        => await _http.GetFromJsonAsync<List<PurchaseOrder>>("api/purchaseorders/", LocalJsonOptions.Default) ?? new();

    public async Task<IEnumerable<PurchaseOrder>> GetPendingAsync()
        => await _http.GetFromJsonAsync<List<PurchaseOrder>>("api/purchaseorders/pending", LocalJsonOptions.Default) ?? new();

    public Task<PurchaseOrder?> GetByIdAsync(int id)
        => _http.GetFromJsonOrDefaultAsync<PurchaseOrder>($"api/purchaseorders/{id}");

    public async Task<PurchaseOrder> CreateAsync(PurchaseOrder order)
    {
        var response = await _http.PostAsJsonAsync("api/purchaseorders/", order, LocalJsonOptions.Default);
        await response.EnsureSuccessAsync();
        return await response.Content.ReadFromJsonAsync<PurchaseOrder>(LocalJsonOptions.Default);
    }

    public async Task<PurchaseOrder> UpdateAsync(PurchaseOrder order)
    {
        var response = await _http.PutAsJsonAsync("api/purchaseorders/", order, LocalJsonOptions.Default);
        await response.EnsureSuccessAsync();
        return await response.Content.ReadFromJsonAsync<PurchaseOrder>(LocalJsonOptions.Default);
    }

    public async Task DeleteAsync(int id)
    {
        var response = await _http.DeleteAsync($"api/purchaseorders/{id}");
        await response.EnsureSuccessAsync();
    }

    public async Task ReceiveOrderAsync(
        int orderId,
        decimal? paidAmount = null,
        Dictionary<int, (decimal quantity, decimal unitCost, int? batchId, string? notes, decimal receivedQuantity)>? updatedItems = null,
        int? cashDrawerSessionId = null,
        PaymentMethod paymentMethod = PaymentMethod.Cash,
        bool affectsCashDrawer = true,
        List<PurchaseOrderExpense>? expenses = null)
    {
        // The anonymous object's property names become the JSON field names, so renaming any of
        // these parameters changes the payload the server binds.
        var response = await _http.PostAsJsonAsync(
            $"api/purchaseorders/{orderId}/receive",
            new
            {
                paidAmount,
                updatedItems,
                cashDrawerSessionId,
                paymentMethod,
                affectsCashDrawer,
                expenses
            },
            LocalJsonOptions.Default);
        await response.EnsureSuccessAsync();
    }

    public async Task VoidOrderAsync(int orderId, int userId, string reason)
    {
        // Order id travels in the route; who voided it and why travel in the body.
        var response = await _http.PostAsJsonAsync(
            $"api/purchaseorders/{orderId}/void",
            new
            {
                userId,
                reason
            },
            LocalJsonOptions.Default);
        await response.EnsureSuccessAsync();
    }

    public async Task<IEnumerable<PurchaseOrder>> GetUnpaidBySupplierIdAsync(int supplierId)
        => await _http.GetFromJsonAsync<List<PurchaseOrder>>($"api/purchaseorders/supplier/unpaid/{supplierId}", LocalJsonOptions.Default) ?? new();
}
