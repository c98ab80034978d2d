/*
 * Maps create, read, update and delete routes for stations under /api/stations. Each handler
 * resolves IStationService from the provider passed to Map, returns the service result as JSON,
 * and returns 404 when a lookup by id finds nothing.
 */
namespace JalneVik.Server;

internal static class StationEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/stations");

        // includeInactive is a non-nullable bool with no default, so minimal APIs treat it as a
        // required query parameter: a bare GET /api/stations is rejected with 400 before the
        // handler runs.
        group.MapGet("/", async (bool includeInactive) =>
        {
            var svc = appServices.GetRequiredService<Application.Interfaces.IStationService>();
            var list = await svc.GetAllAsync(includeInactive);
            return Results.Ok(list);
        });

        group.MapGet("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<Application.Interfaces.IStationService>();
            var item = await svc.GetByIdAsync(id);
            return item is null ? Results.NotFound() : Results.Ok(item);
        });

        group.MapPost("/", async (Core.Entities.Station station) =>
        {
            var svc = appServices.GetRequiredService<Application.Interfaces.IStationService>();
            var created = await svc.CreateAsync(station);
            return Results.Ok(created);
        });

        // The route carries no id, so the JSON body, passed whole to UpdateAsync, decides which
        // station is changed.
        group.MapPut("/", async (Core.Entities.Station station) =>
        {
            var svc    = appServices.GetRequiredService<Application.Interfaces.IStationService>();
            var result = await svc.UpdateAsync(station);
            return Results.Ok(result);
        });

        group.MapDelete("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<Application.Interfaces.IStationService>();
            await svc.DeleteAsync(id);
            return Results.Ok();
        });
    }
}
