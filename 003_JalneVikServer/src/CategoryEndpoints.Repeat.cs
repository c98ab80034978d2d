/*
 * Registers HTTP routes under /api/categories that forward each request to ICategoryService and
 * turn its result into an HTTP response. Each handler resolves the service from the provider
 * passed to Map when the request runs, not when the route is registered. Reads, creates and
 * updates return 200 with the service result.
 */
using Microsoft.AspNetCore.Mvc;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

/// <summary>
/// JSON body of the get-or-create-by-path POST; TypedText goes to the service unchanged.
/// </summary>
internal record GetOrCreateByPathRequest(string TypedText);

internal static class CategoryEndpoints
{
    /// <summary>
    /// Category API endpoints
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/categories");

        group.MapGet("/", async () =>
        {
            var service = appServices.GetRequiredService<ICategoryService>();
            var categories = await service.GetAllAsync();
            return Results.Ok(categories);
        });

        group.MapGet("/path-list", async () =>
        {
            var service = appServices.GetRequiredService<ICategoryService>();
            var categories = await service.GetPathListAsync();
            return Results.Ok(categories);
        });

        // The :int constraint means a non-numeric id does not match this route at all.
        group.MapGet("/{id:int}", async (int id) =>
        {
            var service = appServices.GetRequiredService<ICategoryService>();
            var category = await service.GetByIdAsync(id);
            // A null from the service becomes 404 instead of 200 with an empty body.
            return category is not null ? Results.Ok(category) : Results.NotFound();
        });

        group.MapPost("/", async (Category category) =>
        {
            var service = appServices.GetRequiredService<ICategoryService>();
            var result = await service.CreateAsync(category);
            return Results.Ok(result);
        });

        group.MapPut("/", async (Category category) =>
        {
            var service = appServices.GetRequiredService<ICategoryService>();
            var result = await service.UpdateAsync(category);
            return Results.Ok(result);
        });

        // Always answers 200 with no body once DeleteAsync finishes; nothing here checks that the
        // id existed.
        group.MapDelete("/{id:int}", async (int id) =>
        {
            var service = appServices.GetRequiredService<ICategoryService>();
            await service.DeleteAsync(id);
            return Results.Ok();
        });

        group.MapPost("/get-or-create-by-path", async (GetOrCreateByPathRequest request) =>
        {
            var service = appServices.GetRequiredService<ICategoryService>();
            var result = await service.GetOrCreateByPathAsync(request.TypedText);
            return Results.Ok(result);
        });
    }
}
