/*
 * Maps one POST at /api/pos-diagnostics that takes a PosDiagnosticLog from the body, awaits
 * IPosDiagnosticService.LogAsync and then returns an empty 200.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

internal static class PosDiagnosticEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/pos-diagnostics");

        group.MapPost("/", async (PosDiagnosticLog log) =>
        {
            var service = appServices.GetRequiredService<IPosDiagnosticService>();
            await service.LogAsync(log);
            return Results.Ok();
        });
    }
}
