/*
 * Exposes supplier CRUD, search and paging over HTTP under /api/suppliers as minimal API
 * endpoints. Each handler fetches ISupplierService from the provider given to Map when the request
 * runs, calls one service method and wraps the result in a response. Data goes from the route,
 * query string or JSON body straight to the service, with no extra checks here.
 */
using System.Text.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class SupplierEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/suppliers");
        group.MapGet("/", async () =>
        {
            var supplierService = appServices.GetRequiredService<ISupplierService>();
            var suppliers = await supplierService.GetAllAsync();
            return Results.Ok(suppliers);
        });

        // The string parameter is bound from the query string, so a request looks like
        // /api/suppliers/search?query=abc.
        group.MapGet("/search", async (string query) =>
        {
            var supplierService = appServices.GetRequiredService<ISupplierService>();
            var suppliers = await supplierService.SearchAsync(query);
            return Results.Ok(suppliers);
        });

        // POST is used so the filters and sort list come in a JSON body; the service returns one
        // page of suppliers together with the total count of matches.
        group.MapPost("/paged", async (PagedSuppliersRequest r) =>
        {
            var supplierService = appServices.GetRequiredService<ISupplierService>();
            var (suppliers, totalCount) = await supplierService.GetPagedSuppliersAsync(
                r.Search,
                r.StatusFilter,
                r.DebtFilter,
                r.Sorts,
                r.Page,
                r.PageSize);

            return Results.Ok(new PagedSuppliersResponse(suppliers, totalCount));
        });

        // The int route constraint means /api/suppliers/abc never matches here; a valid id the
        // service can't find gets a 404.
        group.MapGet("/{id:int}", async (int id) =>
        {
            var supplierService = appServices.GetRequiredService<ISupplierService>();
            var supplier = await supplierService.GetByIdAsync(id);
            return supplier is null ? Results.NotFound() : Results.Ok(supplier);
        });

        group.MapPost("/", async (Supplier supplier) =>
        {
            var supplierService = appServices.GetRequiredService<ISupplierService>();
            var created = await supplierService.CreateAsync(supplier);
            return Results.Ok(created);
        });

        group.MapPut("/", async (Supplier supplier) =>
        {
            var supplierService = appServices.GetRequiredService<ISupplierService>();
            var updated = await supplierService.UpdateAsync(supplier);
            return Results.Ok(updated);
        });

        // Returns 200 with an empty body once DeleteAsync completes.
        group.MapDelete("/{id:int}", async (int id) =>
        {
            var supplierService = appServices.GetRequiredService<ISupplierService>();
            await supplierService.DeleteAsync(id);
            return Results.Ok();
        });
    }
}

/// <summary>
/// Each Sorts entry pairs a field name with a descending flag.
/// </summary>
internal record PagedSuppliersRequest(string? Search, string? StatusFilter, string? DebtFilter, List<(string Field, bool Desc)>? Sorts, int Page, int PageSize);
internal record PagedSuppliersResponse(IEnumerable<Supplier> Items, int TotalCount);
