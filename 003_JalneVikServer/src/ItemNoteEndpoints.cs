/*
 * Maps CRUD routes for item notes under one route group. Each handler resolves the note service,
 * awaits one call, and wraps the result in 200 OK.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class ItemNoteEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/item-notes");

        // Resolves the service each time a handler runs, not once at mapping time.
        IItemNoteService service() => appServices.GetRequiredService<IItemNoteService>();

        // includeInactive is a non-nullable query parameter, so a request that leaves it out is
        // rejected with 400.
        group.MapGet("/", async (bool includeInactive) =>
        {
            var notes = await service().GetAllAsync(includeInactive);
            return Results.Ok(notes);
        });

        group.MapPost("/", async (ItemNote note) =>
        {
            var result = await service().CreateAsync(note);
            return Results.Ok(result);
        });

        group.MapPut("/", async (ItemNote note) =>
        {
            var result = await service().UpdateAsync(note);
            return Results.Ok(result);
        });

        // The int constraint keeps a non-numeric id from matching this route.
        group.MapDelete("/{id:int}", async (int id) =>
        {
            await service().DeleteAsync(id);
            return Results.Ok();
        });
    }
}
