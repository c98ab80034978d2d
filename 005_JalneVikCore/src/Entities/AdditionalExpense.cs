using System;

namespace JalneVik.Core.Entities;

/// <summary>
/// A shop expense. CategoryName is a snapshot of the category's name.
/// </summary>
public class AdditionalExpense
{
    public int Id { get; set; }
    public decimal Amount { get; set; }
    public DateTime Date { get; set; } = DateTime.UtcNow;
    public int? CategoryId { get; set; }
    public string CategoryName { get; set; } = string.Empty;
    public string? Notes { get; set; }
    public int? UserId { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    // Navigation
    public User? User { get; set; }
    public ExpenseCategory? Category { get; set; }
}
