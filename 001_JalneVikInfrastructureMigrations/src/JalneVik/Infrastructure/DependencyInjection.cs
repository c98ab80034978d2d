using JalneVik.Core.Constants;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace JalneVik.Infrastructure;

public static class DependencyInjection
{
    /// <summary>
    /// Registers the JalneVikDbContext factory on the SQLite file of the active business type
    /// (DatabaseWorkspace.DatabasePath), so the desktop and the embedded server share one database.
    /// The schema is brought up to date by DatabaseUpgrade.MigrateAsync at start.
    /// </summary>
    public static IServiceCollection AddJalneVikInfrastructure(this IServiceCollection services)
    {
        services.AddDbContextFactory<JalneVikDbContext>(options =>
            options.UseSqlite($"Data Source={DatabaseWorkspace.DatabasePath}"));
        return services;
    }
}
