/*
 * Exposes inventory reads and stock adjustments under /api/inventory, resolving IInventoryService
 * from the provider passed to Map on each request.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;

namespace JalneVik.Server;

internal static class InventoryEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/inventory");

        group.MapGet("/summary", async () =>
        {
            var products = await appServices.GetRequiredService<IInventoryService>().GetInventorySummaryAsync();
            return Results.Ok(products);
        });

        group.MapGet("/{productId:int}", async (int productId) =>
        {
            var product = await appServices.GetRequiredService<IInventoryService>().GetProductInventoryAsync(productId);
            // A null product from the service becomes 404. The :int constraint keeps /summary and
            // /low-stock from binding here.
            return product is null ? Results.NotFound() : Results.Ok(product);
        });

        group.MapGet("/low-stock", async (int? threshold) =>
        {
            // threshold is an optional query value: GET /api/inventory/low-stock uses 5, while
            // ?threshold=2 uses 2.
            var products = await appServices.GetRequiredService<IInventoryService>().GetLowStockProductsAsync(threshold ?? 5);
            return Results.Ok(products);
        });

        group.MapPost("/adjust-stock", async (InventoryAdjustStockRequest request) =>
        {
            await appServices.GetRequiredService<IInventoryService>().AdjustStockAsync(
                request.ProductId, request.Quantity, request.Type, request.Reason, request.ProductUnitId, request.OpenedItemId);
            return Results.Ok();
        });
    }
}

/// <summary>
/// JSON body for adjust-stock, unpacked field by field into AdjustStockAsync. ProductUnitId and
/// OpenedItemId may be null.
/// </summary>
internal record InventoryAdjustStockRequest(
    int ProductId, double Quantity, MovementType Type, string Reason, int? ProductUnitId, int? OpenedItemId);
