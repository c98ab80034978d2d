using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

/// <summary>
/// Minimal-API endpoints for cash-drawer sessions, mapped as a group under
/// /api/cash-drawer. Every endpoint body is a pass-through to
/// <see cref="ICashDrawerService"/>, resolved from the application's
/// service provider on each call.
/// </summary>
internal static class CashDrawerEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var g = app.MapGroup("/api/cash-drawer");

        g.MapPost("/start-session", async (StartSessionRequest r) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var session = await service.StartSessionAsync(r.OpeningBalance, r.UserId, r.Notes);
            return Results.Ok(session);
        });

        g.MapPost("/end-session", async (EndSessionRequest r) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            await service.EndSessionAsync(r.SessionId, r.ActualBalance, r.Notes);
            return Results.Ok();
        });

        // Only manual cash-in/cash-out is accepted here, so every optional
        // link of the service's signature is passed as null.
        g.MapPost("/record-transaction", async (RecordTransactionRequest r) =>
        {
            if (r.Type != CashDrawerTransactionType.CashIn &&
                r.Type != CashDrawerTransactionType.CashOut)
                throw new ArgumentException("Only manual cash-in/cash-out transactions may be recorded directly; other transaction types are created automatically by their real originating action.");
            if (r.Amount <= 0) throw new ArgumentException("Amount must be greater than zero.");
            var service = appServices.GetRequiredService<ICashDrawerService>();
            await service.RecordTransactionAsync(
                r.SessionId, r.Amount, r.Type, r.Reason,
                null, null, null, null, null);
            return Results.Ok();
        });

        g.MapGet("/current-session/{userId:int}", async (int userId) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var session = await service.GetCurrentSessionAsync(userId);
            return session is null ? Results.NotFound() : Results.Ok(session);
        });

        // Cheap existence check only.
        g.MapGet("/has-open-session/{userId:int}", async (int userId) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var hasOpen = await service.HasOpenSessionAsync(userId);
            return Results.Ok(hasOpen);
        });

        g.MapGet("/{sessionId:int}/summary", async (int sessionId) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var summary = await service.GetSessionSummaryAsync(sessionId);
            return Results.Ok(summary);
        });

        g.MapGet("/{sessionId:int}/details", async (int sessionId) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var details = await service.GetSessionDetailsAsync(sessionId);
            return Results.Ok(details);
        });

        g.MapGet("/history", async (int? userId) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var history = await service.GetSessionHistoryAsync(userId);
            return Results.Ok(history);
        });

        g.MapPost("/process-return", async (ProcessReturnRequest r) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            await service.ProcessReturnAsync(r.SessionId, r.ProductId, r.Quantity, r.ReturnAmount, r.Reason);
            return Results.Ok();
        });

        g.MapGet("/transaction-details/{id:int}", async (int id, string type) =>
        {
            var service = appServices.GetRequiredService<ICashDrawerService>();
            var details = await service.GetTransactionDetailsAsync(id, type);
            return details is null ? Results.NotFound() : Results.Ok(details);
        });
    }
}

// Request bodies.

/// <summary>Body for POST /api/cash-drawer/start-session.</summary>
file record StartSessionRequest(decimal OpeningBalance, int UserId, string? Notes);

/// <summary>Body for POST /api/cash-drawer/end-session.</summary>
file record EndSessionRequest(int SessionId, decimal ActualBalance, string? Notes);

/// <summary>
/// Body for POST /api/cash-drawer/record-transaction. Every optional link
/// defaults to null.
/// </summary>
file record RecordTransactionRequest(
    int SessionId,
    decimal Amount,
    CashDrawerTransactionType Type,
    string? Reason,
    int? PurchaseOrderId = null,
    int? SupplierPaymentId = null,
    int? InvoiceId = null,
    int? DebtPaymentId = null,
    int? InvoiceReturnId = null);
