/*
 * Exposes floor and dining-table management over HTTP under /api/floors. Each handler resolves
 * IFloorService from the appServices provider given to Map and passes its bound arguments straight
 * through, doing no validation of its own. Whatever the service returns is wrapped in a 200
 * response, and operations with no result answer 200 with an empty body.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class FloorEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/floors");

        group.MapGet("/", async () =>
        {
            var floors = await appServices.GetRequiredService<IFloorService>().GetAllAsync();
            return Results.Ok(floors);
        });

        // The Floor is bound from the JSON request body, and the value the service returns is
        // echoed back to the caller.
        group.MapPost("/", async (Floor floor) =>
        {
            var saved = await appServices.GetRequiredService<IFloorService>().SaveFloorAsync(floor);
            return Results.Ok(saved);
        });

        // The :int constraint means a non-numeric id matches no route, so such a request never
        // reaches the service.
        group.MapDelete("/{id:int}", async (int id) =>
        {
            await appServices.GetRequiredService<IFloorService>().DeleteFloorAsync(id);
            return Results.Ok();
        });

        // The JSON body is a plain array of floor ids, handed to the service in the order
        // received.
        group.MapPut("/order", async (List<int> orderedIds) =>
        {
            await appServices.GetRequiredService<IFloorService>().ReorderFloorsAsync(orderedIds);
            return Results.Ok();
        });

        // Only id comes from the route, so from and to bind from the query string, e.g. POST
        // /api/floors/3/tables?from=1&to=10, and both are required ints.
        group.MapPost("/{id:int}/tables", async (int id, int from, int to) =>
        {
            var tables = await appServices.GetRequiredService<IFloorService>().AddTablesAsync(id, from, to);
            return Results.Ok(tables);
        });

        group.MapPost("/tables", async (DiningTable table) =>
        {
            var saved = await appServices.GetRequiredService<IFloorService>().SaveTableAsync(table);
            return Results.Ok(saved);
        });

        group.MapDelete("/tables/{id:int}", async (int id) =>
        {
            await appServices.GetRequiredService<IFloorService>().DeleteTableAsync(id);
            return Results.Ok();
        });

        // width and height are likewise required query parameters, not body fields.
        group.MapPut("/{id:int}/map-size", async (int id, double width, double height) =>
        {
            await appServices.GetRequiredService<IFloorService>().SaveMapSizeAsync(id, width, height);
            return Results.Ok();
        });

        group.MapPut("/layout", async (List<DiningTable> tables) =>
        {
            await appServices.GetRequiredService<IFloorService>().SaveLayoutAsync(tables);
            return Results.Ok();
        });
    }
}
