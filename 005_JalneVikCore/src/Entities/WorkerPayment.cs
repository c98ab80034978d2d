/*
 * One amount paid to a worker, stamped with the UTC time by default, optionally with the acting
 * user's id and name.
 */
namespace JalneVik.Core.Entities;

public class WorkerPayment
{
    public int Id { get; set; }
    public int WorkerId { get; set; }
    public decimal Amount { get; set; }
    public DateTime Date { get; set; } = DateTime.UtcNow;
    public int? UserId { get; set; }
    public string? UserName { get; set; }
    public string? Note { get; set; }
}
