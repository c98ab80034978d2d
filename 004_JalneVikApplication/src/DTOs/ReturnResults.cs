using JalneVik.Core.Entities;

namespace JalneVik.Application.DTOs;

/// <summary>
/// How much of a sold line can still be returned, and at what unit price.
/// </summary>
public class ReturnableInfo
{
    public int InvoiceItemId { get; set; }
    public decimal ReturnableQuantity { get; set; }
    public decimal UnitPrice { get; set; }
}

/// <summary>
/// Outcome of returning (part of) a sold line.
/// </summary>
public class ReturnItemResult
{
    public bool Success { get; set; }
    public string? ErrorMessage { get; set; }
    public Invoice? ReturnInvoice { get; set; }
    public decimal RefundAmount { get; set; }
    public int InvoiceId { get; set; }
    public bool StockRestocked { get; set; }
}

/// <summary>
/// Outcome of exchanging a sold line for another variant.
/// </summary>
public class ExchangeItemResult
{
    public ReturnItemResult? OriginalItemReturned { get; set; }
    public int InvoiceId { get; set; }
    public decimal NewStockPrice { get; set; }
    public string NewBaseUnitName { get; set; } = string.Empty;
    public decimal NewStockUnitFactor { get; set; }
    public string NewStockUnitName { get; set; } = string.Empty;
    public decimal QuantityChange { get; set; }
}
