/*
 * Carries the input for processing a product return within a session.
 */
namespace JalneVik.Server;

internal record ProcessReturnRequest(int SessionId, int ProductId, decimal Quantity, decimal ReturnAmount, string? Reason);
