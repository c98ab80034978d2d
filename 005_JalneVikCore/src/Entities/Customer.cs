/*
 * A customer record holding contact details, the running debt balance and fiscal identifiers, with
 * the invoices, debt payments and manual adjustments that feed that balance.
 */
using System;
using System.Collections.Generic;
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

/// <summary>
/// TotalDebt is the balance the customer ledger keeps; a negative value means the customer is in
/// credit.
/// </summary>
public class Customer
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? Address { get; set; }
    public string? PostalCode { get; set; }
    public Gender? Gender { get; set; }
    public decimal TotalDebt { get; set; }
    public bool IsActive { get; set; } = true;

    // Fiscal identifiers
    public string? Rc { get; set; }
    /// <summary>
    /// Each fiscal identifier is optional text.
    /// </summary>
    public string? Nif { get; set; }
    public string? Nis { get; set; }
    public string? Art { get; set; }
    public string? Activity { get; set; }

    /// <summary>
    /// CreatedAt defaults to UTC now, while Invoice.Date defaults to local time, so comparisons
    /// between them must convert one side.
    /// </summary>
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? UpdatedAt { get; set; }

    // Navigation
    public ICollection<Invoice> Invoices { get; set; } = new List<Invoice>();
    /// <summary>
    /// These are the lines the customer ledger settles against TotalDebt.
    /// </summary>
    public ICollection<DebtPayment> DebtPayments { get; set; } = new List<DebtPayment>();
    public ICollection<DebtAdjustment> DebtAdjustments { get; set; } = new List<DebtAdjustment>();
}
