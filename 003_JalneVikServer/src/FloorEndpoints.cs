/*
 * Exposes floor and dining-table management over HTTP under /api/floors. Each handler resolves
 * IFloorService from appServices, passes its bound arguments straight through and returns 200,
 * with the list or saved entity where the service returns one. Beyond the :int route constraints
 * the handlers do no checking of their own, so any rules on ids, ranges, order or layout values
 * are up to the service.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class FloorEndpoints
{
    /// <summary>
    /// Services are resolved from appServices on every request, which answers from the request's own scope.
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/floors");

        // Returns whatever GetAllAsync yields as the JSON body.
        group.MapGet("/", async () =>
        {
            var floorService = appServices.GetRequiredService<IFloorService>();
            var list = await floorService.GetAllAsync();
            return Results.Ok(list);
        });

        // The Floor comes from the JSON request body, and the response carries the object the
        // service returns, not the one posted.
        group.MapPost("/", async (Floor floor) =>
        {
            var floorService = appServices.GetRequiredService<IFloorService>();
            var saved = await floorService.SaveFloorAsync(floor);
            return Results.Ok(saved);
        });

        // Because of the :int constraint, a non-numeric id never matches this route and never
        // reaches DeleteFloorAsync.
        group.MapDelete("/{id:int}", async (int id) =>
        {
            var floorService = appServices.GetRequiredService<IFloorService>();
            await floorService.DeleteFloorAsync(id);
            return Results.Ok();
        });

        // The body is a JSON array of floor ids, handed to ReorderFloorsAsync unchanged.
        group.MapPut("/order", async (List<int> orderedIds) =>
        {
            var floorService = appServices.GetRequiredService<IFloorService>();
            await floorService.ReorderFloorsAsync(orderedIds);
            return Results.Ok();
        });

        // from and to are not in the route template, so they bind from the query string, as in
        // POST /api/floors/3/tables?from=1&to=10. If either is missing or not an int, binding
        // fails with 400 before the service runs.
        group.MapPost("/{id:int}/tables", async (int id, int from, int to) =>
        {
            var floorService = appServices.GetRequiredService<IFloorService>();
            var listOfTables = await floorService.AddTablesAsync(id, from, to);
            return Results.Ok(listOfTables);
        });

        // The literal "tables" segment cannot match {id:int}, so this route and /{id:int}/tables
        // stay apart.
        group.MapPost("/tables", async (DiningTable table) =>
        {
            var tableService = appServices.GetRequiredService<IFloorService>();
            var saved = await tableService.SaveTableAsync(table);
            return Results.Ok(saved);
        });

        group.MapDelete("/tables/{id:int}", async (int id) =>
        {
            var tableService = appServices.GetRequiredService<IFloorService>();
            await tableService.DeleteTableAsync(id);
            return Results.Ok();
        });

        // width and height are read from the query string as doubles.
        group.MapPut("/{id:int}/map-size", async (int id, double width, double height) =>
        {
            var floorService = appServices.GetRequiredService<IFloorService>();
            await floorService.SaveMapSizeAsync(id, width, height);
            return Results.Ok();
        });

        // The whole table list comes from the body in a single call.
        group.MapPut("/layout", async (List<DiningTable> tables) =>
        {
            var floorService = appServices.GetRequiredService<IFloorService>();
            await floorService.SaveLayoutAsync(tables);
            return Results.Ok();
        });
    }
}
