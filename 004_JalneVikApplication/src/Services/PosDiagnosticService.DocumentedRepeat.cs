/*
 * Writes each diagnostic log entry through a new short-lived context created for every call, so
 * logging doesn't share change tracking with any other context instance.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

/// <summary>Persists diagnostic events using its own DbContext.</summary>
public class PosDiagnosticService : IPosDiagnosticService
{
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;

    public PosDiagnosticService(IDbContextFactory<JalneVikDbContext> contextFactory)
    {
        _contextFactory = contextFactory;
    }

    public async Task LogAsync(PosDiagnosticLog log)
    {
        // The using declaration disposes the context when the method exits, whether
        // SaveChangesAsync completes or throws.
        using var ctx = await _contextFactory.CreateDbContextAsync();
        ctx.PosDiagnosticLogs.Add(log);
        await ctx.SaveChangesAsync();
    }
}
