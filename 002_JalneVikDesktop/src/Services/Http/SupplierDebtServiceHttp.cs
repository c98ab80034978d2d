/*
 * Implements the supplier-debt service by forwarding each operation to the server's
 * api/supplier-debts endpoints over one injected HttpClient. Write operations post a JSON body, or
 * an empty POST for recalculation, then pass the response to EnsureSuccess before returning or
 * reading anything. Reads deserialize with ServerApiClient.JsonOptions. List reads turn a null
 * body into an empty list, so callers can enumerate without a null check. The class keeps no state
 * besides the client.
 */
using JalneVik.Application.DTOs;
using System.Net.Http.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.Services.Http
{
    /// <summary>
    /// Client for the api/supplier-debts endpoints. Every URI is relative, so the injected
    /// HttpClient must have a BaseAddress set, or each call throws InvalidOperationException.
    /// </summary>
    public class SupplierDebtServiceHttp : ISupplierDebtService
    {
        /// <summary>
        /// Shared by every call and never disposed here, so its lifetime belongs to whoever injects
        /// it.
        /// </summary>
        private readonly HttpClient _http;

        public SupplierDebtServiceHttp(HttpClient http)
        {
            _http = http;
        }

        public async Task<SupplierPayment> RecordPaymentAsync(int supplierId, decimal amount, string notes, int userId, PaymentMethod paymentMethod = PaymentMethod.Cash, bool affectsCashDrawer = true, IReadOnlyList<int>? orderIds = null)
        {
            // The anonymous object's property names become the JSON keys, shaped by the naming
            // policy in ServerApiClient.JsonOptions; the optional arguments are included in the
            // body with their default values when the caller omits them.
            var response = await _http.PostAsJsonAsync("api/supplier-debts/record-payment",
                new { SupplierId = supplierId, Amount = amount, Notes = notes, UserId = userId, PaymentMethod = paymentMethod, AffectsCashDrawer = affectsCashDrawer, OrderIds = orderIds }, ServerApiClient.JsonOptions);
            await response.EnsureSuccess();

            // Read only after the status check. A body holding JSON null deserializes to null,
            // which is handed back to the caller as is.
            return await response.Content.ReadFromJsonAsync<SupplierPayment>(ServerApiClient.JsonOptions);
        }

        public async Task AddManualDebtAsync(int supplierId, decimal amount, string reason, int userId)
        {
            var response = await _http.PostAsJsonAsync("api/supplier-debts/add-manual",
                new { SupplierId = supplierId, Amount = amount, Reason = reason, UserId = userId }, ServerApiClient.JsonOptions);
            await response.EnsureSuccess();
        }

        public async Task VoidManualDebtAsync(int adjustmentId, string voidReason, int userId)
        {
            var response = await _http.PostAsJsonAsync("api/supplier-debts/void-manual",
                new { AdjustmentId = adjustmentId, VoidReason = voidReason, UserId = userId }, ServerApiClient.JsonOptions);
            await response.EnsureSuccess();
        }

        public async Task<IEnumerable<SupplierDebtAdjustment>> GetManualDebtsAsync(int supplierId)
        {
            var result = await _http.GetFromJsonAsync<List<SupplierDebtAdjustment>>($"api/supplier-debts/{supplierId}/manual", ServerApiClient.JsonOptions);
            // GetFromJsonAsync yields null when the body is the JSON literal null; substituting an
            // empty list here keeps the result non-null.
            return result ?? new List<SupplierDebtAdjustment>();
        }

        public async Task<IEnumerable<DebtHistoryItemDto>> GetDebtHistoryAsync(int supplierId)
        {
            var result = await _http.GetFromJsonAsync<List<DebtHistoryItemDto>>($"api/supplier-debts/{supplierId}/history", ServerApiClient.JsonOptions);
            return result ?? new List<DebtHistoryItemDto>();
        }

        public async Task<List<DebtHistoryItemDto>> GetDebtStatementLedgerAsync(int supplierId)
        {
            var result = await _http.GetFromJsonAsync<List<DebtHistoryItemDto>>($"api/supplier-debts/{supplierId}/statement-ledger", ServerApiClient.JsonOptions);
            return result ?? new List<DebtHistoryItemDto>();
        }

        public async Task RecalculateDebtAsync(int supplierId)
        {
            // No request body is sent, so JsonOptions plays no part in this call.
            var response = await _http.PostAsync($"api/supplier-debts/{supplierId}/recalculate", null);
            await response.EnsureSuccess();
        }

        public async Task<decimal> GetCurrentBalanceAsync(int supplierId)
        {
            // No fallback is needed: decimal is a value type, and a non-success status makes
            // GetFromJsonAsync throw HttpRequestException instead of returning.
            return await _http.GetFromJsonAsync<decimal>($"api/supplier-debts/{supplierId}/balance", ServerApiClient.JsonOptions);
        }

        public async Task VoidPaymentAsync(int paymentId, int userId, string reason, int? currentSessionId = null)
        {
            // currentSessionId is null when omitted and is forwarded in the body unchanged.
            var response = await _http.PostAsJsonAsync("api/supplier-debts/void-payment",
                new { PaymentId = paymentId, UserId = userId, Reason = reason, CurrentSessionId = currentSessionId }, ServerApiClient.JsonOptions);
            await response.EnsureSuccess();
        }
    }
}
