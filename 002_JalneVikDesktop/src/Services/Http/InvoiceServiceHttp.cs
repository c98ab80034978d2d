/*
 * Implements IInvoiceService for the desktop client by turning each call into a request against
 * the server's invoice endpoints over the injected HttpClient. Request bodies and responses go
 * through the shared ServerApiClient.JsonOptions, so both directions follow the same JSON naming
 * rules. Write calls post either the entity itself or an anonymous object whose property names
 * form the request body. They then await EnsureSuccess before reading any returned value. List
 * reads use GetFromJsonAsync and fall back to an empty list when the body deserializes to null.
 */
using System.Net.Http.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;


/*
 * GENERAL DESCRIPTION FOR ALL CLASSES:
 * 
 * These Http services act as the bridge between the Desktop UI and the Backend API.
 * They use HttpClient.GetFromJsonAsync to retrieve JSON and automatically deserialize it into C# Lists.
 */

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// One HttpClient, taken through the primary constructor, serves every method. Paths such as
/// "api/invoices/today" are relative, so they resolve against the client's BaseAddress, which
/// whoever builds the client has to set.
/// </summary>
public class InvoiceServiceHttp(HttpClient http) : IInvoiceService
{
    public async Task<Invoice> CreateInvoiceAsync(Invoice invoice)
    {
        var response = await http.PostAsJsonAsync("api/invoices/", invoice, ServerApiClient.JsonOptions);
        // The body is read only after EnsureSuccess completes, so the invoice returned is the
        // server's copy deserialized from the response, not the object passed in.
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<Invoice>(ServerApiClient.JsonOptions);
    }

    public Task<Invoice?> GetByIdAsync(int id)
        => http.GetAsync<Invoice>($"api/invoices/{id}");

    /// <summary>
    /// GetFromJsonAsync throws HttpRequestException on a non-success status. The ?? [] only covers
    /// a body of JSON null, which becomes an empty list.
    /// </summary>
    public async Task<List<Invoice>> GetTodayInvoicesAsync()
        => await http.GetFromJsonAsync<List<Invoice>>("api/invoices/today", ServerApiClient.JsonOptions) ?? [];

    /// <summary>
    /// Only the date part is sent, formatted yyyy-MM-dd, so the time of day on from and to is
    /// dropped. The escaping leaves the digits and hyphens unchanged.
    /// </summary>
    public async Task<List<Invoice>> GetByDateRangeAsync(DateTime from, DateTime to)
        => await http.GetFromJsonAsync<List<Invoice>>($"api/invoices/by-date-range?from={Uri.EscapeDataString(from.ToString("yyyy-MM-dd"))}&to={Uri.EscapeDataString(to.ToString("yyyy-MM-dd"))}", ServerApiClient.JsonOptions) ?? [];

    /// <summary>
    /// A JSON null body yields string.Empty instead of null.
    /// </summary>
    public async Task<string> GenerateInvoiceNumberAsync()
        => await http.GetFromJsonAsync<string>("api/invoices/generate-number", ServerApiClient.JsonOptions) ?? string.Empty;

    public async Task<int> ReserveOrderNumberAsync()
    {
        // The POST carries no content (null). The reserved number comes back as a bare JSON
        // integer read after the status check.
        var response = await http.PostAsync("api/invoices/reserve-order-number", null);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<int>(ServerApiClient.JsonOptions);
    }

