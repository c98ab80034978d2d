/*
 * Exposes one GET route at /api/service-report that binds from and to from the query string and
 * returns the report service's result.
 */
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

internal static class ServiceReportEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/service-report");

        group.MapGet("/", async (DateTime from, DateTime to) =>
            Results.Ok(await appServices.GetRequiredService<IServiceReportService>().GetReportAsync(from, to)));
    }
}
