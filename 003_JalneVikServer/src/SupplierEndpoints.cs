/*
 * Registers the HTTP endpoints under /api/suppliers and forwards each call to ISupplierService,
 * then turns the service result into an HTTP response. The calls cover listing, search, paged
 * querying, lookup by id, create, update and delete. Each handler resolves the service from the
 * captured appServices provider when the request runs. None of them takes the service as a handler
 * parameter.
 */
using Microsoft.AspNetCore.Mvc;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server
{
    internal static class SupplierEndpoints
    {
        public static void Map(WebApplication app, IServiceProvider appServices)
        {
            var group = app.MapGroup("/api/suppliers");

            group.MapGet("/", async () =>
            {
                var service = appServices.GetRequiredService<ISupplierService>();
                var suppliers = await service.GetAllAsync();
                return Results.Ok(suppliers);
            });

            // A missing query string binds as null, and that null is passed through to SearchAsync
            // as is.
            group.MapGet("/search", async (string? query) =>
            {
                var service = appServices.GetRequiredService<ISupplierService>();
                var suppliers = await service.SearchAsync(query);
                return Results.Ok(suppliers);
            });

            // POST with a JSON body carries the filters and the sort list in one object. The tuple
            // is split into the paged items and their total count.
            group.MapPost("/paged", async ([FromBody] PagedSuppliersRequest r) =>
            {
                var service = appServices.GetRequiredService<ISupplierService>();
                var (items, totalCount) = await service.GetPagedSuppliersAsync(
                    r.Search, r.StatusFilter, r.DebtFilter, r.Sorts, r.Page, r.PageSize);
                // TotalCount is the service's separate count result, so the client can size paging
                // controls apart from the current page of Items.
                return Results.Ok(new PagedSuppliersResponse(items, totalCount));
            });

            // The int route constraint means a non-numeric id matches no endpoint here and never
            // reaches the service.
            group.MapGet("/{id:int}", async (int id) =>
            {
                var service = appServices.GetRequiredService<ISupplierService>();
                var supplier = await service.GetByIdAsync(id);
                // A null from GetByIdAsync becomes 404; any other result is returned with 200.
                return supplier == null ? Results.NotFound() : Results.Ok(supplier);
            });

            group.MapPost("/", async (Supplier supplier) =>
            {
                var service = appServices.GetRequiredService<ISupplierService>();
                var result = await service.CreateAsync(supplier);
                return Results.Ok(result);
            });

            group.MapPut("/", async (Supplier supplier) =>
            {
                var service = appServices.GetRequiredService<ISupplierService>();
                var result = await service.UpdateAsync(supplier);
                return Results.Ok(result);
            });

            group.MapDelete("/{id:int}", async (int id) =>
            {
                var service = appServices.GetRequiredService<ISupplierService>();
                await service.DeleteAsync(id);
                // Returns 200 with no body once DeleteAsync completes.
                return Results.Ok();
            });
        }
    }

    /// <summary>
    /// The fields are passed positionally to GetPagedSuppliersAsync in this order, so reordering
    /// them changes which argument gets which value.
    /// </summary>
    internal record PagedSuppliersRequest(
        string? Search,
        string? StatusFilter,
        string? DebtFilter,
        List<(string PropertyName, bool Descending)> Sorts,
        int Page,
        int PageSize);

    internal record PagedSuppliersResponse(
        IEnumerable<Supplier> Items,
        int TotalCount);
}