    public async Task<SuspendedInvoice> SuspendInvoiceAsync(SuspendedInvoice suspended)
    {
        var response = await http.PostAsJsonAsync("api/invoices/suspend", suspended, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<SuspendedInvoice>(ServerApiClient.JsonOptions);
    }

    public async Task<List<SuspendedInvoice>> GetSuspendedInvoicesAsync()
        => await http.GetFromJsonAsync<List<SuspendedInvoice>>("api/invoices/suspended", ServerApiClient.JsonOptions) ?? [];

    /// <summary>
    /// Like GetByIdAsync, this single lookup goes through the GetAsync&lt;T&gt; helper rather than
    /// GetFromJsonAsync, and no JsonOptions argument is passed here.
    /// </summary>
    public Task<SuspendedInvoice?> GetSuspendedInvoiceByIdAsync(int id)
        => http.GetAsync<SuspendedInvoice>($"api/invoices/suspended/{id}");

    public async Task<bool> DeleteSuspendedInvoiceAsync(int id)
    {
        var response = await http.DeleteAsync($"api/invoices/suspended/{id}");
        await response.EnsureSuccess();
        // The result is the JSON boolean from the body, read after the status check, so a success
        // status alone does not make this return true.
        return await response.Content.ReadFromJsonAsync<bool>(ServerApiClient.JsonOptions);
    }

    public async Task UpdateStockAfterSaleAsync(List<InvoiceItem> items, int userId)
    {
        // The anonymous object's property names become the JSON field names through
        // ServerApiClient.JsonOptions. Renaming Items or UserId changes the request contract.
        var response = await http.PostAsJsonAsync("api/invoices/update-stock-after-sale", new
        {
            Items = items,
            UserId = userId
        }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
    }

    /// <summary>
    /// Void and soft delete send the same body shape (UserId, Reason and CurrentSessionId) and
    /// differ only in the path segment after the invoice id.
    /// </summary>
    public async Task VoidInvoiceAsync(int invoiceId, int userId, string reason, int? currentSessionId = null)
    {
        var response = await http.PostAsJsonAsync($"api/invoices/{invoiceId}/void", new
        {
            UserId = userId,
            Reason = reason,
            CurrentSessionId = currentSessionId
        }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
    }

    public async Task SoftDeleteInvoiceAsync(int invoiceId, int userId, string reason, int? currentSessionId = null)
    {
        var response = await http.PostAsJsonAsync($"api/invoices/{invoiceId}/soft-delete", new
        {
            UserId = userId,
            Reason = reason,
            CurrentSessionId = currentSessionId
        }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
    }

    public async Task<Invoice> ProcessInvoiceAsync(Invoice invoice, int? sessionId = null)
    {
        // The invoice is wrapped with the optional session id as Invoice and SessionId, so this
        // endpoint receives a wrapper object, unlike the bare invoice CreateInvoiceAsync posts.
        var response = await http.PostAsJsonAsync("api/invoices/process", new { Invoice = invoice, SessionId = sessionId }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<Invoice>(ServerApiClient.JsonOptions);
    }

    /// <summary>
    /// The list is returned typed as IEnumerable, and an empty list replaces a null body.
    /// </summary>
    public async Task<IEnumerable<Invoice>> GetUnpaidByCustomerIdAsync(int customerId)
        => await http.GetFromJsonAsync<List<Invoice>>($"api/invoices/unpaid-by-customer/{customerId}", ServerApiClient.JsonOptions) ?? [];

    public async Task<ReturnableInfo?> GetReturnableInfoAsync(int invoiceItemId)
    {
        // This call uses the plain HttpClient.GetAsync with an explicit EnsureSuccess. A body of
        // JSON null yields a null ReturnableInfo.
        var response = await http.GetAsync($"api/invoices/items/{invoiceItemId}/returnable");
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<ReturnableInfo>(ServerApiClient.JsonOptions);
    }

    public async Task<ReturnItemResult> ReturnItemAsync(int invoiceItemId, decimal quantity, bool restock, string? reason, int? cashDrawerSessionId)
    {
        // Quantity is a decimal, so fractional quantities pass through unchanged. The cash drawer
        // session id may be null.
        var response = await http.PostAsJsonAsync($"api/invoices/items/{invoiceItemId}/return", new
        {
            Quantity = quantity,
            Restock = restock,
            Reason = reason,
            CashDrawerSessionId = cashDrawerSessionId
        }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<ReturnItemResult>(ServerApiClient.JsonOptions);
    }

    public async Task<ExchangeItemResult> ExchangeItemAsync(int invoiceItemId, int newVariantId, decimal quantity, int? cashDrawerSessionId)
    {
        // The item being exchanged is identified only by the path. NewVariantId in the body names
        // the replacement variant.
        var response = await http.PostAsJsonAsync($"api/invoices/items/{invoiceItemId}/exchange", new
        {
            NewVariantId = newVariantId,
            Quantity = quantity,
            CashDrawerSessionId = cashDrawerSessionId
        }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<ExchangeItemResult>(ServerApiClient.JsonOptions);
    }

    public async Task<UndoReturnResult> UndoReturnAsync(int invoiceReturnId, int? cashDrawerSessionId)
    {
        // Only the optional cash drawer session id goes in the body. The return to undo is
        // addressed by its id in the path.
        var response = await http.PostAsJsonAsync($"api/invoices/returns/{invoiceReturnId}/undo", new
        {
            CashDrawerSessionId = cashDrawerSessionId
        }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<UndoReturnResult>(ServerApiClient.JsonOptions);
    }

    public async Task<InvoiceReturnsInfo> GetInvoiceReturnsAsync(int invoiceId)
        => await http.GetFromJsonAsync<InvoiceReturnsInfo>($"api/invoices/{invoiceId}/returns", ServerApiClient.JsonOptions);
}
