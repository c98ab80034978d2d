using JalneVik.Core.Constants;
using JalneVik.Infrastructure;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Tests.Infrastructure;

/// <summary>
/// Tests that point XDG_DATA_HOME at a folder of their own join this collection, so they never
/// run at the same time and read each other's folder.
/// </summary>
[CollectionDefinition(Name)]
public sealed class DataFolderCollection
{
    public const string Name = "DataFolder";
}

/// <summary>
/// A database file in a data folder of its own (XDG_DATA_HOME under the temp folder), registered
/// and migrated as the program's start does.
/// </summary>
internal static class FreshDatabase
{
    public static async Task<IDbContextFactory<JalneVikDbContext>> CreateAsync()
    {
        var folder = Path.Combine(Path.GetTempPath(), "jalnevik-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        Assert.StartsWith(folder, DatabaseWorkspace.DatabasePath);

        var factory = new ServiceCollection().AddJalneVikInfrastructure().BuildServiceProvider()
            .GetRequiredService<IDbContextFactory<JalneVikDbContext>>();
        await using var context = await factory.CreateDbContextAsync();
        await DatabaseUpgrade.MigrateAsync(context);
        return factory;
    }
}
