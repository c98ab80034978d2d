using System;
using System.Collections.Generic;

namespace JalneVik.Core.Entities;

/// <summary>
/// A work order of a service shop: its lines (services and parts), payments (deposits and
/// refunds), status history and the values of its asset type's fields. Total is the sum of the
/// lines plus Adjustment.
/// </summary>
public class ServiceOrder
{
    public int Id { get; set; }
    public long OrderNumber { get; set; }
    public int? CustomerId { get; set; }
    public int? WorkerId { get; set; }
    public int StatusId { get; set; }
    public int? AssetTypeId { get; set; }
    /// <summary>Snapshot of the asset type's name, kept when the type is renamed or deleted.</summary>
    public string? AssetTypeName { get; set; }
    public string? Notes { get; set; }
    public decimal Total { get; set; }
    public decimal Adjustment { get; set; }
    /// <summary>The order this one reworks, if any.</summary>
    public int? ReworkOfOrderId { get; set; }
    /// <summary>Raised on every save; an edit made against an older version is refused.</summary>
    public int EditVersion { get; set; }
    public DateTime? StockDeductedAt { get; set; }
    public int? InvoiceId { get; set; }
    public int? CreatedByUserId { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? UpdatedAt { get; set; }
    public DateTime? ClosedAt { get; set; }

    // Navigation
    public Customer? Customer { get; set; }
    public ServiceOrderStatus? Status { get; set; }
    public ICollection<ServiceOrderLine> Lines { get; set; } = new List<ServiceOrderLine>();
    public ICollection<ServiceOrderPayment> Payments { get; set; } = new List<ServiceOrderPayment>();
    public ICollection<ServiceOrderHistory> History { get; set; } = new List<ServiceOrderHistory>();
    public ICollection<ServiceOrderAssetValue> AssetValues { get; set; } = new List<ServiceOrderAssetValue>();
}
