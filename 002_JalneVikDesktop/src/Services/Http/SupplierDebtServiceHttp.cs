using JalneVik.Application.DTOs;
using System.Net.Http.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.Services.Http
{
    /// <summary>
    /// Client for the api/supplier-debt endpoints. Every URI is relative, so the injected
    /// HttpClient must have a BaseAddress set, or each call throws InvalidOperationException.
    /// </summary>
    public class SupplierDebtServiceHttp : ISupplierDebtService
    {
        private readonly HttpClient _http;

        /// <summary>
        /// The client is never disposed here; whoever supplies it owns its lifetime.
        /// </summary>
        public SupplierDebtServiceHttp(HttpClient http)
        {
            _http = http;
        }

        public async Task<SupplierPayment> RecordPaymentAsync(int supplierId, decimal amount, string notes, int userId, PaymentMethod paymentMethod = PaymentMethod.Cash, bool affectsCashDrawer = true, IReadOnlyList<int>? orderIds = null)
        {
            var response = await _http.PostAsJsonAsync("api/supplier-debt/record-payment",
                new { SupplierId = supplierId, Amount = amount, Notes = notes, UserId = userId, PaymentMethod = paymentMethod, AffectsCashDrawer = affectsCashDrawer, OrderIds = orderIds }, JsonDefaults.Options);
            // Posts check the status and throw with the server's detail, while the GET calls below
            // throw HttpRequestException on a non-success status.
            await response.EnsureSuccessWithDetailAsync();

            return await response.Content.ReadFromJsonAsync<SupplierPayment>(JsonDefaults.Options);
        }

        public async Task AddManualDebtAsync(int supplierId, decimal amount, string reason, int userId)
        {
            var response = await _http.PostAsJsonAsync("api/supplier-debt/add-manual-debt",
                new { SupplierId = supplierId, Amount = amount, Reason = reason, UserId = userId }, JsonDefaults.Options);
            await response.EnsureSuccessWithDetailAsync();
        }

        public async Task VoidManualDebtAsync(int adjustmentId, string voidReason, int userId)
        {
            var response = await _http.PostAsJsonAsync("api/supplier-debt/void-manual-debt",
                new { AdjustmentId = adjustmentId, VoidReason = voidReason, UserId = userId }, JsonDefaults.Options);
            await response.EnsureSuccessWithDetailAsync();
        }

        public async Task<IEnumerable<SupplierDebtAdjustment>> GetManualDebtsAsync(int supplierId)
        {
            // A JSON null body is turned into an empty list, so callers never get null from these
            // list queries.
            var result = await _http.GetFromJsonAsync<List<SupplierDebtAdjustment>>($"api/supplier-debt/manual-debts/{supplierId}", JsonDefaults.Options);
            return result ?? new List<SupplierDebtAdjustment>();
        }

        public async Task<IEnumerable<DebtHistoryItemDto>> GetDebtHistoryAsync(int supplierId)
        {
            var result = await _http.GetFromJsonAsync<List<DebtHistoryItemDto>>($"api/supplier-debt/debt-history/{supplierId}", JsonDefaults.Options);
            return result ?? new List<DebtHistoryItemDto>();
        }

        public async Task<List<DebtHistoryItemDto>> GetDebtStatementLedgerAsync(int supplierId)
        {
            var result = await _http.GetFromJsonAsync<List<DebtHistoryItemDto>>($"api/supplier-debt/debt-ledger/{supplierId}", JsonDefaults.Options);
            return result ?? new List<DebtHistoryItemDto>();
        }

        public async Task RecalculateDebtAsync(int supplierId)
        {
            // No body is sent; the supplier id travels only in the route.
            var response = await _http.PostAsync($"api/supplier-debt/recalculate-debt/{supplierId}", null);
            await response.EnsureSuccessWithDetailAsync();
        }

        public async Task<decimal> GetCurrentBalanceAsync(int supplierId)
        {
            // decimal is not nullable, so a JSON null body throws JsonException rather than
            // returning zero.
            return await _http.GetFromJsonAsync<decimal>($"api/supplier-debt/current-balance/{supplierId}", JsonDefaults.Options);
        }

        public async Task VoidPaymentAsync(int paymentId, int userId, string reason, int? currentSessionId = null)
        {
            var response = await _http.PostAsJsonAsync("api/supplier-debt/void-payment",
                new { PaymentId = paymentId, UserId = userId, Reason = reason, CurrentSessionId = currentSessionId }, JsonDefaults.Options);
            await response.EnsureSuccessWithDetailAsync();
        }
    }
}
