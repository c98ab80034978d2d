/*
 * Exposes worker earnings over HTTP: three GET routes pass a from/to date range to the earnings
 * service and return its result as 200, and a POST route records a payment for one worker.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

internal static class WorkerEarningsEndpoints
{
    public sealed record PayRequest(decimal Amount, string Note);

    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/worker-earnings");

        group.MapGet("/", async (DateTime from, DateTime to) =>
            Results.Ok(await Svc().GetEarningsAsync(from, to)));

        // The int constraint means a non-numeric worker id matches no route here.
        group.MapGet("/{workerId:int}/lines", async (int workerId, DateTime from, DateTime to) =>
            Results.Ok(await Svc().GetLinesAsync(workerId, from, to)));

        group.MapGet("/{workerId:int}/payouts", async (int workerId, DateTime from, DateTime to) =>
            Results.Ok(await Svc().GetPayoutsAsync(workerId, from, to)));

        group.MapPost("/{workerId:int}/pay", async (int workerId, PayRequest r) =>
        {
            // The payer's id and name come from the provider given to Map and are passed along
            // with the payment.
            await Svc().PayAsync(workerId, r.Amount, r.Note, Caller.Id(appServices), Caller.Name(appServices));
            return Results.Ok();
        });

        // Resolves the service anew on every handler call, from the provider passed to Map.
        IWorkerEarningsService Svc() => appServices.GetRequiredService<IWorkerEarningsService>();
    }
}
