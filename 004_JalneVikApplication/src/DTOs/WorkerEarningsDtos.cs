namespace JalneVik.Application.DTOs;

/// <summary>
/// A worker's orders, sales and commission over a period, with what was paid and what is owed.
/// </summary>
public class WorkerEarningsDto
{
    public int WorkerId { get; set; }
    public string WorkerName { get; set; } = string.Empty;
    public bool IsActive { get; set; }
    public int Orders { get; set; }
    public decimal Sales { get; set; }
    public decimal CommissionEarned { get; set; }
    public decimal PaidInPeriod { get; set; }
    public decimal Balance { get; set; }
}

/// <summary>
/// One service line that earned a worker commission.
/// </summary>
public class WorkerEarningLineDto
{
    public int OrderId { get; set; }
    public string OrderNumber { get; set; } = string.Empty;
    public DateTime Date { get; set; }
    public string Name { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
    public decimal LineTotal { get; set; }
    public decimal Commission { get; set; }
}

/// <summary>
/// One payment made to a worker.
/// </summary>
public class WorkerPayoutDto
{
    public DateTime Date { get; set; }
    public decimal Amount { get; set; }
    public string? UserName { get; set; }
    public string? Note { get; set; }
}
