/*
 * Implements the expense service by forwarding each category and expense operation to a server
 * over HTTP through one injected HttpClient. Each method builds a route from ApiRoutes, and POST
 * and PUT calls serialize their payload with ServerApiClient.JsonOptions. Calls that read a
 * response pass it to EnsureSuccess first, then deserialize the body with the same options. The
 * two GET-based list reads and the paged query substitute an empty collection or page when the
 * result is null.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using System.Net.Http.Json;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// HTTP client-side implementation of IExpenseService.
/// </summary>
public class ExpenseServiceHttp : IExpenseService
{
    /// <summary>
    /// Injected client used by every request; it is the only state the class holds, so nothing is
    /// cached between calls.
    /// </summary>
    private readonly HttpClient _http;

    public ExpenseServiceHttp(HttpClient http)
    {
        _http = http;
    }

    public async Task<List<ExpenseCategory>> GetCategoriesAsync()
    {
        // GetAsync<T> is a generic extension, not HttpClient's own GetAsync; a null result becomes
        // an empty list so callers can enumerate without a null check.
        return await _http.GetAsync<List<ExpenseCategory>>(
                   ApiRoutes.ExpenseCategories) ?? new();
    }

    public async Task<ExpenseCategory?> AddCategoryAsync(string name)
    {
        // The anonymous object serializes to a single property, name, cased according to
        // JsonOptions.
        var response = await _http.PostAsJsonAsync(ApiRoutes.ExpenseCategories, new { name }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<ExpenseCategory>(ServerApiClient.JsonOptions);
    }

    public async Task<ExpenseCategory?> UpdateCategoryAsync(int id, string newName)
    {
        // The body property is newName rather than name; the category id travels only in the
        // route.
        var response = await _http.PutAsJsonAsync($"{ApiRoutes.ExpenseCategories}/{id}", new { newName }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<ExpenseCategory>(ServerApiClient.JsonOptions);
    }

    public async Task<bool> DeleteCategoryAsync(int id)
    {
        var response = await _http.DeleteAsync($"{ApiRoutes.ExpenseCategories}/{id}");
        await response.EnsureSuccess();
        // The outcome is read from the response body as a JSON boolean, not inferred from the
        // status code.
        return await response.Content.ReadFromJsonAsync<bool>(ServerApiClient.JsonOptions);
    }

    public async Task<ExpenseListPage> QueryExpensesAsync(ExpenseListQuery query)
    {
        // Filters travel in a POST body rather than a query string, unlike GetExpensesAsync below.
        var response = await _http.PostAsJsonAsync(ApiRoutes.ExpensesQuery, query, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<ExpenseListPage>(ServerApiClient.JsonOptions) ?? new ExpenseListPage();
    }

    public async Task<List<AdditionalExpense>> GetExpensesAsync(
        DateTime? start = null,
        DateTime? end   = null,
        string?   categoryName = null,
        string?   search       = null)
    {
        // Only supplied filters are added; null dates and null or empty strings are left out
        // entirely.
        var queryParams = new List<string>();
        if (start.HasValue)
            queryParams.Add("start=" +     Uri.EscapeDataString(start.Value.ToString("O")));
        if (end.HasValue)
            queryParams.Add("end=" +       Uri.EscapeDataString(end.Value.ToString("O")));
        if (!string.IsNullOrEmpty(categoryName))
            queryParams.Add("categoryName=" +  Uri.EscapeDataString(categoryName));
        if (!string.IsNullOrEmpty(search))
            queryParams.Add("search=" +    Uri.EscapeDataString(search));

        // For example, with only search "a b" the URL is the expenses route plus "?search=a%20b";
        // with no filters, no '?' is appended.
        string url = ApiRoutes.Expenses
            + (queryParams.Count > 0 ? "?" + string.Join("&", queryParams) : "");

        return await _http.GetAsync<List<AdditionalExpense>>(url) ?? new();
    }

    public async Task<AdditionalExpense?> AddExpenseAsync(
        decimal  amount,
        DateTime date,
        string   categoryName,
        string   notes,
        int?     userId = null)
    {
        // Sends the same five fields as UpdateExpenseAsync; only the verb and route differ.
        var response = await _http.PostAsJsonAsync(ApiRoutes.Expenses,
            new { amount, date, categoryName, notes, userId }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<AdditionalExpense>(ServerApiClient.JsonOptions);
    }

    public async Task<AdditionalExpense?> UpdateExpenseAsync(
        int      id,
        decimal  amount,
        DateTime date,
        string   categoryName,
        string   notes,
        int?     userId = null)
    {
        // The expense id goes in the route, not in the body.
        var response = await _http.PutAsJsonAsync($"{ApiRoutes.Expenses}/{id}",
            new { amount, date, categoryName, notes, userId }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<AdditionalExpense>(ServerApiClient.JsonOptions);
    }

    public async Task<bool> DeleteExpenseAsync(int id)
    {
        var response = await _http.DeleteAsync($"{ApiRoutes.Expenses}/{id}");
        await response.EnsureSuccess();
        return await response.Content.ReadFromJsonAsync<bool>(ServerApiClient.JsonOptions);
    }
}
