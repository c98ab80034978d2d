/*
 * Flat row for one invoice in a sales list, carrying its payment and status enums and soft-delete
 * fields; it has no behaviour.
 */
using JalneVik.Core.Enums;

namespace JalneVik.Application.DTOs;

/// <summary>
/// One invoice as a row of a sales list.
/// </summary>
public class SalesReportDto
{
    public int InvoiceId { get; set; }
    public string InvoiceNumber { get; set; } = string.Empty;
    public int? OrderNumber { get; set; }
    public DateTime Date { get; set; }
    public string? CustomerName { get; set; }
    public decimal TotalAmount { get; set; }
    public PaymentType PaymentType { get; set; }
    public InvoiceStatus Status { get; set; }
    public bool IsDeleted { get; set; }
    /// <summary>
    /// These are nullable, so a row can carry no deletion time or reason.
    /// </summary>
    public DateTime? DeletedAt { get; set; }
    public string? DeletedReason { get; set; }
}
