/*
 * Runs DatabaseUpgrade.MigrateAsync on a database file made by FreshDatabase. A fresh file matches
 * the model and runs again without leaving a lock file. A guard file held by another handle makes
 * it give up as Busy once the wait passes.
 */
using JalneVik.Core.Constants;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Tests.Infrastructure;

[Collection(DataFolderCollection.Name)]
public class DatabaseUpgradeTests
{
    [Fact]
    public async Task MigrateAsync_creates_a_fresh_database_that_matches_the_model_and_reopens_it()
    {
        var factory = await FreshDatabase.CreateAsync();

        await using var context = await factory.CreateDbContextAsync();
        // The connection's DataSource is the database file path, which must exist on disk after
        // migration.
        Assert.True(File.Exists(context.Database.GetDbConnection().DataSource));
        // No model changes and no pending migrations means the migrations create exactly the
        // current model.
        Assert.False(context.Database.HasPendingModelChanges());
        Assert.Empty(await context.Database.GetPendingMigrationsAsync());

        // A second start finds the file and runs the era check and backup step on it.
        await DatabaseUpgrade.MigrateAsync(context);
        // After the second run, no file ending in .update-lock is left in the database folder.
        Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(DatabaseWorkspace.DatabasePath)!, "*.update-lock"));
    }

    [Fact]
    public async Task MigrateAsync_waits_for_a_held_guard_and_then_reports_busy()
    {
        var factory = await FreshDatabase.CreateAsync();
        await using var context = await factory.CreateDbContextAsync();
        // The guard sits beside the database file: its full path plus GuardSuffix.
        var guardPath = Path.GetFullPath(context.Database.GetDbConnection().DataSource) + DatabaseUpgrade.GuardSuffix;

        // Opening the guard with FileShare.None holds it for the whole block, so MigrateAsync
        // cannot take it within its 300 ms wait.
        using (new FileStream(guardPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
        {
            var error = await Assert.ThrowsAsync<DatabaseUpdateException>(
                () => DatabaseUpgrade.MigrateAsync(context, TimeSpan.FromMilliseconds(300)));
            Assert.Equal(DatabaseUpdateFailure.Busy, error.Failure);
        }
    }
}
