/*
 * Reads reports from the server over HTTP: each method joins fixed path segments from eaa.fkk with
 * ids and dates, then reads the JSON reply using the shared ServerApiClient.JsonOptions. Every
 * date argument passes through A, so start and end are written the same way in each request. Most
 * methods return an empty object or list when the body is null, but the dashboard and analytics
 * calls use the null-forgiving operator and can return null.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using eaa;

namespace JalneVik.Desktop.Services.Http;

public class ReportingServiceHttp(HttpClient http) : IReportingService
{
    public async Task<DashboardDto> GetDashboardStatsAsync()
        => (await http.GetFromJsonAsync<DashboardDto>(eaa.fkk.dxq(), ServerApiClient.JsonOptions))!;

    public async Task<SalesListPage> QuerySalesAsync(SalesListQuery query)
    {
        HttpResponseMessage r = await http.PostAsJsonAsync(eaa.fkk.dxt(), query, ServerApiClient.JsonOptions);
        await r.EnsureSuccess();
        // The body is read only after the EnsureSuccess check, and a null body becomes an empty
        // page.
        return await r.Content.ReadFromJsonAsync<SalesListPage>(ServerApiClient.JsonOptions) ?? new SalesListPage();
    }

    /// <summary>
    /// includeDeleted is added through bool interpolation, so the query ends in "True" or "False".
    /// </summary>
    public async Task<List<SalesReportDto>> GetSalesByDateRangeAsync(
      DateTime start, DateTime end, bool includeDeleted = false)
        => await http.GetFromJsonAsync<List<SalesReportDto>>(
            $"{eaa.fkk.dxS()}{A(start)}{eaa.fkk.dxO()}{A(end)}{eaa.fkk.dxD()}{includeDeleted}", ServerApiClient.JsonOptions)
            ?? new List<SalesReportDto>();

    public async Task<AnalyticsDataDto> GetAnalyticsDataAsync(DateTime start, DateTime end)
        => (await http.GetFromJsonAsync<AnalyticsDataDto>(
            $"{eaa.fkk.dxn()}{A(start)}{eaa.fkk.dxO()}{A(end)}", ServerApiClient.JsonOptions))!;

    public async Task<CustomerAccountsReportDto> GetCustomerAccountsAsync(
        DateTime start, DateTime end)
        => await http.GetFromJsonAsync<CustomerAccountsReportDto>(
               $"{eaa.fkk.dxo()}{A(start)}{eaa.fkk.dxO()}{A(end)}", ServerApiClient.JsonOptions)
           ?? new CustomerAccountsReportDto();

    /// <summary>
    /// The result is a decimal, which cannot be null, so no fallback applies.
    /// </summary>
    public async Task<decimal> GetCustomerExpectedProfitAsync(int customerId)
        => await http.GetFromJsonAsync<decimal>($"{eaa.fkk.dxQ()}{customerId}", ServerApiClient.JsonOptions);

    public async Task<List<VariantSalesLineDto>> GetVariantSalesAsync(DateTime start, DateTime end)
        => await http.GetFromJsonAsync<List<VariantSalesLineDto>>(
               $"{eaa.fkk.dxT()}{A(start)}{eaa.fkk.dxO()}{A(end)}", ServerApiClient.JsonOptions)
           ?? new List<VariantSalesLineDto>();

    public async Task<List<SoldProductDto>> GetSoldProductsAsync(DateTime start, DateTime end)
        => await http.GetFromJsonAsync<List<SoldProductDto>>(
               $"{eaa.fkk.dxs()}{A(start)}{eaa.fkk.dxO()}{A(end)}", ServerApiClient.JsonOptions)
           ?? new List<SoldProductDto>();

    public async Task<List<PricePointDto>> GetProductPriceHistoryAsync(
        int productId, int? unitId, DateTime start, DateTime end)
    {
        // With unitId 3, the segment from dxR() is followed by "3". Without a unitId, the segment
        // from TH() takes its place, and the rest of the path stays the same.
        string unit = unitId.HasValue ? $"{eaa.fkk.dxR()}{unitId.Value}" : eaa.fkk.TH();
        return await http.GetFromJsonAsync<List<PricePointDto>>(
                   $"{eaa.fkk.dxr()}{productId}{unit}{eaa.fkk.dxp()}{A(start)}{eaa.fkk.dxO()}{A(end)}", ServerApiClient.JsonOptions)
               ?? new List<PricePointDto>();
    }

    public async Task<List<SalesTrendPointDto>> GetCustomerBehaviorAsync(
        int customerId, DateTime start, DateTime end)
        => await http.GetFromJsonAsync<List<SalesTrendPointDto>>(
               $"{eaa.fkk.dxP()}{customerId}{eaa.fkk.dxp()}{A(start)}{eaa.fkk.dxO()}{A(end)}", ServerApiClient.JsonOptions)
           ?? new List<SalesTrendPointDto>();

    /// <summary>
    /// Formats the date with the pattern from eaa.fkk.aSz() in the current culture, then escapes it
    /// so that characters such as ':' or spaces cannot break the query string.
    /// </summary>
    private static string A(DateTime f)
        => Uri.EscapeDataString(
            f.ToString(eaa.fkk.aSz()));
}
