/*
 * Saves each diagnostic log entry at once, each call in its own context. That context is disposed
 * asynchronously after saving, so calls share no tracked state and each entry is committed
 * independently.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Application.Interfaces;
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
        await using var context = await _contextFactory.CreateDbContextAsync();
        context.PosDiagnosticLogs.Add(log);
        await context.SaveChangesAsync();
    }
}
