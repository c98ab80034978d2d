/*
 * Exposes purchase orders under /api/purchase-orders over IPurchaseOrderService. The routes list
 * all or pending orders, read one, create, update and delete, receive goods with payment and
 * expense details, void, and list a supplier's unpaid orders. Handlers resolve the service from
 * the provider passed to Map and pass request data through unchanged. Only void adds an acting
 * user, taken from Caller.Id, and only the by-id read maps null to 404.
 */
using Microsoft.AspNetCore.Http;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Server;

internal static class PurchaseOrderEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/purchase-orders");

        group.MapGet("/", async () =>
        {
            var svc = appServices.GetRequiredService<IPurchaseOrderService>();
            var orders = await svc.GetAllAsync();
            return Results.Ok(orders);
        });

        group.MapGet("/pending", async () =>
        {
            var svc = appServices.GetRequiredService<IPurchaseOrderService>();
            var orders = await svc.GetPendingAsync();
            return Results.Ok(orders);
        });

        group.MapGet("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IPurchaseOrderService>();
            var order = await svc.GetByIdAsync(id);
            return order == null ? Results.NotFound() : Results.Ok(order);
        });

        group.MapPost("/", async (PurchaseOrder order) =>
        {
            var svc = appServices.GetRequiredService<IPurchaseOrderService>();
            var created = await svc.CreateAsync(order);
            return Results.Ok(created);
        });

        group.MapPut("/", async (PurchaseOrder order) =>
        {
            var svc = appServices.GetRequiredService<IPurchaseOrderService>();
            var updated = await svc.UpdateAsync(order);
            return Results.Ok(updated);
        });

        // Any result of DeleteAsync is not used, so success is an empty 200 and a failure shows up
        // only as an exception.
        group.MapDelete("/{id:int}", async (int id) =>
        {
            var svc = appServices.GetRequiredService<IPurchaseOrderService>();
            await svc.DeleteAsync(id);
            return Results.Ok();
        });

        // Every receive detail comes from the body and is forwarded as is. No acting user is
        // passed to ReceiveOrderAsync, unlike the void route.
        group.MapPost("/{id:int}/receive", async (int id, ReceiveOrderRequest r) =>
        {
            var svc = appServices.GetRequiredService<IPurchaseOrderService>();
            await svc.ReceiveOrderAsync(id, r.PaidAmount, r.UpdatedItems,
                r.CashDrawerSessionId, r.PaymentMethod, r.AffectsCashDrawer, r.Expenses);
            return Results.Ok();
        });

        group.MapPost("/{id:int}/void", async (int id, VoidPurchaseOrderRequest r) =>
        {
            var svc = appServices.GetRequiredService<IPurchaseOrderService>();
            // The user passed to VoidOrderAsync is Caller.Id.
            await svc.VoidOrderAsync(id, Caller.Id(appServices), r.Reason);
            return Results.Ok();
        });

        group.MapGet("/unpaid-by-supplier/{supplierId:int}", async (int supplierId) =>
        {
            var svc = appServices.GetRequiredService<IPurchaseOrderService>();
            var orders = await svc.GetUnpaidBySupplierIdAsync(supplierId);
            return Results.Ok(orders);
        });
    }
}

/// <summary>
/// PaidAmount, UpdatedItems and CashDrawerSessionId may be null. UpdatedItems maps an int key to
/// the received quantity, new cost, sell mode, expiry date and sell price of one line.
/// </summary>
internal record ReceiveOrderRequest(
    decimal? PaidAmount,
    Dictionary<int, (decimal ReceivedQty, decimal NewCost, int? NewSellMode, string? NewExpiryDate, decimal NewSellPrice)>? UpdatedItems,
    int? CashDrawerSessionId,
    PaymentMethod PaymentMethod,
    bool AffectsCashDrawer,
    List<PurchaseOrderExpense> Expenses);

internal record VoidPurchaseOrderRequest(int UserId, string Reason);
