using JalneVik.Core.Entities;

namespace JalneVik.Application.DTOs;

/// <summary>
/// One drawer movement with what it points to, as the transaction details dialog shows it.
/// </summary>
public class TransactionDetailsDto
{
    public int Id { get; set; }
    public DateTime Date { get; set; }
    public string? UserName { get; set; }
    public CashDrawerTransactionType Type { get; set; }
    public decimal Amount { get; set; }
    public string? Reason { get; set; }
    public string PaymentMethods { get; set; } = string.Empty;
    public int? RelatedEntityId { get; set; }
    public string RelatedEntityType { get; set; } = string.Empty;
}
