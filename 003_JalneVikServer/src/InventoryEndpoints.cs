/*
 * Exposes inventory reads and stock adjustment under /api/inventory. Each handler resolves
 * IInventoryService from appServices and forwards its arguments without further checks.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Server;

/// <summary>
/// The JSON body of /adjust-stock, whose fields go to AdjustStockAsync one by one in this order.
/// </summary>
internal record InventoryAdjustStockRequest(int ProductId, double Quantity, MovementType Type, string? Reason, int? ProductUnitId, int? OpenedItemId, int? ProductVariantId = null);

internal static class InventoryEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/inventory");

        group.MapGet("/summary", async () =>
        {
            var inventoryService = appServices.GetRequiredService<IInventoryService>();
            var summary = await inventoryService.GetInventorySummaryAsync();
            return Results.Ok(summary);
        });

        // The :int constraint keeps "summary" and "low-stock" from being read as a product id.
        group.MapGet("/{productId:int}", async (int productId) =>
        {
            var inventoryService = appServices.GetRequiredService<IInventoryService>();
            var details = await inventoryService.GetProductInventoryAsync(productId);
            // A null result from the service becomes 404.
            return details is not null ? Results.Ok(details) : Results.NotFound();
        });

        group.MapGet("/low-stock", async (int? threshold) =>
        {
            var inventoryService = appServices.GetRequiredService<IInventoryService>();
            // An omitted threshold query value means 5, as in GET /api/inventory/low-stock.
            var lowStock = await inventoryService.GetLowStockProductsAsync(threshold ?? 5);
            return Results.Ok(lowStock);
        });

        group.MapPost("/adjust-stock", async (InventoryAdjustStockRequest req) =>
        {
            var inventoryService = appServices.GetRequiredService<IInventoryService>();
            await inventoryService.AdjustStockAsync(req.ProductId, req.Quantity, req.Type, req.Reason, req.ProductUnitId, req.OpenedItemId, req.ProductVariantId);
            return Results.Ok();
        });
    }
}
