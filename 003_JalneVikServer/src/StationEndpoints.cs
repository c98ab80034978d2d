/*
 * Exposes station create, read, update and delete over HTTP under /api/stations, passing each call
 * to IStationService and wrapping the result in a 200 response. The service is resolved from the
 * provider given to Map on every request. The only other status it produces is 404, when a lookup
 * by id returns null.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class StationEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        // /api/stations
        var stations = app.MapGroup("/api/stations");

        // includeInactive is a non-nullable bool bound from the query string, so a request that
        // leaves it out is rejected with 400 before the service is called.
        stations.MapGet("/", async (bool includeInactive) =>
        {
            var items = await appServices.GetRequiredService<JalneVik.Application.Interfaces.IStationService>().GetAllAsync(includeInactive);
            return Results.Ok(items);
        });

        // The :int constraint keeps non-numeric ids from matching this route.
        stations.MapGet("/{id:int}", async (int id) =>
        {
            var item = await appServices.GetRequiredService<JalneVik.Application.Interfaces.IStationService>().GetByIdAsync(id);
            return item is null
                ? Results.NotFound()
                : Results.Ok(item);
        });

        stations.MapPost("/", async (Station station) =>
        {
            var created = await appServices.GetRequiredService<JalneVik.Application.Interfaces.IStationService>().CreateAsync(station);
            return Results.Ok(created);
        });

        // The route carries no id, so the service decides which record to update from the Station
        // in the body.
        stations.MapPut("/", async (Station station) =>
        {
            var updated = await appServices.GetRequiredService<JalneVik.Application.Interfaces.IStationService>().UpdateAsync(station);
            return Results.Ok(updated);
        });

        // Always answers 200 with an empty body; any exception from DeleteAsync is not caught
        // here.
        stations.MapDelete("/{id:int}", async (int id) =>
        {
            await appServices.GetRequiredService<JalneVik.Application.Interfaces.IStationService>().DeleteAsync(id);
            return Results.Ok();
        });
    }
}
