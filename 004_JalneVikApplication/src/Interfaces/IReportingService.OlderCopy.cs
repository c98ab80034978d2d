/*
 * Declares asynchronous reporting queries returning DTOs: dashboard statistics, sales rows,
 * analytics, product price history and customer behaviour trends, most of them bounded by a start
 * and end date.
 */
using JalneVik.Application.DTOs;

namespace JalneVik.Application.Interfaces;

public interface IReportingService
{
    Task<DashboardDto> GetDashboardStatsAsync();
    Task<List<JalneVik.Application.DTOs.SalesReportDto>> GetSalesByDateRangeAsync(DateTime start, DateTime end, bool includeDeleted = false);
    Task<AnalyticsDataDto> GetAnalyticsDataAsync(DateTime start, DateTime end);
    Task<List<PricePointDto>> GetProductPriceHistoryAsync(int productId, int? unitId, DateTime start, DateTime end);
    Task<List<SalesTrendPointDto>> GetCustomerBehaviorAsync(int customerId, DateTime start, DateTime end);
}
