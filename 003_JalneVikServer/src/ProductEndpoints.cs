/*
 * Maps the product HTTP API under /api/products onto IProductService, with one minimal-API handler
 * per operation. Each handler resolves its services from the provider given to Map at request time
 * and binds route, query or JSON body values. It returns the service result as a 200 response, or
 * 404 where a lookup comes back null. The barcode lookup also checks IAuthService to choose
 * between the full product and a PriceTag view. The create, update and restore handlers call
 * OwnProducts around the service call.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using System.Text.Json;

namespace JalneVik.Server
{
    /// <summary>
    /// Named wrapper for the (items, totalCount) tuple from GetPagedProductsAsync, so
    /// System.Text.Json writes Items and TotalCount properties; a ValueTuple's Item1 and Item2 are
    /// fields, which the serializer skips by default.
    /// </summary>
    internal record PagedProductsResponse(List<Product> Items, int TotalCount);
    /// <summary>
    /// JSON body of the adjust-stock endpoint; Amount is decimal, so a fractional amount such as
    /// 0.25 reaches the service without floating-point rounding.
    /// </summary>
    internal record AdjustStockRequest(decimal Amount, string Reason, int UserId, string? Reference);

    internal static class ProductEndpoints
    {
        /// <summary>
        /// appServices is captured by every lambda and queried on each request instead of being
        /// injected as a handler parameter, so the handler parameters only bind request data.
        /// </summary>
        public static void Map(WebApplication app, IServiceProvider appServices)
        {
            var group = app.MapGroup("/api/products");

            group.MapGet("/", async () => Results.Ok(await appServices.GetRequiredService<IProductService>().GetAllAsync()));
            // The :int constraint means a non-numeric id does not match this route, so such a
            // request gets 404 without reaching the handler.
            group.MapGet("/{id:int}", async (int id) =>
            {
                var item = await appServices.GetRequiredService<IProductService>().GetByIdAsync(id);
                return item is null ? Results.NotFound() : Results.Ok(item);
            });
            group.MapGet("/by-barcode/{barcode}", async (HttpContext http, string barcode) =>
            {
                var auth = appServices.GetRequiredService<IAuthService>();
                // A null CurrentUser counts as not signed in.
                var signedIn = auth.CurrentUser != null;
                // A caller with no signed-in user who still sends an X-Session-Token header gets
                // 403 with the localized Network_SignInAgain text instead of a lookup; requests
                // without the header fall through to the lookup.
                if (!signedIn && http.Request.Headers.ContainsKey("X-Session-Token"))
                    return Results.Json(
                        new { error = appServices.GetRequiredService<IStringLocalizer>().Get("Network_SignInAgain") },
                        statusCode: StatusCodes.Status403Forbidden);
                var item = await appServices.GetRequiredService<IProductService>().GetByBarcodeAsync(barcode);
                if (item is null) return Results.NotFound();
                // Signed-in callers get the full product; other callers get only what PriceTag.Of
                // builds from the product and the scanned barcode.
                return signedIn ? Results.Ok(item) : Results.Ok(PriceTag.Of(item, barcode));
            });
            group.MapGet("/archived-by-barcode/{barcode}", async (string barcode) =>
            {
                var item = await appServices.GetRequiredService<IProductService>().GetArchivedByBarcodeAsync(barcode);
                return item is null ? Results.NotFound() : Results.Ok(item);
            });
            group.MapGet("/by-scale-code/{scaleCode}", async (string scaleCode) =>
            {
                var item = await appServices.GetRequiredService<IProductService>().GetByScaleCodeAsync(scaleCode);
                return item is null ? Results.NotFound() : Results.Ok(item);
            });
            // excludeProductId is optional and is forwarded as null when the query string leaves
            // it out.
            group.MapGet("/scale-code-exists", async (string scaleCode, int? excludeProductId) =>
                Results.Ok(await appServices.GetRequiredService<IProductService>().ScaleCodeExistsAsync(scaleCode, excludeProductId)));
            // term and the three bools are required query values, so leaving one out fails binding
            // with 400 before the service is called; take may be omitted.
            group.MapGet("/search", async (string term, bool onlyDiscounted, bool includeInactive, bool includeDeleted, int? take) =>
                Results.Ok(await appServices.GetRequiredService<IProductService>().SearchAsync(term, onlyDiscounted, includeInactive, includeDeleted, take)));

            // Uses POST so the filter object can travel as a JSON body.
            group.MapPost("/query", async (ProductListQuery query) =>
                Results.Ok(await appServices.GetRequiredService<IProductService>().QueryProductsAsync(query)));

            group.MapGet("/paged", async (string search, int page, int pageSize) =>
            {
                // Deconstructs the service tuple so it can be repacked as PagedProductsResponse.
                var (items, totalCount) = await appServices.GetRequiredService<IProductService>().GetPagedProductsAsync(search, page, pageSize);
                return Results.Ok(new PagedProductsResponse(items, totalCount));
            });

            group.MapPost("/", async (Product product) =>
            {
                var result = await appServices.GetRequiredService<IProductService>().CreateAsync(product);
                // Remember gets the product returned by CreateAsync, not the posted one, together
                // with the auth service.
                OwnProducts.Remember(appServices.GetRequiredService<IAuthService>(), result);
                return Results.Ok(result);
            });

            group.MapPut("/", async (Product product) =>
            {
                // The check runs before UpdateAsync, so if RequireChange throws, no update reaches
                // the service.
                OwnProducts.RequireChange(appServices, product.Id);
                var result = await appServices.GetRequiredService<IProductService>().UpdateAsync(product);
                return Results.Ok(result);
            });

            group.MapGet("/{id:int}/deletion-mode", async (int id) =>
            {
                // The mode the service reports for this id is returned as the response body.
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
                // Restored products are passed to Remember in the same way as newly created ones.
                OwnProducts.Remember(appServices.GetRequiredService<IAuthService>(), result);
                return Results.Ok(result);
            });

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
                var result = await appServices.GetRequiredService<IProductService>().GetProductsWithActivePromotionsAsync();
                return Results.Ok(result);
            });

            group.MapGet("/{id:int}/active-promotions", async (int id) =>
            {
                var result = await appServices.GetRequiredService<IProductService>().GetActivePromotionsForProductAsync(id);
                return Results.Ok(result);
            });

            group.MapGet("/low-stock", async () =>
            {
                var result = await appServices.GetRequiredService<IProductService>().GetLowStockAsync();
                return Results.Ok(result);
            });

            // target is bound from the query string and must parse as a PromotionTarget name or
            // number; variantId is optional.
            group.MapPost("/{id:int}/deactivate-promotions", async (int id, PromotionTarget target, int? variantId) =>
            {
                await appServices.GetRequiredService<IProductService>().DeactivatePromotionsAsync(id, target, variantId);
                return Results.Ok();
            });

            group.MapPost("/promotions/{promotionId:int}/display-hidden", async (int promotionId, bool hidden) =>
            {
                // These state-changing handlers return an empty 200 because their service calls
                // produce no value.
                await appServices.GetRequiredService<IProductService>().SetPromotionHiddenFromDisplayAsync(promotionId, hidden);
                return Results.Ok();
            });

            group.MapPost("/{id:int}/sold-out", async (int id, bool value) =>
            {
                await appServices.GetRequiredService<IProductService>().SetSoldOutTodayAsync(id, value);
                return Results.Ok();
            });

            group.MapPost("/{id:int}/break-bulk", async (int id, int userId) =>
            {
                await appServices.GetRequiredService<IProductService>().BreakBulkAsync(id, Caller.Id(appServices));
                return Results.Ok();
            });

            group.MapPost("/{id:int}/adjust-stock", async (int id, AdjustStockRequest request) =>
            {
                // Amount, Reason and Reference come from the body, while the user passed on is the
                // one Caller.Id resolves.
                await appServices.GetRequiredService<IProductService>().AdjustStockAsync(id, request.Amount, request.Reason, Caller.Id(appServices), request.Reference);
                return Results.Ok();
            });

            group.MapPost("/convert-weights", async (string oldUnit, string newUnit) =>
            {
                // Both unit names are required query values and are passed to the service
                // unchanged.
                await appServices.GetRequiredService<IProductService>().ConvertProductWeightsAsync(oldUnit, newUnit);
                return Results.Ok();
            });
        }
    }
}
