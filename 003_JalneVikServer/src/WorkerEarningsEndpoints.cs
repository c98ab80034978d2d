/*
 * Exposes worker earnings over HTTP under /api/worker-earnings: three GETs pass a from/to range
 * (and a worker id) to IWorkerEarningsService and return its result with 200, and a POST records a
 * payment stamped with the caller's id and name. Every handler resolves the service from the
 * provider given to Map.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

/// <summary>
/// REST endpoints for per-worker earnings billing + payment tracking.
/// The service is the single source of truth, these endpoints just expose it.
/// </summary>
internal static class WorkerEarningsEndpoints
{
    public sealed record PayRequest(decimal Amount, string? Note);

    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/worker-earnings");

        // from and to are not in the route, so they bind from the query string, and both are
        // required.
        group.MapGet("/", async (DateTime from, DateTime to) =>
        {
            var svc = appServices.GetRequiredService<IWorkerEarningsService>();
            var rows = await svc.GetEarningsAsync(from, to);
            return Results.Ok(rows);
        });

        group.MapGet("/{workerId:int}/lines", async (int workerId, DateTime from, DateTime to) =>
        {
            var svc = appServices.GetRequiredService<IWorkerEarningsService>();
            var lines = await svc.GetLinesAsync(workerId, from, to);
            return Results.Ok(lines);
        });

        group.MapGet("/{workerId:int}/payouts", async (int workerId, DateTime from, DateTime to) =>
        {
            var svc = appServices.GetRequiredService<IWorkerEarningsService>();
            var payouts = await svc.GetPayoutsAsync(workerId, from, to);
            return Results.Ok(payouts);
        });

        // Amount and Note come from the JSON body, and 200 is returned only after PayAsync
        // completes.
        group.MapPost("/{workerId:int}/pay", async (int workerId, PayRequest r) =>
        {
            var svc = appServices.GetRequiredService<IWorkerEarningsService>();
            await svc.PayAsync(workerId, r.Amount, r.Note, Caller.Id(appServices), Caller.Name(appServices));
            return Results.Ok();
        });
    }
}
