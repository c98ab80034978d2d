using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Server;

/// <summary>
/// Receives diagnostic logs posted by the POS terminals.
/// Anonymous like the public connect test: the cashier cannot be signed in while the POS cannot
/// reach the server he would sign in to.
/// </summary>
internal static class PosDiagnosticEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/pos-diagnostics");
        group.MapPost("/", async (PosDiagnosticLog log) =>
        {
            await appServices.GetRequiredService<IPosDiagnosticService>().LogAsync(log);
            return Results.Ok();
        });
    }
}
