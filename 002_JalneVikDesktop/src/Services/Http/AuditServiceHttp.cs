using System.Net.Http.Json;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// The audit log on the host (AuditEndpoints): entries are written by the host under the signed-in
/// caller's session.
/// </summary>
public class AuditServiceHttp : IAuditService
{
    private readonly HttpClient _http;

    public AuditServiceHttp(HttpClient http) => _http = http;

    public async Task LogAsync(AuditActionType action, string entityName, string entityId, string details,
        string? oldValues = null, string? newValues = null, string? notes = null)
    {
        var response = await _http.PostAsJsonAsync("api/audit/log",
            new { action, entityName, entityId, details, oldValues, newValues, notes }, ServerApiClient.JsonOptions);
        await response.EnsureSuccess();
    }

    // The host has one audit route and records its caller as the user, so the explicit user goes
    // no further than this terminal.
    public Task LogExplicitAsync(int? userId, string userName, AuditActionType action, string entityName, string? entityId,
        string details, string? oldValues = null, string? newValues = null, string? notes = null)
        => LogAsync(action, entityName, entityId ?? string.Empty, details, oldValues, newValues, notes);

    public async Task<List<AuditLogListItemDto>> GetAuditLogsAsync(DateTime? from = null, DateTime? to = null, int? userId = null,
        AuditActionType? type = null, string? entity = null, string? search = null, int page = 1, int pageSize = 50,
        bool ascending = false)
    {
        var url = $"api/audit?page={page}&pageSize={pageSize}&ascending={ascending}";
        if (from.HasValue) url += $"&from={Uri.EscapeDataString(from.Value.ToString("O"))}";
        if (to.HasValue) url += $"&to={Uri.EscapeDataString(to.Value.ToString("O"))}";
        if (userId.HasValue) url += $"&userId={userId.Value}";
        if (type.HasValue) url += $"&type={type.Value}";
        if (!string.IsNullOrEmpty(entity)) url += $"&entity={Uri.EscapeDataString(entity)}";
        if (!string.IsNullOrEmpty(search)) url += $"&search={Uri.EscapeDataString(search)}";
        return await _http.GetAsync<List<AuditLogListItemDto>>(url) ?? new();
    }

    public Task<AuditLog?> GetAuditLogByIdAsync(int id) => _http.GetAsync<AuditLog>($"api/audit/{id}");
}
