/*
 * Records that carry the JSON bodies for processing an invoice, returning an item, exchanging an
 * item and undoing a return. Each nullable session id may be omitted.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal record ProcessInvoiceRequest(Invoice Invoice, int? SessionId);

internal record ReturnItemRequest(
    decimal Quantity,
    bool Restock,
    string? Reason,
    int? CashDrawerSessionId);

internal record ExchangeItemRequest(
    int NewVariantId,
    decimal Quantity,
    int? CashDrawerSessionId);

internal record UndoReturnRequest(int? CashDrawerSessionId);
