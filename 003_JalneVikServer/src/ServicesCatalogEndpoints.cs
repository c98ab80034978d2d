/*
 * Exposes the services catalog over HTTP as four matching list/save/delete route sets (services,
 * asset types, order statuses, workers) plus one seeding call. Each handler resolves
 * IServicesCatalogService from the provider given to Map, awaits one method, and returns whatever
 * that method returns with a 200 status. Any other status code comes only from routing or
 * parameter binding.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

/// <summary>
/// مسارات JSON لمكتبة أنواع العمل والأسعار المرجعية وحالات الطلب — نفس النموذج وخدمة العميل.
/// </summary>
internal static class ServicesCatalogEndpoints
{
    /// <summary>
    /// appServices is captured by every handler closure and is the only source of the catalog
    /// service here.
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        // All routes below are relative to this prefix, e.g. DELETE
        // /api/services-catalog/workers/5.
        var g = app.MapGroup("/api/services-catalog");

        // includeInactive is a non-nullable bool bound from the query string, so a GET without
        // ?includeInactive=true or false fails binding with 400 before the handler runs; the same
        // holds for the other three list routes.
        g.MapGet("/services", async (bool includeInactive) =>
        {
            var svc = appServices.GetRequiredService<IServicesCatalogService>();
            var all = await svc.GetServicesAsync(includeInactive);
            return Results.Ok(all);
        });
        // The JSON body is bound to the entity; insert versus update is left to SaveServiceAsync,
        // and its returned entity is echoed back.
        g.MapPost("/services", async (ServiceItem service) =>
        {
            var svc = appServices.GetRequiredService<IServicesCatalogService>();
            var saved = await svc.SaveServiceAsync(service);
            return Results.Ok(saved);
        });
        // The :int constraint means /services/abc matches no route and gets 404; for a numeric id,
        // the handler returns 200 with the service's result whatever it holds, so callers must
        // read the body to learn the outcome.
        g.MapDelete("/services/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IServicesCatalogService>();
            var result = await svc.DeleteServiceAsync(id);
            return Results.Ok(result);
        });

        g.MapGet("/asset-types", async (bool includeInactive) =>
        {
            var svc = appServices.GetRequiredService<IServicesCatalogService>();
            var all = await svc.GetAssetTypesAsync(includeInactive);
            return Results.Ok(all);
        });
        g.MapPost("/asset-types", async (AssetType assetType) =>
        {
            var svc = appServices.GetRequiredService<IServicesCatalogService>();
            var saved = await svc.SaveAssetTypeAsync(assetType);
            return Results.Ok(saved);
        });
        g.MapDelete("/asset-types/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IServicesCatalogService>();
            var result = await svc.DeleteAssetTypeAsync(id);
            return Results.Ok(result);
        });

        g.MapGet("/order-statuses", async (bool includeInactive) =>
        {
            var svc = appServices.GetRequiredService<IServicesCatalogService>();
            var all = await svc.GetOrderStatusesAsync(includeInactive);
            return Results.Ok(all);
        });
        g.MapPost("/order-statuses", async (ServiceOrderStatus status) =>
        {
            var svc = appServices.GetRequiredService<IServicesCatalogService>();
            var saved = await svc.SaveOrderStatusAsync(status);
            return Results.Ok(saved);
        });
        g.MapDelete("/order-statuses/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IServicesCatalogService>();
            var result = await svc.DeleteOrderStatusAsync(id);
            return Results.Ok(result);
        });

        g.MapGet("/workers", async (bool includeInactive) =>
        {
            var svc = appServices.GetRequiredService<IServicesCatalogService>();
            var all = await svc.GetWorkersAsync(includeInactive);
            return Results.Ok(all);
        });
        g.MapPost("/workers", async (Worker worker) =>
        {
            var svc = appServices.GetRequiredService<IServicesCatalogService>();
            var saved = await svc.SaveWorkerAsync(worker);
            return Results.Ok(saved);
        });
        g.MapDelete("/workers/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IServicesCatalogService>();
            var result = await svc.DeleteWorkerAsync(id);
            return Results.Ok(result);
        });

        // Takes no input and returns an empty 200 once EnsureDefaultsAsync completes; exceptions
        // from it are not caught here.
        g.MapPost("/ensure-defaults", async () =>
        {
            var svc = appServices.GetRequiredService<IServicesCatalogService>();
            await svc.EnsureDefaultsAsync();
            return Results.Ok();
        });
    }
}
