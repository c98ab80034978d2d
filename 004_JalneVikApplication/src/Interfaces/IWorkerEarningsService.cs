using JalneVik.Application.DTOs;

namespace JalneVik.Application.Interfaces;

/// <summary>
/// Reporting over worker earnings — who earned what, the period's lines per worker, and payouts.
/// </summary>
public interface IWorkerEarningsService
{
    Task<List<WorkerEarningsDto>> GetEarningsAsync(DateTime from, DateTime to);
    Task<List<WorkerEarningLineDto>> GetLinesAsync(int workerId, DateTime from, DateTime to);
    Task<List<WorkerPayoutDto>> GetPayoutsAsync(int workerId, DateTime from, DateTime to);
    /// <summary>
    /// amount is required; the note and the paying user are optional.
    /// </summary>
    Task PayAsync(int workerId, decimal amount, string? note = null, int? userId = null,
        string? userName = null);
}
