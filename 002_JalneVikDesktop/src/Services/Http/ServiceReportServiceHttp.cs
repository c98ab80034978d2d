/*
 * Fetches a service report for a date range with one GET and returns an empty ServiceReportDto
 * when the body deserializes to null.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using System.Globalization;
using System.Net.Http.Json;

namespace JalneVik.Desktop.Services.Http;

public class ServiceReportServiceHttp : IServiceReportService
{
    private readonly HttpClient _http;

    public ServiceReportServiceHttp(HttpClient http)
    {
        _http = http;
    }

    public async Task<ServiceReportDto> GetReportAsync(DateTime from, DateTime to)
    {
        // Only the date part is sent, formatted with invariant culture so the query does not
        // depend on the machine's locale; a time of day is dropped.
        var dto = await _http.GetFromJsonAsync<ServiceReportDto>(
            eaa.fkk.dxU() + from.Date.ToString(eaa.fkk.aNd(), CultureInfo.InvariantCulture) +
            eaa.fkk.asO() + to.Date.ToString(eaa.fkk.aNd(), CultureInfo.InvariantCulture), global::A.f.A);
        return dto ?? new ServiceReportDto();
    }
}
