/*
 * Implements the cash drawer service over HTTP by calling server endpoints under api/cash-drawer.
 * Every JSON request and response uses the shared ServerApiClient.JsonOptions. Write calls post
 * anonymous objects and pass the response to EnsureSuccess, while read calls use GET with ids
 * embedded in the path or query.
 */
using System.Net.Http.Json;
using JalneVik.Core.Entities;
using JalneVik.Application.Interfaces;
using JalneVik.Application.DTOs;

namespace JalneVik.Desktop.Services.Http
{
    public class CashDrawerServiceHttp : ICashDrawerService
    {
        /// <summary>
        /// Request URLs are relative, so they resolve against this client's BaseAddress.
        /// </summary>
        private readonly HttpClient _http;
        public CashDrawerServiceHttp(HttpClient http) { _http = http; }

        public async Task<CashDrawerSession> StartSessionAsync(decimal openingBalance, int userId, string? notes = null)
        {
            // The anonymous object's property names become the JSON field names, so renaming a
            // parameter changes the request body.
            var r = await _http.PostAsJsonAsync("api/cash-drawer/start-session", new { openingBalance, userId, notes }, ServerApiClient.JsonOptions);
            await r.EnsureSuccess();
            // A literal JSON null body would come back as null despite the non-nullable return
            // type.
            return (await r.Content.ReadFromJsonAsync<CashDrawerSession>(ServerApiClient.JsonOptions))!;
        }

        public async Task EndSessionAsync(int sessionId, decimal actualBalance, string? notes = null)
        {
            var r = await _http.PostAsJsonAsync("api/cash-drawer/end-session", new { sessionId, actualBalance, notes }, ServerApiClient.JsonOptions);
            await r.EnsureSuccess();
        }

        public async Task RecordTransactionAsync(int sessionId, decimal amount, CashDrawerTransactionType type,
            string reason, int? purchaseOrderId = null, int? supplierPaymentId = null,
            int? invoiceId = null, int? debtPaymentId = null, int? invoiceReturnId = null)
        {
            // All nine values are always serialized, so the link ids that are not supplied still
            // appear in the body as nulls unless the options drop them.
            var r = await _http.PostAsJsonAsync("api/cash-drawer/record-transaction", new
            {
                sessionId, amount, type, reason, purchaseOrderId, supplierPaymentId,
                invoiceId, debtPaymentId, invoiceReturnId
            }, ServerApiClient.JsonOptions);
            await r.EnsureSuccess();
        }

        public Task<CashDrawerSession?> GetCurrentSessionAsync(int userId) =>
            _http.GetAsync<CashDrawerSession>($"api/cash-drawer/current-session/{userId}");

        /// <summary>
        /// GetFromJsonAsync throws on a non-success status rather than returning false.
        /// </summary>
        public async Task<bool> HasOpenSessionAsync(int userId) =>
            await _http.GetFromJsonAsync<bool>($"api/cash-drawer/has-open-session/{userId}", ServerApiClient.JsonOptions);

        /// <summary>
        /// Returns null only when the body is JSON null, because an error status throws.
        /// </summary>
        public async Task<CashDrawerSessionSummaryDto?> GetSessionSummaryAsync(int sessionId) =>
            await _http.GetFromJsonAsync<CashDrawerSessionSummaryDto>($"api/cash-drawer/{sessionId}/summary", ServerApiClient.JsonOptions);

        public async Task<CashDrawerSessionDetailsDto?> GetSessionDetailsAsync(int sessionId) =>
            await _http.GetFromJsonAsync<CashDrawerSessionDetailsDto>($"api/cash-drawer/{sessionId}/details", ServerApiClient.JsonOptions);

        public async Task<IEnumerable<CashDrawerSession>> GetSessionHistoryAsync(int? userId = null)
        {
            // A null userId fetches every session, and userId 7 gives
            // "api/cash-drawer/history?userId=7".
            var url = userId == null ? "api/cash-drawer/history" : $"api/cash-drawer/history?userId={userId}";
            var list = await _http.GetFromJsonAsync<List<CashDrawerSession>>(url, ServerApiClient.JsonOptions);
            // A null body becomes an empty list so callers can enumerate without checking.
            return list ?? new List<CashDrawerSession>();
        }

        /// <summary>
        /// Escaping keeps a type such as "a b" inside the query value as "a%20b".
        /// </summary>
        public Task<TransactionDetailsDto?> GetTransactionDetailsAsync(int id, string type) =>
            _http.GetAsync<TransactionDetailsDto>($"api/cash-drawer/transaction-details/{id}?type={Uri.EscapeDataString(type)}");
    }
}
