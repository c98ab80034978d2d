using JalneVik.Core.Enums;

namespace JalneVik.Application.DTOs;

/// <summary>
/// Filters, sort and page of the purchase order list.
/// </summary>
public class PurchaseOrderListQuery
{
    public int? SupplierId { get; set; }
    public PurchaseOrderStatus? Status { get; set; }
    public string? SearchText { get; set; }
    public DateTime? From { get; set; }
    public DateTime? To { get; set; }
    public string? SortBy { get; set; }
    public bool SortDescending { get; set; } = true;
    public int PageNumber { get; set; } = 1;
    public int PageSize { get; set; } = 20;

    /// <summary>
    /// Brings the page and size into range and the sort key to lower case.
    /// </summary>
    public void Normalize()
    {
        if (PageNumber < 1) PageNumber = 1;
        if (PageSize < 1) PageSize = 20;
        SortBy = SortBy?.Trim().ToLowerInvariant();
    }
}
