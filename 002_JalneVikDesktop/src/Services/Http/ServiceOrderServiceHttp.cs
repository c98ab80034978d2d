/*
 * Implements the service order operations over HTTP through one injected HttpClient. Lookups by id
 * or order number build a URL from fixed path pieces plus the key and hand the client and URL to a
 * shared helper. Every other call goes through PostAsync, which posts the arguments packed into an
 * anonymous object and deserializes the reply. The writes (save, deposit, refund, finish, rework,
 * status change) each return a ServiceOrder read from the response.
 */
using System.Net.Http.Json;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// Desktop client for the Service Order API.
/// </summary>
public class ServiceOrderServiceHttp : IServiceOrderService
{
    private const string BaseUrl = "/api/service-orders";

    private readonly HttpClient _http;

    /// <summary>
    /// The client is kept as given, so its configuration applies to every request this class sends.
    /// </summary>
    public ServiceOrderServiceHttp(HttpClient http)
    {
        _http = http;
    }

    public Task<List<ServiceOrderListItemDto>> GetOrdersAsync(ServiceOrderFilter filter)
        => PostAsync<List<ServiceOrderListItemDto>>(eaa.fkk.asA(), filter);

    /// <summary>
    /// The anonymous body's member names come from the parameter names, so renaming a parameter
    /// here changes the JSON the server receives.
    /// </summary>
    public Task<List<ServiceStockDto>> GetStockAsync(List<int> productIds, int orderId)
        => PostAsync<List<ServiceStockDto>>(eaa.fkk.asa(), new { productIds, orderId });

    /// <summary>
    /// The id goes into the URL path rather than a body, so this is a plain read through the helper
    /// and not PostAsync.
    /// </summary>
    public Task<ServiceOrder> GetOrderAsync(int id)
        => global::A.F.A<ServiceOrder>(_http, eaa.fkk.asB() + eaa.fkk.aom() + id);

    public Task<ServiceOrderReceiptDto> GetReceiptAsync(int orderId)
        => global::A.F.A<ServiceOrderReceiptDto>(_http, eaa.fkk.asB() + eaa.fkk.aom() + orderId + eaa.fkk.asb());

    public Task<ServiceOrder> GetOrderByNumberAsync(long orderNumber)
        => global::A.F.A<ServiceOrder>(_http, eaa.fkk.asB() + eaa.fkk.asC() + orderNumber);

    public Task<ServiceOrder> SaveOrderAsync(ServiceOrder order, int? userId = null, string? userName = null, string? changeNote = null)
        => PostAsync<ServiceOrder>(eaa.fkk.asc(), new { order, userId, userName, changeNote });

    public Task<ServiceOrder> AddDepositAsync(int orderId, decimal amount, string? note = null, int? userId = null, string? userName = null)
        => PostAsync<ServiceOrder>(eaa.fkk.asB() + eaa.fkk.aom() + orderId + eaa.fkk.asD(), new { amount, note, userId, userName });

    public Task<ServiceOrder> RefundDepositsAsync(int orderId, string? note = null, int? userId = null, string? userName = null)
        => PostAsync<ServiceOrder>(eaa.fkk.asB() + eaa.fkk.aom() + orderId + eaa.fkk.asd(), new { note, userId, userName });

    public Task<ServiceOrder> FinishOrderAsync(FinishOrderRequest request, int? userId = null, string? userName = null)
        => PostAsync<ServiceOrder>(eaa.fkk.asE(), new { request, userId, userName });

    public Task<ServiceOrder> CreateReworkAsync(int orderId, string? note = null, int? userId = null, string? userName = null)
        => PostAsync<ServiceOrder>(eaa.fkk.asB() + eaa.fkk.aom() + orderId + eaa.fkk.ase(), new { note, userId, userName });

    public Task<ServiceOrder> ChangeStatusAsync(int orderId, int statusId, string? note = null, int? userId = null, string? userName = null)
        => PostAsync<ServiceOrder>(eaa.fkk.asB() + eaa.fkk.aom() + orderId + eaa.fkk.asF(), new { statusId, note, userId, userName });

    /// <summary>
    /// The same options object serializes the request and deserializes the reply; the response is
    /// passed to global::A.F.A and awaited before its body is read.
    /// </summary>
    private async Task<T> PostAsync<T>(string url, object? body)
    {
        var response = await _http.PostAsJsonAsync(url, body, global::A.f.A);
        await global::A.F.A(response);
        return (await response.Content.ReadFromJsonAsync<T>(global::A.f.A))!;
    }
}
