namespace JalneVik.Application.DTOs;

/// <summary>
/// One stock adjustment as InventoryService writes it into the audit entry's new values, read
/// back by the audit details (StockAdjustmentDetailsControl).
/// </summary>
public class StockAdjustmentDto
{
    public string? Product { get; set; }
    public string? Target { get; set; }
    public string? MovementType { get; set; }
    public double Quantity { get; set; }
    public decimal BalanceBefore { get; set; }
    public decimal BalanceAfter { get; set; }
    public string? Reason { get; set; }
    public DateTime Date { get; set; }
}
