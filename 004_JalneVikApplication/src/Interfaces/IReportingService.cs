/*
 * Declares reporting queries: dashboard figures, sales over a date range or query, analytics, sold
 * products, variant sales, customer accounts, and per-customer and per-product trends.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalneVik.Application.DTOs;

namespace JalneVik.Application.Interfaces
{
    public interface IReportingService
    {
        Task<DashboardDto> GetDashboardStatsAsync();
        /// <summary>
        /// The range methods each take a start and end DateTime; includeDeleted defaults to false.
        /// </summary>
        Task<List<SalesReportDto>> GetSalesByDateRangeAsync(DateTime start, DateTime end, bool includeDeleted = false);
        Task<SalesListPage> QuerySalesAsync(SalesListQuery query);
        Task<AnalyticsDataDto> GetAnalyticsDataAsync(DateTime start, DateTime end);
        Task<List<SoldProductDto>> GetSoldProductsAsync(DateTime start, DateTime end);
        Task<List<VariantSalesLineDto>> GetVariantSalesAsync(DateTime start, DateTime end);
        Task<CustomerAccountsReportDto> GetCustomerAccountsAsync(DateTime start, DateTime end);
        
        Task<decimal> GetCustomerExpectedProfitAsync(int customerId);
        /// <summary>
        /// unitId is nullable, so price history may be requested without naming a unit.
        /// </summary>
        Task<List<PricePointDto>> GetProductPriceHistoryAsync(int productId, int? unitId, DateTime start, DateTime end);
        Task<List<SalesTrendPointDto>> GetCustomerBehaviorAsync(int customerId, DateTime start, DateTime end);
    }
}
