/*
 * Data shapes for service orders: list rows, stock availability, a request to finish an order, a
 * printable receipt with its fields and lines, report totals with per-service, per-part and
 * per-status rows, and sold-product summaries with per-unit quantities. Most members are plain
 * settable properties. A few values are computed on each read from other properties instead of
 * being stored: DailyNumber, Remaining and both Profit members. Collection properties start as
 * empty lists, so they are never null unless a caller assigns null.
 */
using JalneVik.Core.Enums;

namespace JalneVik.Application.DTOs;

public class ServiceOrderListItemDto
{
    public int Id { get; set; }
    public long OrderNumber { get; set; }
    public string CustomerName { get; set; }
    public string? CustomerPhone { get; set; }
    public string AssetTypeName { get; set; }
    public string AssetSummary { get; set; } = string.Empty;
    public int StatusId { get; set; }
    public string StatusName { get; set; } = string.Empty;
    /// <summary>
    /// Default color string used when no status color is assigned.
    /// </summary>
    public string StatusColor { get; set; } = "#6b7280";
    public bool IsClosed { get; set; }
    public bool IsRework { get; set; }
    public int WaitingDays { get; set; }
    public bool IsOverdue { get; set; }
    public string? WorkerName { get; set; }
    public decimal Total { get; set; }
    public DateTime CreatedAt { get; set; }
}

public class ServiceStockDto
{
    public int ProductId { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool TrackStock { get; set; }
    public decimal Available { get; set; }
}

public class FinishOrderRequest
{
    public int OrderId { get; set; }
    public int StatusId { get; set; }
    /// <summary>
    /// Defaults to true, so a request that never sets this flag carries true.
    /// </summary>
    public bool CreateInvoice { get; set; } = true;
    public decimal PaidNow { get; set; }
    public decimal DiscountAmount { get; set; }
    public DiscountScope DiscountScope { get; set; }
    public string? Note { get; set; }
}

public class ServiceOrderReceiptDto
{
    public long OrderNumber { get; set; }
    /// <summary>
    /// Yields the last three digits only when OrderNumber is at least 10000000000 (eleven or more
    /// digits), otherwise null; for example 12345678042 % 1000 gives 42.
    /// </summary>
    public int? DailyNumber => OrderNumber >= 10000000000L
        ? (int)(OrderNumber % 1000L)
        : null;
    public DateTime CreatedAt { get; set; }
    public string CustomerName { get; set; }
    public string? CustomerPhone { get; set; }
    public string? WorkerName { get; set; }
    public string AssetTypeName { get; set; }
    public List<ServiceOrderReceiptField> AssetFields { get; set; } = new();
    public List<ServiceOrderReceiptLine> Lines { get; set; } = new();
    public decimal Total { get; set; }
    public decimal Adjustment { get; set; }
    public decimal Paid { get; set; }
    /// <summary>
    /// Rounds Total minus Paid to two decimals and clamps at zero, so overpayment never shows as
    /// negative; Total 100 and Paid 120.5 give 0. It reads Total and Paid, not FinalTotal,
    /// PaidTotal or Unpaid, which are set separately.
    /// </summary>
    public decimal Remaining => Math.Max(0m, Math.Round(Total - Paid, 2));
    public string? Notes { get; set; }
    public string? CashierName { get; set; }
    public bool IsDelivered { get; set; }
    public string? InvoiceNumber { get; set; }
    public decimal Discount { get; set; }
    public decimal FinalTotal { get; set; }
    public decimal PaidTotal { get; set; }
    public decimal Unpaid { get; set; }
}

public class ServiceOrderReceiptField
{
    public string Name { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
}

public class ServiceOrderReceiptLine
{
    public string Name { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal Total { get; set; }
}

public class ServiceReportDto
{
    public int OrdersCreated { get; set; }
    public int OrdersDelivered { get; set; }
    public int OrdersClosedWithoutInvoice { get; set; }
    public int OrdersPending { get; set; }
    public decimal Revenue { get; set; }
    public decimal ResourceCost { get; set; }
    /// <summary>
    /// Computed on each read and can be negative when ResourceCost exceeds Revenue.
    /// </summary>
    public decimal Profit => Revenue - ResourceCost;
    public decimal Commission { get; set; }
    public decimal UnpaidOnAccount { get; set; }
    public decimal DepositsHeld { get; set; }
    /// <summary>
    /// ByService and ByPart use the same row shape.
    /// </summary>
    public List<ServiceReportServiceRow> ByService { get; set; } = new();
    public List<ServiceReportServiceRow> ByPart { get; set; } = new();
    public List<ServiceReportStatusRow> OpenByStatus { get; set; } = new();
}

public class ServiceReportServiceRow
{
    public string Name { get; set; } = string.Empty;
    public int Orders { get; set; }
    public decimal Quantity { get; set; }
    public decimal Revenue { get; set; }
}

public class ServiceReportStatusRow
{
    public string StatusName { get; set; } = string.Empty;
    public string Color { get; set; } = "#6b7280";
    public int Orders { get; set; }
    public decimal Value { get; set; }
}

public class SoldProductDto
{
    public int ProductId { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Declared nullable yet starts as an empty string, so it is null only if assigned null.
    /// </summary>
    public string? CategoryName { get; set; } = string.Empty;
    public string BaseUnitName { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
    public List<SoldUnitDto> Units { get; set; } = new();
    public decimal Revenue { get; set; }
    public decimal Cost { get; set; }
    /// <summary>
    /// Computed on each read, so it follows any later change to Revenue or Cost.
    /// </summary>
    public decimal Profit => Revenue - Cost;
}

public class SoldUnitDto
{
    public string UnitName { get; set; } = string.Empty;
    /// <summary>
    /// Starts at 1 so a unit whose factor is never set keeps that value.
    /// </summary>
    public decimal ConversionFactor { get; set; } = 1m;
    public decimal Quantity { get; set; }
}
