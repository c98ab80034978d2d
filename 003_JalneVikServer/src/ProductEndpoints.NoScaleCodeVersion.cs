/*
 * Maps catalogue operations under /api/products onto IProductService. These cover lookups by id,
 * by barcode and by search, paging, creating and updating whole Product entities, deletion and
 * restore, barcode checks and generation, promotions, low stock, sold-out flags, stock changes and
 * weight-unit conversion. Each handler resolves the service from the provider passed to Map on
 * every call. Ids bind from int-constrained route segments, and other inputs bind from the query
 * string or a JSON body. Every route answers 200 except the three single-product lookups, which
 * turn null into 404. The two stock-changing routes take the acting user from Caller.Id.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Server;

internal static class ProductEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/products");

        group.MapGet("/", async () =>
        {
            // Returns the whole list with no paging; the /paged route below is the one that splits
            // results into pages.
            var products = await appServices.GetRequiredService<IProductService>().GetAllAsync();
            return Results.Ok(products);
        });

        group.MapGet("/{id:int}", async (int id) =>
        {
            var product = await appServices.GetRequiredService<IProductService>().GetByIdAsync(id);
            return product is null ? Results.NotFound() : Results.Ok(product);
        });

        // The barcode is bound as a plain string route segment, so leading zeros survive. A
        // missing product gives 404.
        group.MapGet("/by-barcode/{barcode}", async (string barcode) =>
        {
            var product = await appServices.GetRequiredService<IProductService>().GetByBarcodeAsync(barcode);
            return product is null ? Results.NotFound() : Results.Ok(product);
        });

        group.MapGet("/archived-by-barcode/{barcode}", async (string barcode) =>
        {
            var product = await appServices.GetRequiredService<IProductService>().GetArchivedByBarcodeAsync(barcode);
            return product is null ? Results.NotFound() : Results.Ok(product);
        });

        // All filters come from the query string, and the three flags default to false. For
        // example, /search?term=milk&take=20 calls SearchAsync("milk", false, false, false, 20),
        // and leaving out take passes null.
        group.MapGet("/search", async (
            string? term,
            bool onlyDiscounted = false,
            bool includeInactive = false,
            bool includeDeleted = false,
            int? take = null) =>
        {
            var products = await appServices.GetRequiredService<IProductService>().SearchAsync(term, onlyDiscounted, includeInactive, includeDeleted, take);
            return Results.Ok(products);
        });

        // Both page and pageSize are required ints, so omitting either answers 400. The service's
        // (items, totalCount) tuple is wrapped in PagedProductsResponse, which gives the JSON
        // named properties instead of tuple fields.
        group.MapGet("/paged", async (string? search, int page, int pageSize) =>
        {
            var (items, totalCount) = await appServices.GetRequiredService<IProductService>().GetPagedProductsAsync(search, page, pageSize);
            return Results.Ok(new PagedProductsResponse(items, totalCount));
        });

        // Create and update both bind the full Product entity from the body and return whatever
        // the service returns.
        group.MapPost("/", async (Product product) =>
        {
            var result = await appServices.GetRequiredService<IProductService>().CreateAsync(product);
            return Results.Ok(result);
        });

        group.MapPut("/", async (Product product) =>
        {
            var result = await appServices.GetRequiredService<IProductService>().UpdateAsync(product);
            return Results.Ok(result);
        });

        // Lets a client learn how DELETE would treat this product before calling it.
        group.MapGet("/{id:int}/deletion-mode", async (int id) =>
        {
            var mode = await appServices.GetRequiredService<IProductService>().GetDeletionModeAsync(id);
            return Results.Ok(mode);
        });

        group.MapDelete("/{id:int}", async (int id) =>
        {
            var result = await appServices.GetRequiredService<IProductService>().DeleteAsync(id);
            return Results.Ok(result);
        });

        group.MapPost("/{id:int}/restore", async (int id) =>
        {
            var result = await appServices.GetRequiredService<IProductService>().RestoreAsync(id);
            return Results.Ok(result);
        });

        // The barcode is a required query value. excludeProductId is optional and reaches the
        // service as null when it is left out.
        group.MapGet("/barcode-exists", async (string barcode, int? excludeProductId) =>
        {
            var exists = await appServices.GetRequiredService<IProductService>().BarcodeExistsAsync(barcode, excludeProductId);
            return Results.Ok(exists);
        });

        group.MapGet("/generate-barcode", async () =>
        {
            var barcode = await appServices.GetRequiredService<IProductService>().GenerateBarcodeAsync();
            return Results.Ok(barcode);
        });

        group.MapPost("/promotions", async (Promotion promotion) =>
        {
            var result = await appServices.GetRequiredService<IProductService>().AddPromotionAsync(promotion);
            return Results.Ok(result);
        });

        group.MapGet("/with-active-promotions", async () =>
        {
            var products = await appServices.GetRequiredService<IProductService>().GetProductsWithActivePromotionsAsync();
            return Results.Ok(products);
        });

        group.MapGet("/{id:int}/active-promotions", async (int id) =>
        {
            var promotions = await appServices.GetRequiredService<IProductService>().GetActivePromotionsForProductAsync(id);
            return Results.Ok(promotions);
        });

        group.MapGet("/low-stock", async () =>
        {
            var products = await appServices.GetRequiredService<IProductService>().GetLowStockAsync();
            return Results.Ok(products);
        });

        // The target is bound from the query string as a PromotionTarget; a value that does not
        // parse answers 400.
        group.MapPost("/{id:int}/deactivate-promotions", async (int id, PromotionTarget target) =>
        {
            await appServices.GetRequiredService<IProductService>().DeactivatePromotionsAsync(id, target);
            return Results.Ok();
        });

        group.MapPost("/promotions/{promotionId:int}/display-hidden", async (int promotionId, bool hidden) =>
        {
            await appServices.GetRequiredService<IProductService>().SetPromotionHiddenFromDisplayAsync(promotionId, hidden);
            return Results.Ok();
        });

        // The value is a required query bool, passed straight to SetSoldOutTodayAsync; a request
        // without it answers 400.
        group.MapPost("/{id:int}/sold-out", async (int id, bool value) =>
        {
            await appServices.GetRequiredService<IProductService>().SetSoldOutTodayAsync(id, value);
            return Results.Ok();
        });

        group.MapPost("/{id:int}/break-bulk", async (int id, int userId) =>
        {
            // The user passed to BreakBulkAsync is Caller.Id.
            await appServices.GetRequiredService<IProductService>().BreakBulkAsync(id, Caller.Id(appServices));
            return Results.Ok();
        });

        group.MapPost("/{id:int}/adjust-stock", async (int id, AdjustStockRequest request) =>
        {
            // Amount, Reason and Reference come from the body, while the acting user is Caller.Id.
            await appServices.GetRequiredService<IProductService>().AdjustStockAsync(id, request.Amount, request.Reason, Caller.Id(appServices), request.Reference);
            return Results.Ok();
        });

        // Both units are required query strings and are handed to the service unchanged. Nothing
        // here checks that they differ or are known units.
        group.MapPost("/convert-weights", async (string oldUnit, string newUnit) =>
        {
            await appServices.GetRequiredService<IProductService>().ConvertProductWeightsAsync(oldUnit, newUnit);
            return Results.Ok();
        });
    }
}

/// <summary>
/// Response shape of the /paged route, pairing one page of products with the total number of
/// matches.
/// </summary>
internal record PagedProductsResponse(List<Product> Items, int TotalCount);

internal record AdjustStockRequest(decimal Amount, string Reason, int UserId, string Reference);
