/*
 * Carries one debt payment row: payer name, amount, date and optional notes.
 */
using System;

namespace JalneVik.Application.DTOs;

public class DebtPaymentDto
{
    public int Id { get; set; }
    public string CustomerName { get; set; } = string.Empty;
    public decimal Amount { get; set; }
    public DateTime Date { get; set; }
    public string? Notes { get; set; }
}
