/*
 * Maps the /api/audit routes. A POST writes one audit entry from a LogRequest body, a GET returns
 * a filtered, paged list, and a GET by id returns a single entry. Each handler resolves
 * IAuditService from the given service provider on every call.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.DTOs;

namespace JalneVik.Server;

internal static class AuditEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/audit");

        group.MapPost("/log", async (LogRequest r) =>
        {
            var audit = appServices.GetRequiredService<JalneVik.Application.Interfaces.IAuditService>();
            await audit.LogAsync(r.Action, r.EntityName, r.EntityId, r.Details,
                r.OldValues, r.NewValues, r.Notes);
            return Results.Ok();
        });

        group.MapGet("/", async (DateTime? from, DateTime? to, int? userId, JalneVik.Core.Enums.AuditActionType? type,
            string? entity, string? search, int page = 1, int pageSize = 50, bool ascending = false) =>
        {
            var audit = appServices.GetRequiredService<JalneVik.Application.Interfaces.IAuditService>();
            // A page or pageSize of 0 falls back to 1 and 50, so ?page=0&pageSize=0 gives the
            // first page of 50 rows. Negative values are passed through unchanged.
            var result = await audit.GetAuditLogsAsync(from, to, userId, type, entity, search,
                page == 0 ? 1 : page, pageSize == 0 ? 50 : pageSize, ascending);
            return Results.Ok(result);
        });

        // Full log row - the list above returns only summary items.
        group.MapGet("/{id:int}", async (int id) =>
        {
            var audit = appServices.GetRequiredService<JalneVik.Application.Interfaces.IAuditService>();
            var log = await audit.GetAuditLogByIdAsync(id);
            // When the service returns null, the response is 404 with no body.
            return log is null ? Results.NotFound() : Results.Ok(log);
        });
    }
}

// Body of POST /api/audit/log.
internal record LogRequest(
    JalneVik.Core.Enums.AuditActionType Action,
    string EntityName,
    string EntityId,
    string Details,
    string OldValues,
    string NewValues,
    string Notes);
