/*
 * Maps the /api/audit routes: two POST routes write one audit entry each, and two GET routes page
 * through entries or fetch one by id. Each handler gets IAuditService from the application's
 * provider at call time through GetAudit, so no service instance is held between requests. The
 * records at the end are the JSON bodies of the two POST routes.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;

namespace JalneVik.Server;

internal static class AuditEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        IAuditService GetAudit()
            => appServices.GetRequiredService<IAuditService>();

        var group = app.MapGroup("/api/audit");

        // POST /api/audit/log
        group.MapPost("/log", async (LogRequest r) =>
        {
            await GetAudit().LogAsync(r.Action, r.EntityName, r.EntityId, r.Details, r.OldValues, r.NewValues, r.Notes);
            return Results.Ok();
        });

        // POST /api/audit/log-explicit
        group.MapPost("/log-explicit", async (LogExplicitRequest r) =>
        {
            // The body's UserId and UserName are not forwarded; the acting user's id and name
            // passed to the service come from Caller.
            await GetAudit().LogExplicitAsync(Caller.Id(appServices), Caller.Name(appServices), r.Action, r.EntityName, r.EntityId, r.Details, r.OldValues, r.NewValues, r.Notes);
            return Results.Ok();
        });

        // GET /api/audit
        group.MapGet("/", async (DateTime? from, DateTime? to, int? userId, AuditActionType? type, string? entity, string? search, int page = 1, int pageSize = 50, bool ascending = false) =>
        {
            // Only a zero value is replaced, so page=0 and pageSize=0 become page 1 of 50; any
            // other value passes through unchanged.
            var logs = await GetAudit().GetAuditLogsAsync(
                from, to, userId, type, entity, search,
                page == 0 ? 1 : page,
                pageSize == 0 ? 50 : pageSize,
                ascending);
            return Results.Ok(logs);
        });

        // GET /api/audit/{id}
        group.MapGet("/{id:int}", async (int id) =>
        {
            var log = await GetAudit().GetAuditLogByIdAsync(id);
            // An unknown id answers 404 rather than an empty 200.
            return log is null ? Results.NotFound() : Results.Ok(log);
        });
    }
}

internal record LogRequest(AuditActionType Action, string? EntityName, string? EntityId, string? Details, string? OldValues, string? NewValues, string? Notes);
internal record LogExplicitRequest(int? UserId, string? UserName, AuditActionType Action, string? EntityName, string? EntityId, string? Details, string? OldValues, string? NewValues, string? Notes);
