/*
 * Serves the clothing catalog under /api/clothing-catalog: size groups and their links to
 * categories, colors, brands, and a call that seeds defaults. Each handler resolves
 * IClothingCatalogService, or the auth service for brands, when the request arrives, from the
 * provider given to Map. Each returns the service result as 200, apart from one case. The single
 * size-group lookup by category turns null into 404. Saving a brand is the only route here that
 * checks permissions, and only for brands that already exist.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;

namespace JalneVik.Server;

internal static class ClothingCatalogEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/clothing-catalog");

        // Size Groups
        group.MapGet("/size-groups", async (bool includeInactive) =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            // includeInactive is a required query value here and on the color and brand lists;
            // leaving it out gets a 400 from binding.
            var items = await svc.GetSizeGroupsAsync(includeInactive);
            return Results.Ok(items);
        });

        // The size group is bound from the JSON body and passed straight to the service.
        group.MapPost("/size-groups", async (SizeGroup sizeGroup) =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            var saved = await svc.SaveSizeGroupAsync(sizeGroup);
            return Results.Ok(saved);
        });

        group.MapDelete("/size-groups/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            // Unlike the category and charge-type deletes, this one sends the service's return
            // value back in the 200 body; the color and brand deletes do the same.
            var result = await svc.DeleteSizeGroupAsync(id);
            return Results.Ok(result);
        });

        // id comes from the route and newName from the query string, for example POST
        // /size-groups/4/copy?newName=Winter. Without newName, binding returns 400.
        group.MapPost("/size-groups/{id:int}/copy", async (int id, string newName) =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            var copy = await svc.CopySizeGroupAsync(id, newName);
            return Results.Ok(copy);
        });

        // Singular route: it returns one size group or 404. The plural route below returns a list,
        // and category-size-groups returns only the linked group ids.
        group.MapGet("/size-group-for-category/{categoryId:int}", async (int categoryId) =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            var sg = await svc.GetSizeGroupForCategoryAsync(categoryId);
            return sg is null ? Results.NotFound() : Results.Ok(sg);
        });

        group.MapGet("/size-groups-for-category/{categoryId:int}", async (int categoryId) =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            var items = await svc.GetSizeGroupsForCategoryAsync(categoryId);
            return Results.Ok(items);
        });

        group.MapGet("/category-size-groups/{categoryId:int}", async (int categoryId) =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            var ids = await svc.GetCategorySizeGroupIdsAsync(categoryId);
            return Results.Ok(ids);
        });

        // sizeGroupIds is bound from a JSON array in the body, such as [2, 5], and the category id
        // from the route. Both go to the service, and the handler returns an empty 200.
        group.MapPost("/category-size-groups/{categoryId:int}", async (int categoryId, List<int> sizeGroupIds) =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            await svc.SetCategorySizeGroupsAsync(categoryId, sizeGroupIds);
            return Results.Ok();
        });

        // Colors
        group.MapGet("/colors", async (bool includeInactive) =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            var items = await svc.GetColorsAsync(includeInactive);
            return Results.Ok(items);
        });

        group.MapPost("/colors", async (ProductColor color) =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            var saved = await svc.SaveColorAsync(color);
            return Results.Ok(saved);
        });

        group.MapDelete("/colors/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            var result = await svc.DeleteColorAsync(id);
            return Results.Ok(result);
        });

        // Brands
        group.MapGet("/brands", async (bool includeInactive) =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            var items = await svc.GetBrandsAsync(includeInactive);
            return Results.Ok(items);
        });

        group.MapPost("/brands", async (Brand brand) =>
        {
            var authService = appServices.GetRequiredService<IAuthService>();
            // A nonzero Id marks a brand that already exists, so only edits are gated: the current
            // user must be present and hold ClothingCatalog.Manage. A new brand with Id 0 skips
            // the check.
            if (brand.Id != 0)
            {
                var currentUser = authService.CurrentUser;
                // A null user fails before HasPermission is called, because || short-circuits. The
                // denial throws with a localized message instead of returning a result.
                if (currentUser is null || !authService.HasPermission(currentUser, "ClothingCatalog.Manage"))
                    throw new PermissionDeniedException(appServices.GetRequiredService<IStringLocalizer>().Get("Permission_Denied"));
            }

            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            var saved = await svc.SaveBrandAsync(brand);
            return Results.Ok(saved);
        });

        group.MapDelete("/brands/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            var result = await svc.DeleteBrandAsync(id);
            return Results.Ok(result);
        });

        // Takes no input, waits for the service and returns an empty 200.
        group.MapPost("/ensure-defaults", async () =>
        {
            var svc = appServices.GetRequiredService<IClothingCatalogService>();
            await svc.EnsureDefaultsAsync();
            return Results.Ok();
        });
    }
}
