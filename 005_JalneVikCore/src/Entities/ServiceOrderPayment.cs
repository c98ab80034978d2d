using System;
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

/// <summary>
/// Money taken on (Deposit) or given back on (Refund) a service order.
/// </summary>
public class ServiceOrderPayment
{
    public int Id { get; set; }
    public int ServiceOrderId { get; set; }
    public ServiceOrderPaymentKind Kind { get; set; }
    public decimal Amount { get; set; }
    public DateTime Date { get; set; } = DateTime.UtcNow;
    public int? UserId { get; set; }
    public string? UserName { get; set; }
    public string? Note { get; set; }
}
