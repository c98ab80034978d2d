/*
 * Exposes category operations under /api/categories as minimal-API handlers. Each handler resolves
 * ICategoryService when the request arrives, from the provider passed to Map, and wraps the
 * service result in a 200 response. The handlers keep no state of their own.
 */
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

internal static class CategoryEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/categories");

        group.MapGet("/", async () =>
        {
            var svc = appServices.GetRequiredService<ICategoryService>();
            var items = await svc.GetAllAsync();
            return Results.Ok(items);
        });

        group.MapGet("/path-list", async () =>
        {
            var svc = appServices.GetRequiredService<ICategoryService>();
            var items = await svc.GetPathListAsync();
            return Results.Ok(items);
        });

        // The int constraint stops a non-numeric id from reaching this handler, so routing answers
        // it. A null lookup becomes 404 instead of a 200 with an empty body.
        group.MapGet("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<ICategoryService>();
            var category = await svc.GetByIdAsync(id);
            return category is null ? Results.NotFound() : Results.Ok(category);
        });

        // The whole category is bound from the JSON request body and given to the service as is.
        group.MapPost("/", async (Core.Entities.Category category) =>
        {
            var svc = appServices.GetRequiredService<ICategoryService>();
            var created = await svc.CreateAsync(category);
            return Results.Ok(created);
        });

        group.MapPut("/", async (Core.Entities.Category category) =>
        {
            var svc = appServices.GetRequiredService<ICategoryService>();
            var updated = await svc.UpdateAsync(category);
            return Results.Ok(updated);
        });

        // Responds with an empty 200 after the delete completes; nothing from the service is
        // returned.
        group.MapDelete("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<ICategoryService>();
            await svc.DeleteAsync(id);
            return Results.Ok();
        });

        // The typed text arrives in a JSON body, not in the URL.
        group.MapPost("/get-or-create-by-path", async (GetOrCreateByPathRequest r) =>
        {
            var svc = appServices.GetRequiredService<ICategoryService>();
            var category = await svc.GetOrCreateByPathAsync(r.TypedText);
            return Results.Ok(category);
        });
    }
}

/// <summary>
/// Binds a JSON object with a TypedText property as the body for get-or-create-by-path.
/// </summary>
record GetOrCreateByPathRequest(string TypedText);
