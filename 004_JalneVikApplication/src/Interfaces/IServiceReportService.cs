using JalneVik.Application.DTOs;

namespace JalneVik.Application.Interfaces;

/// <summary>
/// Report over the service-order module for a date range.
/// </summary>
public interface IServiceReportService
{
    /// <summary>
    /// Both ends of the range come from the caller.
    /// </summary>
    Task<ServiceReportDto> GetReportAsync(DateTime from, DateTime to);
}
