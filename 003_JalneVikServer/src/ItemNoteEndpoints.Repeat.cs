/*
 * Exposes listing, creating, updating and deleting item notes as HTTP endpoints under one route
 * group. Each handler gets IItemNoteService from the provider passed to Map, awaits one service
 * call and answers 200 OK.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class ItemNoteEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/item-notes");

        // includeInactive is read from the query string, for example ?includeInactive=true.
        group.MapGet("/", async (bool includeInactive) =>
        {
            var svc = appServices.GetRequiredService<IItemNoteService>();
            return Results.Ok(await svc.GetAllAsync(includeInactive));
        });

        group.MapPost("/", async (ItemNote note) =>
        {
            var svc = appServices.GetRequiredService<IItemNoteService>();
            var result = await svc.CreateAsync(note);
            return Results.Ok(result);
        });

        group.MapPut("/", async (ItemNote note) =>
        {
            var svc = appServices.GetRequiredService<IItemNoteService>();
            var result = await svc.UpdateAsync(note);
            return Results.Ok(result);
        });

        // The :int constraint means a non-numeric id matches no route here.
        group.MapDelete("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IItemNoteService>();
            await svc.DeleteAsync(id);
            // Delete answers with an empty 200 and no body.
            return Results.Ok();
        });
    }
}
