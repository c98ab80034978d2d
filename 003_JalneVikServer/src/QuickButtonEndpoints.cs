/*
 * Registers the HTTP routes under /api/quick-buttons that list, fetch, create, update, delete and
 * reorder quick buttons. Each handler resolves IQuickButtonService from the provider passed to Map
 * while the request runs. It hands the bound route value or JSON body to that service unchanged
 * and wraps the result in a 200 response. Only the single-item lookup can answer 404.
 */
using JalneVik.Core.Entities;
using Microsoft.AspNetCore.Http.HttpResults;
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

internal static class QuickButtonEndpoints
{
    /// <summary>
    /// Every handler closure captures appServices, so services come from this provider rather than
    /// from the request's own scope.
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/quick-buttons");

        group.MapGet("/", async Task<IResult> () =>
        {
            var buttons = await appServices.GetRequiredService<IQuickButtonService>().GetAllAsync();
            return Results.Ok(buttons);
        });

        // The int route constraint means a non-numeric id such as /abc matches no route here and
        // never reaches the handler.
        group.MapGet("/{id:int}", async Task<IResult> (int id) =>
        {
            var button = await appServices.GetRequiredService<IQuickButtonService>().GetByIdAsync(id);
            return button is null ? Results.NotFound() : Results.Ok(button);
        });

        group.MapPost("/", async Task<IResult> (QuickButton button) =>
        {
            var created = await appServices.GetRequiredService<IQuickButtonService>().CreateAsync(button);
            return Results.Ok(created);
        });

        // Takes a category id plus an optional label and color instead of a full QuickButton; a
        // null Label or Color is passed through as is.
        group.MapPost("/category", async Task<IResult> (CreateCategoryButtonRequest r) =>
        {
            var created = await appServices.GetRequiredService<IQuickButtonService>()
                .CreateCategoryButtonAsync(r.CategoryId, r.Label, r.Color);
            return Results.Ok(created);
        });

        group.MapPost("/many", async Task<IResult> (List<QuickButton> buttons) =>
        {
            var saved = await appServices.GetRequiredService<IQuickButtonService>().CreateManyAsync(buttons);
            return Results.Ok(saved);
        });

        group.MapPut("/", async Task<IResult> (QuickButton button) =>
        {
            var updated = await appServices.GetRequiredService<IQuickButtonService>().UpdateAsync(button);
            return Results.Ok(updated);
        });

        group.MapDelete("/{id:int}", async Task<IResult> (int id) =>
        {
            var deleted = await appServices.GetRequiredService<IQuickButtonService>().DeleteAsync(id);
            return Results.Ok(deleted);
        });

        // The body is a JSON array of button ids in the wanted order, e.g. [5, 2, 9]. The service
        // alone decides how missing or duplicate ids are treated, and success returns an empty
        // 200.
        group.MapPost("/reorder", async Task<IResult> (List<int> orderedIds) =>
        {
            await appServices.GetRequiredService<IQuickButtonService>().ReorderAsync(orderedIds);
            return Results.Ok();
        });
    }
}

internal record CreateCategoryButtonRequest(int CategoryId, string? Label, string? Color);
