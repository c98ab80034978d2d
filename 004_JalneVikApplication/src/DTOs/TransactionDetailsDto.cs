namespace JalneVik.Application.DTOs;

/// <summary>
/// One drawer movement with the party and document it belongs to, as the transaction details
/// dialog shows it.
/// </summary>
public class TransactionDetailsDto
{
    public int Id { get; set; }
    public string Type { get; set; } = string.Empty;
    public DateTime Date { get; set; }
    public decimal Amount { get; set; }
    public string? PartyName { get; set; }
    public string? PartyLabel { get; set; }
    public string? Reference { get; set; }
    public string? UserName { get; set; }
    public string? Notes { get; set; }
    public string? Description { get; set; }
    public string IconKey { get; set; } = string.Empty;
    public string TransactionType { get; set; } = string.Empty;
}
