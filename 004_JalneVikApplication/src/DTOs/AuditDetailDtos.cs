namespace JalneVik.Application.DTOs;

/// <summary>
/// The state of a user, product, customer or supplier record as the audit details show it
/// (members as AuditLogDetailsViewModel reads and writes them).
/// </summary>
public class EntitySnapshotDto
{
    public string? Name { get; set; }
    public string? Username { get; set; }
    public string? Phone { get; set; }
    public string? Address { get; set; }
    public string? JobTitle { get; set; }
    public string? Barcode { get; set; }
    public decimal RetailPrice { get; set; }
    public decimal WholesalePrice { get; set; }
    public decimal TotalDebt { get; set; }
    public bool IsAdmin { get; set; }
    public bool IsActive { get; set; }
}

// The audit details read these from a log's values and only test them for null; the control that
// would show their members (PaymentReceiptControl) is not built. StockAdjustmentDto, shown by
// StockAdjustmentDetailsControl, is in StockAdjustmentDto.cs.
public class PaymentReceiptDto { }
public class PromotionAuditDetailDto { }
