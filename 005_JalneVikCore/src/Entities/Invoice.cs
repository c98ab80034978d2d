using System;
using System.Collections.Generic;
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

/// <summary>
/// One sale. Total is after discounts and charges; ReturnedAmount and PaidAmount are kept by the
/// return and debt code, so an on-account invoice still owes Total - ReturnedAmount - PaidAmount.
/// </summary>
public class Invoice
{
    public int Id { get; set; }
    public string InvoiceNumber { get; set; } = string.Empty;
    /// <summary>Daily order number shown to the kitchen and the customer (restaurant).</summary>
    public int? OrderNumber { get; set; }
    public DateTime Date { get; set; } = DateTime.Now;
    public int? CustomerId { get; set; }
    public int UserId { get; set; }

    public decimal SubTotal { get; set; }
    public decimal DiscountAmount { get; set; }
    public decimal DiscountPercentage { get; set; }
    public DiscountType DiscountType { get; set; }
    public decimal LoyaltyDiscount { get; set; }
    public decimal ExtraChargeAmount { get; set; }
    public string? ExtraChargeLabel { get; set; }
    public decimal ExtraChargeProfit { get; set; }
    public int? ExtraChargeTypeId { get; set; }
    public decimal Total { get; set; }
    public decimal PaidAmount { get; set; }
    public decimal ReturnedAmount { get; set; }

    public PaymentType PaymentType { get; set; }
    public PaymentMethod PaymentMethod { get; set; }
    public bool IsPaid { get; set; }
    public InvoiceStatus Status { get; set; }
    public bool AffectsCashDrawer { get; set; } = true;

    public string? OrderType { get; set; }
    public string? TableName { get; set; }
    public int? ServiceOrderId { get; set; }
    public string? Notes { get; set; }

    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public bool IsDeleted { get; set; }
    public DateTime? DeletedAt { get; set; }
    public string? DeletedReason { get; set; }

    // Navigation
    public Customer? Customer { get; set; }
    public User User { get; set; } = null!;
    public ICollection<InvoiceItem> Items { get; set; } = new List<InvoiceItem>();
    public ICollection<InvoiceCharge> Charges { get; set; } = new List<InvoiceCharge>();

    /// <summary>Not stored: the sale less the charge, plus the charge's profit, less the items' cost (as the reports count it).</summary>
    public decimal Profit => Total - ExtraChargeAmount + ExtraChargeProfit - Items.Sum(i => i.CostPrice * i.Quantity);
}
