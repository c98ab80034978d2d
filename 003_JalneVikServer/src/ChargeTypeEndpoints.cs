/*
 * Maps charge-type reads and writes under /api/charge-types onto IChargeTypeService. Each handler
 * resolves the service from the provider passed to Map and returns its result as 200, or 404 when
 * a lookup by id finds nothing.
 */
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

internal static class ChargeTypeEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/charge-types");

        // includeInactive has no default, so minimal-API binding treats it as a required query
        // value. A request that omits it gets a 400 before the handler runs.
        group.MapGet("/", async (bool includeInactive) =>
        {
            var svc = appServices.GetRequiredService<IChargeTypeService>();
            var items = await svc.GetAllAsync(includeInactive);
            return Results.Ok(items);
        });

        group.MapGet("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IChargeTypeService>();
            var item = await svc.GetByIdAsync(id);
            return item is null ? Results.NotFound() : Results.Ok(item);
        });

        // The charge type comes from the JSON body.
        group.MapPost("/", async (Core.Entities.ChargeType chargeType) =>
        {
            var svc = appServices.GetRequiredService<IChargeTypeService>();
            var created = await svc.CreateAsync(chargeType);
            return Results.Ok(created);
        });

        group.MapPut("/", async (Core.Entities.ChargeType chargeType) =>
        {
            var svc = appServices.GetRequiredService<IChargeTypeService>();
            var updated = await svc.UpdateAsync(chargeType);
            return Results.Ok(updated);
        });

        group.MapDelete("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IChargeTypeService>();
            // The service call returns nothing, so the handler sends an empty 200.
            await svc.DeleteAsync(id);
            return Results.Ok();
        });
    }
}
