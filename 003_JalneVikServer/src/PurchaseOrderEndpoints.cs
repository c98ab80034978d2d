/*
 * Exposes purchase-order operations under /api/purchase-orders, each handler resolving
 * IPurchaseOrderService from the supplied provider per request and returning 200 OK, or 404 when a
 * single order is not found. Create and void take the acting user from Caller.Id rather than from
 * the body. Receive unpacks a ReceiveOrderRequest into the service's positional arguments. The
 * records at the end define the JSON bodies for the receive and void routes.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Server;

internal static class PurchaseOrderEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var g = app.MapGroup("/api/purchase-orders");

        g.MapGet("/", async () =>
        {
            var orders = await appServices.GetRequiredService<IPurchaseOrderService>().GetAllAsync();
            return Results.Ok(orders);
        });

        // Paged list.
        g.MapPost("/query", async (PurchaseOrderListQuery query) =>
        {
            // The query object is bound from the JSON body and passed whole to QueryAsync, which
            // returns a page rather than every order.
            var page = await appServices.GetRequiredService<IPurchaseOrderService>().QueryAsync(query);
            return Results.Ok(page);
        });

        g.MapGet("/pending", async () =>
        {
            var orders = await appServices.GetRequiredService<IPurchaseOrderService>().GetPendingAsync();
            return Results.Ok(orders);
        });

        // The :int constraint keeps this id route distinct from literal paths such as /pending.
        g.MapGet("/{id:int}", async (int id) =>
        {
            var order = await appServices.GetRequiredService<IPurchaseOrderService>().GetByIdAsync(id);
            return order is null ? Results.NotFound() : Results.Ok(order);
        });

        g.MapPost("/", async (PurchaseOrder order) =>
        {
            // The recorded-by user is the caller, not the request body.
            order.UserId = Caller.Id(appServices);
            var created = await appServices.GetRequiredService<IPurchaseOrderService>().CreateAsync(order);
            return Results.Ok(created);
        });

        g.MapPut("/", async (PurchaseOrder order) =>
        {
            // Unlike create, the update passes on whatever UserId the body carries.
            var updated = await appServices.GetRequiredService<IPurchaseOrderService>().UpdateAsync(order);
            return Results.Ok(updated);
        });

        g.MapDelete("/{id:int}", async (int id) =>
        {
            await appServices.GetRequiredService<IPurchaseOrderService>().DeleteAsync(id);
            return Results.Ok();
        });

        g.MapPost("/{id:int}/receive", async (int id, ReceiveOrderRequest r) =>
        {
            // UpdatedItems is keyed by int, and each value carries quantity, cost price, optional
            // variant id, manual serial number and freight cost. It and Expenses may be null, and
            // both are passed through unchanged.
            await appServices.GetRequiredService<IPurchaseOrderService>().ReceiveOrderAsync(
                id, r.PaidAmount, r.UpdatedItems,
                r.CashDrawerSessionId, r.PaymentMethod, r.AffectsCashDrawer, r.Expenses);
            return Results.Ok();
        });

        g.MapPost("/{id:int}/void", async (int id, VoidPurchaseOrderRequest r) =>
        {
            // The voiding user is the caller.
            await appServices.GetRequiredService<IPurchaseOrderService>().VoidOrderAsync(id, Caller.Id(appServices), r.Reason);
            return Results.Ok();
        });

        g.MapGet("/unpaid-by-supplier/{supplierId:int}", async (int supplierId) =>
        {
            var orders = await appServices.GetRequiredService<IPurchaseOrderService>().GetUnpaidBySupplierIdAsync(supplierId);
            return Results.Ok(orders);
        });
    }
}

/// <summary>Request bodies for purchase-order endpoints.</summary>
internal record ReceiveOrderRequest(
    decimal? PaidAmount,
    Dictionary<int, (decimal Quantity, decimal CostPrice, int? ProductVariantId, string? SerialNumberManual, decimal FreightCost)>? UpdatedItems,
    int? CashDrawerSessionId,
    PaymentMethod PaymentMethod,
    bool AffectsCashDrawer,
    List<PurchaseOrderExpense>? Expenses);

/// <summary>
/// Only Reason is read by the void route; the acting user comes from the caller.
/// </summary>
internal record VoidPurchaseOrderRequest(int UserId, string? Reason);
