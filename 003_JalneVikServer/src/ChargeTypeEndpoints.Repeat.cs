/*
 * Maps create, read, update and delete routes under /api/charge-types onto IChargeTypeService.
 * Each handler resolves the service from the supplied provider per request and wraps the service
 * result in 200, or 404 for a missing id.
 */
using Microsoft.AspNetCore.Mvc;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class ChargeTypeEndpoints
{
    /// <summary>
    /// ChargeType API endpoints
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/charge-types");

        // includeInactive binds from the query string; being a non-nullable bool with no default,
        // a request that omits it is rejected with 400 before this body runs.
        group.MapGet("/", async (bool includeInactive) =>
        {
            var service = appServices.GetRequiredService<IChargeTypeService>();
            var chargeTypes = await service.GetAllAsync(includeInactive);
            return Results.Ok(chargeTypes);
        });

        group.MapGet("/{id:int}", async (int id) =>
        {
            var service = appServices.GetRequiredService<IChargeTypeService>();
            var chargeType = await service.GetByIdAsync(id);
            // Null from GetByIdAsync maps to 404.
            return chargeType is not null ? Results.Ok(chargeType) : Results.NotFound();
        });

        group.MapPost("/", async (ChargeType chargeType) =>
        {
            var service = appServices.GetRequiredService<IChargeTypeService>();
            var result = await service.CreateAsync(chargeType);
            return Results.Ok(result);
        });

        group.MapPut("/", async (ChargeType chargeType) =>
        {
            var service = appServices.GetRequiredService<IChargeTypeService>();
            var result = await service.UpdateAsync(chargeType);
            return Results.Ok(result);
        });

        // Returns 200 with an empty body after DeleteAsync completes, whether or not anything was
        // removed.
        group.MapDelete("/{id:int}", async (int id) =>
        {
            var service = appServices.GetRequiredService<IChargeTypeService>();
            await service.DeleteAsync(id);
            return Results.Ok();
        });
    }
}
