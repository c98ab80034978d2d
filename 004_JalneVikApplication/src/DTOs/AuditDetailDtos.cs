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

/// <summary>
/// A customer's or supplier's payment as the audit log stores it (DebtService and
/// SupplierDebtService write these members); PaymentReceiptControl shows it.
/// </summary>
public class PaymentReceiptDto
{
    public string? Customer { get; set; }
    public string? Supplier { get; set; }
    public decimal Amount { get; set; }
    public decimal NewBalance { get; set; }
    public string? Notes { get; set; }
    public DateTime Date { get; set; }
}

// The audit details read this from a log's values and only test it for null. StockAdjustmentDto,
// shown by StockAdjustmentDetailsControl, is in StockAdjustmentDto.cs.
public class PromotionAuditDetailDto { }
