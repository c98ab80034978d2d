/*
 * Maps create, read, update and delete routes for item notes under /api/item-notes. Each handler
 * fetches IItemNoteService from the provider passed to Map on every request and returns the
 * service result as 200 OK.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class ItemNoteEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/item-notes");

        // includeInactive is a non-nullable bool with no matching route segment, so it binds from
        // the query string and must be present and parseable.
        group.MapGet("/", async (bool includeInactive) =>
        {
            var service = appServices.GetRequiredService<IItemNoteService>();
            var notes = await service.GetAllAsync(includeInactive);
            return Results.Ok(notes);
        });

        group.MapPost("/", async (ItemNote note) =>
        {
            var service = appServices.GetRequiredService<IItemNoteService>();
            var created = await service.CreateAsync(note);
            return Results.Ok(created);
        });

        group.MapPut("/", async (ItemNote note) =>
        {
            var service = appServices.GetRequiredService<IItemNoteService>();
            var updated = await service.UpdateAsync(note);
            return Results.Ok(updated);
        });

        // The int constraint keeps non-numeric ids from matching this route, and success returns
        // an empty 200 response.
        group.MapDelete("/{id:int}", async (int id) =>
        {
            var service = appServices.GetRequiredService<IItemNoteService>();
            await service.DeleteAsync(id);
            return Results.Ok();
        });
    }
}
