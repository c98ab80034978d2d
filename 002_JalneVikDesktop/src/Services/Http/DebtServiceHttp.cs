/*
 * Carries out customer debt operations by calling a remote HTTP API instead of touching data
 * locally. Write operations post a JSON body or a bare path, then await EnsureSuccess on the
 * response. Read operations deserialize the response with the shared ServerApiClient.JsonOptions.
 * The injected HttpClient is the only state.
 */
using System.Net.Http.Json;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.Services.Http;

public class DebtServiceHttp : IDebtService
{
    /// <summary>
    /// Request paths are relative, so this client needs a BaseAddress or every call throws before
    /// sending.
    /// </summary>
    private readonly HttpClient _http;
    public DebtServiceHttp(HttpClient http) { _http = http; }

    public async Task RecordPaymentAsync(int customerId, decimal amount, string notes, int userId, PaymentMethod paymentMethod = PaymentMethod.Cash, bool affectsCashDrawer = true, IReadOnlyList<int>? invoiceIds = null)
    {
        // The anonymous object's property names become the JSON field names, so renaming these
        // parameters changes the request the server receives. The customer id goes in the body.
        var resp = await _http.PostAsJsonAsync(
            "/api/debts/record-payment",
            new { customerId, amount, notes, userId, paymentMethod, affectsCashDrawer, invoiceIds },
            ServerApiClient.JsonOptions);
        await resp.EnsureSuccess();
    }

    // ── Manual debt adjustments (server-backed) ─────────────────────────
    public async Task AddManualDebtAsync(int customerId, decimal amount, string reason, int userId)
    {
        // Like a payment, the customer id travels in the body rather than the path.
        var resp = await _http.PostAsJsonAsync(
            "/api/debts/add-manual",
            new { customerId, amount, reason, userId },
            ServerApiClient.JsonOptions);
        await resp.EnsureSuccess();
    }

    public async Task VoidManualDebtAsync(int adjustmentId, string voidReason, int userId)
    {
        // The adjustment is identified by its own id, so no customer id is sent.
        var resp = await _http.PostAsJsonAsync(
            "/api/debts/void-manual",
            new { adjustmentId, voidReason, userId },
            ServerApiClient.JsonOptions);
        await resp.EnsureSuccess();
    }

    public async Task<IEnumerable<JalneVik.Core.Entities.DebtAdjustment>> GetManualDebtsAsync(int customerId)
    {
        // GetFromJsonAsync returns null when the body is JSON null; the fallback turns that into
        // an empty list, so callers never receive null.
        return await _http.GetFromJsonAsync<List<JalneVik.Core.Entities.DebtAdjustment>>(
            $"/api/debts/{customerId}/manual", ServerApiClient.JsonOptions) ?? new();
    }

    public async Task<IEnumerable<DebtHistoryItemDto>> GetDebtHistoryAsync(int customerId)
        => await _http.GetFromJsonAsync<List<DebtHistoryItemDto>>($"/api/debts/{customerId}/history", ServerApiClient.JsonOptions) ?? new();

    /// <summary>
    /// Same item type as the history call but a separate endpoint, returned as a concrete List.
    /// </summary>
    public async Task<List<DebtHistoryItemDto>> GetDebtStatementLedgerAsync(int customerId)
        => await _http.GetFromJsonAsync<List<DebtHistoryItemDto>>($"/api/debts/{customerId}/statement-ledger", ServerApiClient.JsonOptions) ?? new();

    public async Task RecalculateDebtAsync(int customerId)
    {
        // No content is sent; the customer id exists only in the URL.
        var resp = await _http.PostAsync($"/api/debts/{customerId}/recalculate", null);
        await resp.EnsureSuccess();
    }

    public async Task PayOutCreditAsync(int customerId, decimal amount, int? cashDrawerSessionId)
    {
        var resp = await _http.PostAsJsonAsync(
            "/api/debts/pay-out-credit",
            new { customerId, amount, cashDrawerSessionId },
            ServerApiClient.JsonOptions);
        await resp.EnsureSuccess();
    }

    public async Task<decimal> GetCurrentBalanceAsync(int customerId)
    {
        // decimal has no null fallback, so a JSON null body fails deserialization with an
        // exception instead of yielding zero.
        return await _http.GetFromJsonAsync<decimal>($"/api/debts/{customerId}/balance", ServerApiClient.JsonOptions);
    }
}
