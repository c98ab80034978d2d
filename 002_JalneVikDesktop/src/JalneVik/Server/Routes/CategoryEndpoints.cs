/*
 * Maps two routes for moving a category's stock onto variants: a GET that builds a preview table
 * and a POST that commits the transfers the user picked. The preview loads the category through
 * the product-category service. For each product it sums active variant quantities and box counts
 * from the database, and active caps and boxes that have no variant from the category's loaded
 * collections. It then repeats those per-product figures on one row for each category variant. The
 * commit passes the payload's three lists to the category service and turns any exception into a
 * 400 carrying the exception message.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Catalog;
using JalneVik.Application.Catalog.Extensions;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Persistence;

namespace JalneVik.Server.Routes;

public static class CategoryEndpoints
{
    /// <summary>
    /// Extension on a route group, so the caller chooses the URL prefix. It returns the same group
    /// so mapping calls can be chained.
    /// </summary>
    public static RouteGroupBuilder MapCategoryEndpoints(this RouteGroupBuilder group)
    {
      
        // The guid constraint means a non-GUID id does not match this route, so such a request
        // never reaches the handler.
        group.MapGet("/migrate-preview/{catId:guid}",
                async Task<Results<Ok<List<VariantMigrationPreviewRow>>, NotFound>> (
                    Guid catId,
                    [FromServices] JalneVikDbContext context,
                    [FromServices] IProductCategoryService categoryService) =>
                {
                    var category = await categoryService.GetByIdAsync(catId);
                    // An unknown category id yields 404. A known id always yields 200, and the
                    // list may be empty.
                    if (category == null) return TypedResults.NotFound();

                    List<VariantMigrationPreviewRow> rows = new();
                    // A category with no variants, or with a null product collection, returns 200
                    // with an empty list, because there are no variants to spread rows over.
                    if (!category.Variants.Any() || category.Products == null) return TypedResults.Ok(rows);

                    foreach (var product in category.Products)
                    {
                        var pId = product.Id;

                        // Read aggregated standard sums efficiently
                        var variantSumRetail = await context.ProductVariants.AsNoTracking()
                            .Where(v => v.ProductId == pId && v.IsActive)
                            .SumAsync(v => (decimal?)v.QuantityToInventory) ?? 0;

                        // The nullable cast and the trailing ?? 0 give zero when the product has
                        // no active variant rows. The retail sum above is handled the same way.
                        var variantSumSealed = await context.ProductVariants.AsNoTracking()
                            .Where(v => v.ProductId == pId && v.IsActive)
                            .SumAsync(v => (decimal?)v.BoxesCount) ?? 0;

                        // Directly read orphans from the loaded category collections instead of nested queries
                        var orphanCapsRetail = category.VariantProductCaps
                                                       .Where(c => c.ProductId == pId && c.IsActive && !c.VariantId.HasValue)
                                                       .Sum(c => c.Quantity);

                        // Only active boxes of this product with no VariantId are counted. These
                        // orphan boxes feed ConvertedUnits, while the orphan caps above are added
                        // into SealedUnits.
                        var orphanBoxesSealed = category.VariantProductBoxes
                                                        .Where(b => b.ProductId == pId && b.IsActive && !b.VariantId.HasValue)
                                                        .Sum(b => b.Quantity);

                        // A null opened balance counts as zero loose stock.
                        var loose = (decimal)(product.OpenedStockBalance ?? 0m);

                        // Every category variant gets its own row carrying the same product-level
                        // figures, so 3 variants and 2 products give 6 rows. For example, active
                        // variant quantities 4 and 6 plus an orphan cap of 5 show SealedUnits 15
                        // on all three rows of that product.
                        foreach (var variant in category.Variants)
                        {
                            // ExtractConditionText wraps the service's pack-unit name in brackets,
                            // so a pack unit named Box reads [Box].
                            rows.Add(new VariantMigrationPreviewRow
                            {
                                ProductId = pId,
                                ProductName = product.Name,
                                VariantValue = variant.VariantValue,
                                LooseOpenedStock = loose,
                                SealedBoxes = variantSumSealed,
                                ExtractConditionText = $"[{categoryService.GetPackUnitName(category)}]",
                                ConvertedUnits = orphanBoxesSealed,
                                SealedUnits = variantSumRetail + orphanCapsRetail
                            });
                        }
                    }
                    return TypedResults.Ok(rows);
                })
            .WithName("PreviewVariantMigration");


        // Execute transfers upon confirming wizard
        group.MapPost("/migrate-commit/{catId:guid}",
                async Task<Results<Ok, BadRequest<string>>> (
                    Guid catId,
                    [FromServices] ICategoryService categoryService,
                    [FromBody] VariantMigrationPayload payload) =>
                {
                    // Any exception from the migration, whatever its type, becomes a 400 whose
                    // body is the exception message. EnsureSuccessStatusCode on the desktop client
                    // then throws for it.
                    try
                    {
                        // Null lists in the body are replaced with empty ones, so the service is
                        // never handed null.
                        await categoryService.ExecuteVariantMigrationAsync(
                            catId,
                            payload.PhysicalExtractDistributions ?? new(),
                            payload.PhysicalCapTransfers ?? new(),
                            payload.PhysicalBoxTransfers ?? new());
                        return TypedResults.Ok();
                    }
                    catch (Exception ex)
                    {
                        return TypedResults.BadRequest(ex.Message);
                    }
                })
            .WithName("CommitVariantMigration");

        return group;
    }
}

/// <summary>
/// Request body for the commit route; each list may be missing or null in the JSON. The property
/// names match the anonymous object the desktop client posts, which is what lets the body bind.
/// </summary>
public class VariantMigrationPayload
{
    public List<ExtractDistributionRequest>? PhysicalExtractDistributions { get; set; }
    public List<TransferPlanRequest>? PhysicalCapTransfers { get; set; }
    public List<TransferPlanRequest>? PhysicalBoxTransfers { get; set; }
}
