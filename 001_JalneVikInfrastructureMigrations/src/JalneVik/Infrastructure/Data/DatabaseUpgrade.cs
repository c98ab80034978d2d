using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Infrastructure.Data;

/// <summary>
/// Brings the database up to the current schema at startup.
///
/// Updates never compete with themselves: the whole update runs while a guard
/// file beside the database is held, so a second process waits for the first
/// instead of applying its own set. Before any pending migration is applied,
/// the database file is copied so an update that goes wrong leaves the old one
/// for a restore.
/// </summary>
public static partial class DatabaseUpgrade
{
    /// <summary>How long to wait for another update to release the guard when no wait is given.</summary>
    private static readonly TimeSpan StaleGuardAfter = TimeSpan.FromMinutes(2);

    /// <summary>How many pre-update copies to keep; the oldest are removed first.</summary>
    public const int BackupsKept = 3;

    /// <summary>
    /// Suffix of the guard file, beside the database, that the update is run under.
    /// </summary>
    public const string GuardSuffix = ".update-lock";

    private const string BackupInfix = ".before-update-";

    public static async Task MigrateAsync(
        JalneVikDbContext context, TimeSpan? waitForOtherUpdate = null)
    {
        // The update runs as one piece - backup, era check and migrations - and
        // whatever goes wrong inside is one "could not update" failure.
        try
        {
            var dbPath = context.Database.GetDbConnection().DataSource;
            if (string.IsNullOrEmpty(dbPath) || dbPath == ":memory:")
            {
                // Nothing to copy and no other process to wait on - apply directly.
                await context.Database.MigrateAsync();
                return;
            }
            // Made absolute so the guard and the copies sit beside the real file, whatever the
            // working directory.
            dbPath = Path.GetFullPath(dbPath);
            // The install root can have been empty until this point - a fresh one.
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath)!);

            var guardPath = dbPath + GuardSuffix;

            // Held until this method returns, so the backup and the migrations both run under the
            // guard.
            await using var updateLock = await AcquireGuard(guardPath, waitForOtherUpdate ?? StaleGuardAfter);

            // A copy without an update is noise; built once a migration has a change to protect.
            if (File.Exists(dbPath))
            {
                await CheckEraAsync(context);
                await BackupAsync(context, dbPath);
            }

            await context.Database.MigrateAsync();
        }
        catch (DatabaseUpdateException)
        {
            // Already classified, so it is passed on as is instead of being wrapped as a plain
            // Failed.
            throw;
        }
        catch (Exception x)
        {
            throw new DatabaseUpdateException(DatabaseUpdateFailure.Failed, "The database could not be updated.", x);
        }
    }

    /// <summary>
    /// Whether an <see cref="IOException"/> is the guard already held: a sharing
    /// violation (32) or a lock violation (33). Anything else is some other trouble
    /// with the file.
    /// </summary>
    private static bool IsLockConflict(IOException e)
    {
        // The low 16 bits of HResult hold the Win32 error code, so 0x80070020 gives 0x20, which is
        // 32.
        var code = e.HResult & 0xFFFF;
        // On Linux the held lock shows as EWOULDBLOCK (11) instead.
        return code is 32 or 33 || (OperatingSystem.IsLinux() && code == 11);
    }

    private static async Task CheckEraAsync(JalneVikDbContext context)
    {
        // With no rows recorded there is nothing to check.
        if (await context.Database.SqlQueryRaw<int>(
                $"SELECT COUNT(1) AS Value FROM {ObsoleteDatabaseMigration.Table}").SingleAsync() == 0)
            return;

        if (await context.Database.ExecuteSqlRawAsync(
                $"DELETE FROM {ObsoleteDatabaseMigration.Table} WHERE {ObsoleteDatabaseMigration.MigrationIdColumn} = '{ObsoleteDatabaseMigration.MigrationId}'") > 0)
            Serilog.Log.Warning(
                "Database marked incompatible with this version - restarting it empty, with the previous file kept as a backup");
    }

    /// <summary>
    /// Copies the database file to a sibling, named after the last applied
    /// migration, whenever there are migrations pending - so an update that goes
    /// wrong leaves the old one for a restore.
    ///
    /// Built with the SQLite backup API rather than a byte copy, written under a
    /// temporary name and renamed once complete. Earlier copies made at the same
    /// migration are then removed, and only the newest copies are kept.
    /// </summary>
    private static async Task BackupAsync(JalneVikDbContext context, string dbPath)
    {
        // With nothing applied yet there is no earlier state to protect.
        var applied = (await context.Database.GetAppliedMigrationsAsync()).ToList();
        if (applied.Count == 0)
            return;

        if (!(await context.Database.GetPendingMigrationsAsync()).Any())
            return;

        var ext = Path.GetFileName(dbPath) + BackupInfix;
        // For app.db this gives "app.db.before-update-" plus the last applied migration id and
        // "_". Copies made at the same migration share this prefix.
        var backupPrefix = ext + applied[applied.Count - 1] + "_";
        var backupPath = Path.Combine(Path.GetDirectoryName(dbPath)!,
            $"{backupPrefix}{DateTime.Now:yyyy-MM-dd_HHmmss}.db");
        var temp = backupPath + ".tmp";
        // Leaves out the copy just made, so clearing older copies at the same migration cannot
        // remove it.
        var previous = new Func<string, bool>(p =>
            p != backupPath && Path.GetFileName(p).StartsWith(backupPrefix, StringComparison.Ordinal));

        try
        {
            // Pooling is off so both files are closed on dispose; otherwise the temporary copy
            // could still be held open when it is renamed.
            using (var source = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = dbPath, Pooling = false
            }.ToString()))
            using (var destination = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = temp, Pooling = false
            }.ToString()))
            {
                source.Open();
                destination.Open();
                source.BackupDatabase(destination);
            }
            // The final name appears only once the copy is complete, so a file with it is never
            // partial.
            File.Move(temp, backupPath);
        }
        catch
        {
            // A partial copy is removed, and the original error still propagates.
            TryDelete(temp);
            throw;
        }

        Serilog.Log.Information("Database backed up to {Path} before updating", backupPath);

        foreach (var old in Directory.GetFiles(Path.GetDirectoryName(dbPath)!, ext + "*")
                     .Where(previous))
            TryDelete(old);

        // The new backup is already safe - a failure here must not call it failed.
        foreach (var old in Directory.GetFiles(Path.GetDirectoryName(dbPath)!, ext + "*")
                     .OrderByDescending(File.GetLastWriteTimeUtc)
                     .Skip(BackupsKept))
            TryDelete(old);
    }

    /// <summary>
    /// Failures are only logged, so cleanup never fails the update.
    /// </summary>
    private static void TryDelete(string path)
    {
        try { File.Delete(path); }
        catch (Exception e) { Serilog.Log.Warning(e, "Could not remove {Path}", path); }
    }
}
