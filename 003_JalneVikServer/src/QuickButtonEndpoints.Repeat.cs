/*
 * Serves quick buttons over HTTP under /api/quick-buttons: listing, lookup, creation (single,
 * batch and category-based), update, delete and reorder. Each handler resolves IQuickButtonService
 * from the provider passed to Map when a request arrives, forwards the bound route or body values
 * to one service call, and returns the outcome as 200.
 */
using Microsoft.AspNetCore.Http;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class QuickButtonEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/quick-buttons");

        group.MapGet("/", async () =>
        {
            var svc = appServices.GetRequiredService<IQuickButtonService>();
            var list = await svc.GetAllAsync();
            return Results.Ok(list);
        });

        // The int constraint means a non-numeric id such as /abc matches no route here, while a
        // null lookup becomes 404.
        group.MapGet("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IQuickButtonService>();
            var item = await svc.GetByIdAsync(id);
            return item == null ? Results.NotFound() : Results.Ok(item);
        });

        group.MapPost("/", async (QuickButton button) =>
        {
            var svc = appServices.GetRequiredService<IQuickButtonService>();
            var created = await svc.CreateAsync(button);
            return Results.Ok(created);
        });

        // Only the three fields of the JSON body are forwarded to the service.
        group.MapPost("/category", async (CreateCategoryButtonRequest r) =>
        {
            var svc = appServices.GetRequiredService<IQuickButtonService>();
            var button = await svc.CreateCategoryButtonAsync(r.CategoryId, r.Label, r.Color);
            return Results.Ok(button);
        });

        group.MapPost("/many", async (List<QuickButton> buttons) =>
        {
            var svc = appServices.GetRequiredService<IQuickButtonService>();
            var created = await svc.CreateManyAsync(buttons);
            return Results.Ok(created);
        });

        group.MapPut("/", async (QuickButton button) =>
        {
            var svc = appServices.GetRequiredService<IQuickButtonService>();
            var updated = await svc.UpdateAsync(button);
            return Results.Ok(updated);
        });

        // Replies 200 with whatever DeleteAsync returns, so callers read that value to learn the
        // outcome.
        group.MapDelete("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IQuickButtonService>();
            var result = await svc.DeleteAsync(id);
            return Results.Ok(result);
        });

        // The body is a JSON array of ints such as [3,1,2], passed unchanged to ReorderAsync, and
        // the 200 response has no body.
        group.MapPost("/reorder", async (List<int> orderedIds) =>
        {
            var svc = appServices.GetRequiredService<IQuickButtonService>();
            await svc.ReorderAsync(orderedIds);
            return Results.Ok();
        });
    }
}

/// <summary>
/// Body shape for the category route, read from JSON properties matching CategoryId, Label and
/// Color.
/// </summary>
internal record CreateCategoryButtonRequest(int CategoryId, string Label, string Color);
