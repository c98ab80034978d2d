/*
 * Implements the customer service contract over HTTP by turning each method into a request under
 * api/customers and reading the reply with the shared ServerApiClient.JsonOptions. The only state
 * is the injected HttpClient, so relative paths like api/customers resolve against that client's
 * base address. List reads turn a null JSON body into an empty list. Write calls await
 * EnsureSuccess on the response before reading any body.
 */
using System.Net.Http.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services.Http;

public class CustomerServiceHttp : ICustomerService
{
    private readonly HttpClient _http;

    public CustomerServiceHttp(HttpClient http)
    {
        _http = http;
    }

    public async Task<IEnumerable<Customer>> GetAllAsync()
    {
        // GetFromJsonAsync yields null when the body is the JSON literal null, and the fallback
        // turns that into an empty list rather than passing null up.
        var list = await _http.GetFromJsonAsync<List<Customer>>("api/customers", ServerApiClient.JsonOptions);
        return list ?? new List<Customer>();
    }

    public async Task<IEnumerable<Customer>> GetAllWithStatsAsync()
    {
        var list = await _http.GetFromJsonAsync<List<Customer>>("api/customers/with-stats", ServerApiClient.JsonOptions);
        return list ?? new List<Customer>();
    }

    public async Task<IEnumerable<Customer>> SearchAsync(string query)
    {
        // EscapeDataString percent-encodes the query, so characters such as & or spaces stay
        // inside the one parameter. A null query throws ArgumentNullException before any request
        // is sent.
        var list = await _http.GetFromJsonAsync<List<Customer>>("api/customers/search?query=" + Uri.EscapeDataString(query), ServerApiClient.JsonOptions);
        return list ?? new List<Customer>();
    }

    public async Task<(IEnumerable<Customer> Items, int TotalCount)> GetPagedCustomersAsync(
        string? search, string? statusFilter, string? debtFilter,
        List<(string Column, bool Descending)>? sorts, int page, int pageSize)
    {
        // Filters, sorts and paging go in a POST body instead of the query string, and the
        // anonymous object's property names become the JSON keys.
        var response = await _http.PostAsJsonAsync("api/customers/paged", new
        {
            Search = search,
            StatusFilter = statusFilter,
            DebtFilter = debtFilter,
            Sorts = sorts,
            Page = page,
            PageSize = pageSize
        }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        var result = await response.Content.ReadFromJsonAsync<PagedCustomerResult>(ServerApiClient.JsonOptions);
        // A null body falls back to no items and a count of 0, so a caller sees an empty page
        // instead of null.
        return (result?.Items ?? new List<Customer>(), result?.TotalCount ?? 0);
    }

    /// <summary>
    /// Unlike the other reads, this uses a GetAsync&lt;Customer&gt; extension on HttpClient, and
    /// JsonOptions is not passed here.
    /// </summary>
    public Task<Customer?> GetByIdAsync(int id) => _http.GetAsync<Customer>($"api/customers/{id}");

    public async Task<Customer> CreateAsync(Customer customer)
    {
        var response = await _http.PostAsJsonAsync("api/customers", customer, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        // The body is read only after EnsureSuccess returns, and the returned Customer is the
        // server's reply, not the object passed in.
        return (await response.Content.ReadFromJsonAsync<Customer>(ServerApiClient.JsonOptions))!;
    }

    public async Task<Customer> UpdateAsync(Customer customer)
    {
        var response = await _http.PutAsJsonAsync("api/customers", customer, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return (await response.Content.ReadFromJsonAsync<Customer>(ServerApiClient.JsonOptions))!;
    }

    public async Task DeleteAsync(int id)
    {
        var response = await _http.DeleteAsync($"api/customers/{id}");
        await response.EnsureSuccess();
    }

    public async Task<decimal> GetTotalPurchasesAsync(int customerId)
    {
        // The body is deserialized straight to a decimal, so it must be a bare JSON number.
        return await _http.GetFromJsonAsync<decimal>($"api/customers/{customerId}/total-purchases", ServerApiClient.JsonOptions);
    }

    public async Task RecordPaymentAsync(int customerId, decimal amount, string? notes = null, int userId = 1)
    {
        // The customer id travels in the path, while amount, notes and user id go in the body. A
        // call that omits userId sends 1.
        var response = await _http.PostAsJsonAsync($"api/customers/{customerId}/record-payment", new
        {
            Amount = amount,
            Notes = notes,
            UserId = userId
        }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
    }

    public async Task VoidPaymentAsync(int paymentId, int userId, string reason, int? currentSessionId = null)
    {
        // Unlike RecordPaymentAsync, the payment id goes in the body rather than the path, and the
        // URL names no customer.
        var response = await _http.PostAsJsonAsync("api/customers/void-payment", new
        {
            PaymentId = paymentId,
            UserId = userId,
            Reason = reason,
            CurrentSessionId = currentSessionId
        }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
    }

    /// <summary>
    /// The property names must match the server's page JSON under ServerApiClient.JsonOptions.
    /// </summary>
    private record PagedCustomerResult(List<Customer> Items, int TotalCount);
}
