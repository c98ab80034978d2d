/*
 * Registers the service-order HTTP API under /api/service-orders, with read routes for lists,
 * stock, single orders, lookup by number and receipts, and write routes for saving, deposits,
 * refunds, finishing, rework and status changes. Each handler resolves IServiceOrderService from
 * the provider given to Map at call time and returns the service's result as 200. Read routes turn
 * a null result into 404. Write routes also pass Caller.Id and Caller.Name, read from that same
 * provider, so the service learns who acted. The records at the end shape the JSON bodies these
 * routes bind.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using Microsoft.AspNetCore.Http.HttpResults;

namespace JalneVik.Server;

internal static class ServiceOrderEndpoints
{
    /// <summary>
    /// Handlers capture appServices and resolve from it on every request rather than taking
    /// services as handler parameters.
    /// </summary>
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/service-orders");

        // filter is nullable, so a POST with no body binds null and the service decides what an
        // unfiltered list means.
        group.MapPost("/list", async (ServiceOrderFilter? filter) =>
            Results.Ok(await appServices.GetRequiredService<IServiceOrderService>().GetOrdersAsync(filter)));

        group.MapPost("/stock", async (StockRequest r) =>
            Results.Ok(await appServices.GetRequiredService<IServiceOrderService>().GetStockAsync(r.ProductIds, r.OrderId)));

        // The int constraint stops non-numeric ids from matching this route, so they never reach
        // the service.
        group.MapGet("/{id:int}", async (int id) =>
        {
            var order = await appServices.GetRequiredService<IServiceOrderService>().GetOrderAsync(id);
            return order is null ? Results.NotFound() : Results.Ok(order);
        });

        // Looks up by the long order number instead of the int key, with the same 404 when nothing
        // matches.
        group.MapGet("/by-number/{number:long}", async (long number) =>
        {
            var order = await appServices.GetRequiredService<IServiceOrderService>().GetOrderByNumberAsync(number);
            return order is null ? Results.NotFound() : Results.Ok(order);
        });

        group.MapGet("/{id:int}/receipt", async (int id) =>
        {
            var receipt = await appServices.GetRequiredService<IServiceOrderService>().GetReceiptAsync(id);
            return receipt is null ? Results.NotFound() : Results.Ok(receipt);
        });

        group.MapPost("/", async (SaveOrderRequest request) =>
        {
            // The whole ServiceOrder from the body goes to the service together with the optional
            // change note.
            var saved = await appServices.GetRequiredService<IServiceOrderService>().SaveOrderAsync(
                request.Order, Caller.Id(appServices), Caller.Name(appServices), request.ChangeNote);
            return Results.Ok(saved);
        });

        group.MapPost("/{id:int}/deposit", async (int id, DepositRequest r) =>
        {
            var saved = await appServices.GetRequiredService<IServiceOrderService>().AddDepositAsync(
                id, r.Amount, r.Note, Caller.Id(appServices), Caller.Name(appServices));
            return Results.Ok(saved);
        });

        group.MapPost("/{id:int}/refund-deposits", async (int id, RefundRequest r) =>
        {
            var saved = await appServices.GetRequiredService<IServiceOrderService>().RefundDepositsAsync(
                id, r.Note, Caller.Id(appServices), Caller.Name(appServices));
            return Results.Ok(saved);
        });

        group.MapPost("/finish", async (FinishRequest r) =>
        {
            var saved = await appServices.GetRequiredService<IServiceOrderService>().FinishOrderAsync(
                r.Request, Caller.Id(appServices), Caller.Name(appServices));
            return Results.Ok(saved);
        });

        // Reuses RefundRequest because rework takes only an optional note.
        group.MapPost("/{id:int}/rework", async (int id, RefundRequest r) =>
        {
            var saved = await appServices.GetRequiredService<IServiceOrderService>().CreateReworkAsync(
                id, r.Note, Caller.Id(appServices), Caller.Name(appServices));
            return Results.Ok(saved);
        });

        group.MapPost("/{id:int}/status", async (int id, ChangeStatusRequest request) =>
        {
            var saved = await appServices.GetRequiredService<IServiceOrderService>().ChangeStatusAsync(
                id, request.StatusId, request.Note, Caller.Id(appServices), Caller.Name(appServices));
            return Results.Ok(saved);
        });
    }

    public sealed record StockRequest(List<int> ProductIds, int OrderId);
    public sealed record ChangeStatusRequest(int StatusId, string? Note);
    /// <summary>
    /// ChangeNote defaults to null, so clients may leave it out of the body.
    /// </summary>
    public sealed record SaveOrderRequest(ServiceOrder Order, string? ChangeNote = null);
    public sealed record DepositRequest(decimal Amount, string? Note);
    public sealed record RefundRequest(string? Note);
    /// <summary>
    /// Wraps FinishOrderRequest, so the JSON body nests it under a request property.
    /// </summary>
    public sealed record FinishRequest(FinishOrderRequest Request);
}
