/*
 * Maps routes to list, fetch, create, update and delete stations under /api/stations. Each route
 * resolves IStationService from the desktop provider at request time and returns its result as
 * JSON.
 */
using Microsoft.AspNetCore.Http;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

/// <summary>
/// CRUD endpoints for stations.
/// </summary>
internal static class StationEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/stations");

        group.MapGet("/", async (bool includeInactive) =>
        {
            var stationService = appServices.GetRequiredService<IStationService>();
            var stations = await stationService.GetAllAsync(includeInactive);
            return Results.Ok(stations);
        });

        // The int route constraint means a non-numeric id matches no route here; a station that is
        // not found becomes 404 instead of a null body.
        group.MapGet("/{id:int}", async (int id) =>
        {
            var stationService = appServices.GetRequiredService<IStationService>();
            var station = await stationService.GetByIdAsync(id);
            return station is null ? Results.NotFound() : Results.Ok(station);
        });

        // POST and PUT both read the Station from the JSON body; update takes the id from the body
        // because its route has none.
        group.MapPost("/", async (Station station) =>
        {
            var stationService = appServices.GetRequiredService<IStationService>();
            var saved = await stationService.CreateAsync(station);
            return Results.Ok(saved);
        });

        group.MapPut("/", async (Station station) =>
        {
            var stationService = appServices.GetRequiredService<IStationService>();
            var saved = await stationService.UpdateAsync(station);
            return Results.Ok(saved);
        });

        group.MapDelete("/{id:int}", async (int id) =>
        {
            var stationService = appServices.GetRequiredService<IStationService>();
            await stationService.DeleteAsync(id);
            return Results.Ok();
        });
    }
}
