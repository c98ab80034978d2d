/*
 * Carries one customer's debt row; IsGoodDebt starts true and LastPaymentDate stays null when
 * unset.
 */
using System;

namespace JalneVik.Application.Interfaces;

public class CustomerDebtDto
{
    public int CustomerId { get; set; }
    public string Name { get; set; } = string.Empty;
    public decimal DebtAmount { get; set; }
    public DateTime? LastPaymentDate { get; set; }
    public bool IsGoodDebt { get; set; } = true;
}
