/*
 * Writes each diagnostic log entry to the database as its own insert.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public class PosDiagnosticService : IPosDiagnosticService
{
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;

    public PosDiagnosticService(IDbContextFactory<JalneVikDbContext> contextFactory)
    {
        _contextFactory = contextFactory;
    }

    public async Task LogAsync(PosDiagnosticLog log)
    {
        // A new context per call keeps concurrent LogAsync calls from sharing one, and it is
        // disposed once the save completes or throws.
        using var context = await _contextFactory.CreateDbContextAsync();
        context.PosDiagnosticLogs.Add(log);
        await context.SaveChangesAsync();
    }
}
