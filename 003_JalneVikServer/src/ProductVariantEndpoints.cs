/*
 * Maps HTTP routes under /api/product-variants onto IProductVariantService, resolving the service
 * from the passed-in provider on each request and wrapping results in 200 OK, or 404 where a
 * lookup returns null. Read routes cover variants by product, label lines, barcode lookup and
 * barcode ownership. Write routes create a variant for a product and optional size and color ids,
 * or replace a product's variant list after a permission check.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class ProductVariantEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var g = app.MapGroup("/api/product-variants");

        // includeInactive is a non-nullable query parameter, so a request without it fails binding
        // before the service is called.
        g.MapGet("/by-product/{productId:int}",
            async (int productId, bool includeInactive) =>
                Results.Ok(await appServices
                    .GetRequiredService<IProductVariantService>()
                    .GetByProductAsync(productId, includeInactive)));

        // The :int constraint keeps this route from matching the literal last-received-order path
        // below.
        g.MapGet("/label-lines/{productId:int}", async (int productId) =>
            Results.Ok(await appServices.GetRequiredService<IProductVariantService>()
                                        .GetLabelLinesAsync(productId)));

        // The last received order's lines.
        g.MapGet("/label-lines/last-received-order", async () =>
            Results.Ok(await appServices.GetRequiredService<IProductVariantService>()
                                        .GetLastReceivedOrderLinesAsync()));

        g.MapGet("/by-barcode/{barcode}", async (string barcode) =>
        {
            var v = await appServices.GetRequiredService<IProductVariantService>()
                                     .GetByBarcodeAsync(barcode);
            return v is null ? Results.NotFound() : Results.Ok(v);
        });

        // barcode and exceptVariantId are read from the query string; exceptVariantId may be
        // omitted and is then passed on as null.
        g.MapGet("/barcode-owner", async (string barcode, int? exceptVariantId) =>
        {
            var owner = await appServices.GetRequiredService<IProductVariantService>()
                                         .FindBarcodeOwnerAsync(barcode, exceptVariantId);
            return owner is null ? Results.NotFound() : Results.Ok(owner);
        });

        // productId is a required query value, while the four nullable ids may be left out and
        // reach GetOrCreateAsync as null.
        g.MapPost("/get-or-create", async (int productId, int? sizeId, int? colorId, int? size2Id, int? size3Id) =>
            Results.Ok(await appServices.GetRequiredService<IProductVariantService>()
                     .GetOrCreateAsync(productId, sizeId, colorId, size2Id, size3Id)));

        g.MapPut("/by-product/{productId:int}", async (int productId, List<ProductVariant> variants) =>
        {
            // Called before SaveVariantsAsync so its check for this product runs before any
            // variant is saved.
            OwnProducts.RequireChange(appServices, productId);
            return Results.Ok(await appServices.GetRequiredService<IProductVariantService>()
                                               .SaveVariantsAsync(productId, variants));
        });
    }
}
