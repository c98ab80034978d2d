/*
 * Captures one POS action for diagnosis: the product, quantity, unit price, item total, subtotal,
 * grand total, free-form details and a raw JSON snapshot, stamped in local time.
 */
using System;

namespace JalneVik.Core.Entities;

public class PosDiagnosticLog
{
    public int Id { get; set; }
    public DateTime Timestamp { get; set; } = DateTime.Now;
    public string Action { get; set; } = string.Empty;
    public string ProductName { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal ItemTotal { get; set; }
    public decimal SubTotal { get; set; }
    public decimal GrandTotal { get; set; }
    public string Details { get; set; } = string.Empty;
    public string RawJson { get; set; } = string.Empty;
}
