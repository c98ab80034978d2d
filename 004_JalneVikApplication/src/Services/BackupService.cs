/*
 * Creates, inspects, restores and resets the application's SQLite database using ZIP backup
 * containers. BackupDatabaseAsync checkpoints the WAL, snapshots the live database into a temp
 * file with SQLite's online backup API, then zips that snapshot with a business-type marker, the
 * Restored and Signatures folders, the logo and the license file. CheckAndPerformAutoBackupAsync
 * reads folder and interval settings, calls BackupDatabaseAsync once enough days have passed,
 * records the time, writes an audit entry and prunes old auto backups. RestoreDatabaseAsync
 * accepts such a container, but only if its marker matches the active business type, or a raw
 * SQLite file, and overwrites the current database after clearing connection pools and deleting
 * the -wal and -shm files. Failures are mostly caught and logged and become a false or None
 * result.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Interfaces;
using Microsoft.Data.Sqlite;
using Serilog;
using System.IO;
using System.IO.Compression;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Services;

/// <summary>
/// Holds no mutable state of its own; the database location and active business type come from
/// DatabaseWorkspace, and the rest comes from the injected settings, audit and localization
/// services.
/// </summary>
public class BackupService : IBackupService
{
    private readonly IStringLocalizer _localizer;
    private readonly ISettingsService _settingsService;
    private readonly IAuditService _auditService;

    /// <summary>
    /// Name of the marker entry that BackupDatabaseAsync writes and GetBusinessType reads; restore
    /// compares its content with the active business type, so both sides must keep using the same
    /// name.
    /// </summary>
    private const string BusinessTypeEntryName = "business_type.txt";

    public BackupService(ISettingsService settingsService, IAuditService auditService, IStringLocalizer localizer)
    {
        _localizer = localizer;
        _settingsService = settingsService;
        _auditService = auditService;
    }

    /// <summary>
    /// Does nothing unless auto backup is enabled and the stored folder already exists; the folder
    /// is never created here.
    /// </summary>
    public async Task CheckAndPerformAutoBackupAsync()
    {
        try
        {
            var enabled = await _settingsService.GetSettingAsync<bool>(SettingsKeys.AutoBackupEnabled, false);
            if (!enabled) return;

            // Despite its key name, this setting is used as the destination folder for the new
            // backup file.
            var lastBackupPath = await _settingsService.GetSettingAsync(SettingsKeys.LastAutoBackupPath);
            if (string.IsNullOrEmpty(lastBackupPath) || !Directory.Exists(lastBackupPath)) return;

            var autoBackupInterval = await _settingsService.GetSettingAsync<int>(SettingsKeys.AutoBackupInterval, 1);
            // This key stores the time of the last successful auto backup (written below), not a
            // future due date.
            var lastAutoBackupNextDate = await _settingsService.GetSettingAsync(SettingsKeys.LastAutoBackupNextDate);

            DateTime lastDate = DateTime.MinValue;
            if (!string.IsNullOrEmpty(lastAutoBackupNextDate))
            {
                // If parsing fails, TryParse sets lastDate to default(DateTime), which is
                // DateTime.MinValue, so a corrupt value behaves like a missing one and makes a
                // backup due at once.
                DateTime.TryParse(lastAutoBackupNextDate, out lastDate);
            }

            // TotalDays is fractional. With an interval of 3, a last run 2.5 days ago gives 2.5 <
            // 3 and nothing happens; at 3.0 days or more a backup runs. An interval of 0 or less
            // makes every call back up.
            var daysSince = (DateTime.Now - lastDate).TotalDays;
            if (daysSince >= autoBackupInterval)
            {
                Log.Information("Auto backup interval reached.");
                // The timestamp has one-second resolution. Two runs in the same second produce the
                // same name, and BackupDatabaseAsync deletes an existing file at the destination
                // before writing.
                var timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                // The "Auto_" prefix plus "_JalnevikDB_" and the .slbak extension are what the
                // cleanup pattern matches. Any other .slbak file in the folder with "_JalnevikDB_"
                // in its name is counted and may be pruned too.
                var backupFileName = $"Auto_JalnevikDB_{timestamp}.slbak";
                var backupPath = Path.Combine(lastBackupPath, backupFileName);

                if (await BackupDatabaseAsync(backupPath))
                {
                    // The time is stored only after a successful backup, so a failed attempt is
                    // retried on the next call. The "o" round-trip format parses back cleanly
                    // above.
                    await _settingsService.SetSettingAsync(SettingsKeys.LastAutoBackupNextDate, DateTime.Now.ToString("o"));

                    // Log Audit
                    Log.Information("Backup successful: {Path}", backupPath);
                    // The audit detail uses a localized format with a single {0} placeholder,
                    // filled with the bare file name rather than the full path.
                    await _auditService.LogAsync(
                        AuditActionType.AutoBackupCreated,
                        AuditAreaConstants.SYSTEM,
                        "Automatic backup created",
                        string.Format(_localizer.Get("LogAutoBackupCreated", "SQL Backup saved at: {0}"), backupFileName),
                        null,
                        null,
                        null
                    );

                    // Cleanup Old Auto Backups
                    await CleanupOldAutoBackupsAsync(lastBackupPath);
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are swallowed, so callers cannot tell a failed auto backup from one that was
            // not due.
            Log.Error(ex, "Auto backup failed.");
        }
    }

    /// <summary>
    /// Keeps the newest maxBackups files by creation time and deletes the rest. With 10 matching
    /// files and a maximum of 7, indices 7, 8 and 9 (the three oldest) are deleted.
    /// </summary>
    private async Task CleanupOldAutoBackupsAsync(string backupFolder)
    {
        try
        {
            var dirInfo = new DirectoryInfo(backupFolder);
            // Sorting newest first means the files to keep are at the front of the list and the
            // deletion loop can start at index maxBackups.
            var backupFiles = dirInfo.GetFiles("*_JalnevikDB_*.slbak")
                                    .Where(f => f.Extension == ".slbak" || f.Extension == ".db")
                                    .OrderByDescending(f => f.CreationTime)
                                    .ToList();

            var maxBackups = await _settingsService.GetSettingAsync<int>(SettingsKeys.MaxAutoBackupFiles, 7);

            if (backupFiles.Count > maxBackups)
            {
                // Delete oldest
                for (int i = maxBackups; i < backupFiles.Count; i++)
                {
                    // The lambda captures the loop variable i. Awaiting each delete before the
                    // loop advances makes sure it still sees the intended index.
                    await Task.Run(() => backupFiles[i].Delete());
                    Log.Information("Deleted old backup: {File}", backupFiles[i].Name);
                }
            }
        }
        catch (Exception ex)
        {
            // Only a warning is logged: the new backup has already been written, and pruning can
            // be retried on the next auto backup.
            Log.Warning(ex, "Failed to cleanup old backups.");
        }
    }

    /// <summary>
    /// Performs a safe, hot backup of the database and associated files (Logos, Signatures) into a single ZIP container.
    /// </summary>
    public async Task<bool> BackupDatabaseAsync(string destinationPath)
    {
        // Returns true only when the database file existed and the ZIP container was fully
        // written. A missing database or any uncaught exception gives false, and the catch below
        // removes a partially written destination.
        Log.Information("Starting database backup to: {Path}", destinationPath);

        // Temporary backup file for SQLite
        var tempBackupFile = Path.Combine(Path.GetTempPath(), $"jalnevik_backup_{Guid.NewGuid()}.db");

        // The temp snapshot has a GUID-based name, so concurrent backups do not collide. The
        // finally block deletes it on every exit path.
        try
        {
            // 1. Checkpoint WAL (Merge WAL file into main DB) to ensure consistency
            var localAppData = Path.Combine(AppFolders.LocalApplicationData, AppFolders.AppFolderName);
            // Backs up whichever database DatabaseWorkspace currently points to, so the result
            // depends on the active workspace.
            var originalDbPath = DatabaseWorkspace.DatabasePath;
            // Restored and Signatures are archived with paths relative to localAppData, so their
            // entries keep the folder name as a prefix.
            var restoredDir = Path.Combine(localAppData, "Restored");
            var signaturesPath = Path.Combine(localAppData, "Signatures");

            // The logo lives under a separate branding tree, not the app folder, and is archived
            // at the root as logo.png.
            var appData = Path.Combine(AppFolders.LocalApplicationData, AppFolders.Branding, AppFolders.Logos);
            var logosPath = Path.Combine(appData, "logo.png");

            if (File.Exists(originalDbPath))
            {
                try
                {
                    Log.Information("Executing WAL Checkpoint: {Path}", originalDbPath);
                    // TRUNCATE checkpoints the WAL into the main file and resets the WAL to zero
                    // length, so the main file holds recent commits. A failure here is not fatal.
                    using (var connection = new SqliteConnection($"Data Source={originalDbPath}"))
                    {
                        connection.Open();
                        using (var cmd = connection.CreateCommand())
                        {
                            cmd.CommandText = "PRAGMA wal_checkpoint(TRUNCATE);";
                            cmd.ExecuteNonQuery();
                            Log.Information("WAL Checkpoint executed.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "WAL checkpoint failed, proceeding with fallback copy.");
                }

                Log.Information("Creating container hot backup (DB + Files) from {DbPath} to {TempPath}...", originalDbPath, tempBackupFile);

                try
                {
                    // Use SQLite Online Backup API
                    using (var source = new SqliteConnection($"Data Source={originalDbPath};Pooling=False"))
                    {
                        await source.OpenAsync();
                        using (var destination = new SqliteConnection($"Data Source={tempBackupFile};Pooling=False"))
                        {
                            await destination.OpenAsync();
                            // The online backup API copies the whole source database into the
                            // destination as a consistent snapshot while the source may still be
                            // open elsewhere.
                            source.BackupDatabase(destination);
                            Log.Information("Hot backup creation completed.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "Hot backup failed, falling back to file copy. This might be inconsistent.");
                    // The fallback copies only the main file. Commits still in the WAL are
                    // included only if the checkpoint above succeeded. If this copy throws, the
                    // outer catch returns false.
                    File.Copy(originalDbPath, tempBackupFile, true);
                }

                // 3. Create ZIP container
                if (File.Exists(destinationPath))
                {
                    Log.Information("Destination exists, deleting: {Path}", destinationPath);
                    // ZipFile.Open in Create mode refuses to open an existing file, so an existing
                    // destination must be removed first. If the backup then fails, the earlier
                    // file at this path is already gone.
                    File.Delete(destinationPath);
                }

                // Run ZIP creation off the UI thread to keep the app fully responsive
                await Task.Run(() =>
                {
                    Log.Information("Creating ZIP archive at {Path}...", destinationPath);
                    // Disposing the archive writes its central directory. Success is reported only
                    // after this using block and the Task.Run complete.
                    using (var archive = ZipFile.Open(destinationPath, ZipArchiveMode.Create))
                    {
                        Log.Information("Adding database to ZIP as {Entry}");
                        // This entry name is exactly what RestoreDatabaseAsync looks for. A
                        // container without it is rejected on restore.
                        archive.CreateEntryFromFile(tempBackupFile, "jalnevik_restored.db");
                        
                        // Add Business Type Marker
                        using (var writer = new StreamWriter(archive.CreateEntry(BusinessTypeEntryName).Open()))
                        {
                            // Writes the enum name as plain text. GetBusinessType parses it back
                            // without regard to case.
                            writer.Write(DatabaseWorkspace.Active.ToString());
                        }

                        if (Directory.Exists(restoredDir))
                        {
                            try
                            {
                                // Each folder has its own try/catch, so a failure here is logged
                                // and the archive continues. Files added before the failure stay
                                // in the archive.
                                var restoredFiles = Directory.GetFiles(restoredDir, "*.*", SearchOption.AllDirectories);
                                Log.Information("Adding {Count} Restored files to ZIP.", restoredFiles.Length);
                                foreach (var file in restoredFiles)
                                {
                                    // On Windows the relative path uses backslashes, and the entry
                                    // name is stored as given. This is why restore accepts both
                                    // separators for signature entries.
                                    var relativePath = Path.GetRelativePath(localAppData, file);
                                    archive.CreateEntryFromFile(file, relativePath);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Warning(ex, "Failed to enumerate/archive restored files.");
                            }
                        }

                        // Add Signatures (Folder) for all businesses
                        if (Directory.Exists(signaturesPath))
                        {
                            try
                            {
                                var signatureFiles = Directory.GetFiles(signaturesPath, "*.*", SearchOption.AllDirectories);
                                Log.Information("Adding {Count} signature files to ZIP.", signatureFiles.Length);
                                foreach (var file in signatureFiles)
                                {
                                    var relativePath = Path.GetRelativePath(localAppData, file);
                                    archive.CreateEntryFromFile(file, relativePath);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Warning(ex, "Failed to enumerate/archive signatures.");
                            }
                        }

                        // Add Logo (File)
                        if (File.Exists(logosPath))
                        {
                            try
                            {
                                Log.Information("Adding business logo to ZIP.");
                                // Restore looks for the logo under exactly this root entry name.
                                archive.CreateEntryFromFile(logosPath, "logo.png");
                            }
                            catch (Exception ex)
                            {
                                Log.Warning(ex, "Failed to add logo file to ZIP. Skipping.");
                            }
                        }

                        // Add License
                        var licensePath = Path.Combine(localAppData, JalneVikConstants.LicenseFileName);
                        // The license is archived under its bare file name and restored into
                        // localAppData under the same name.
                        if (File.Exists(licensePath))
                        {
                            try
                            {
                                Log.Information("Adding active license to ZIP.");
                                archive.CreateEntryFromFile(licensePath, JalneVikConstants.LicenseFileName);
                            }
                            catch (Exception ex)
                            {
                                Log.Warning(ex, "Failed to add license file to ZIP. Skipping.");
                            }
                        }
                    }
                });

                Log.Information("Backup container created successfully: {Path}", destinationPath);
                return true;
            }
            else
            {
                // No destination file is created in this branch. The finally block still runs but
                // finds no temp file.
                Log.Error("No database found have at: {Path}. Nothing to backup.", originalDbPath);
                return false;
            }
        }
        catch (Exception ex)
        {
            // Reached for failures not handled by an inner catch, such as a failed fallback copy
            // or a failed ZIP open or database entry.
            Log.Error(ex, "Backup failed for: {Path}", destinationPath);
            try
            {
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                    Log.Information("Deleted incomplete backup: {Path}", destinationPath);
                }
            }
            catch (Exception deleteEx)
            {
                Log.Warning(deleteEx, "Failed to delete incomplete backup: {Path}", destinationPath);
            }
            return false;
        }
        finally
        {
            // Always clean up the temp file
            try
            {
                // Runs after both returns and the catch, so the temp snapshot is removed whether
                // or not the backup succeeded. A failed delete only logs a warning.
                if (File.Exists(tempBackupFile))
                {
                    File.Delete(tempBackupFile);
                    Log.Information("Cleaned up temp backup file: {Path}", tempBackupFile);
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Failed to cleanup temp backup file: {Path}", tempBackupFile);
            }
        }
    }
    /// <summary>
    /// Runs synchronously and returns a completed task. Any error, such as a missing file or a
    /// non-ZIP file, gives None, the same result as a container without a marker.
    /// </summary>
    public Task<BusinessType> GetBackupBusinessTypeAsync(string sourcePath)
    {
        // Can be offloaded to background thread by the caller
        try
        {
            using (var archive = ZipFile.OpenRead(sourcePath))
            {
                return Task.FromResult(GetBusinessType(archive));
            }
        }
        catch
        {
            return Task.FromResult(BusinessType.None);
        }
    }

    /// <summary>
    /// Trim removes surrounding whitespace and newlines before parsing. Enum.IsDefined rejects
    /// numeric text: "42" parses to a BusinessType value, but if 42 is not a defined member the
    /// result is None.
    /// </summary>
    private static BusinessType GetBusinessType(ZipArchive archive)
    {
        var entry = archive.GetEntry(BusinessTypeEntryName);
        if (entry == null) return BusinessType.None; // Default

        using (var stream = entry.Open())
        using (var reader = new StreamReader(stream))
        {
            var content = reader.ReadToEnd().Trim();
            if (Enum.TryParse<BusinessType>(content, true, out var type) && Enum.IsDefined(typeof(BusinessType), type))
            {
                return type;
            }
            return BusinessType.None;
        }
    }

    /// <summary>
    /// The format is chosen from the file's leading bytes, not its extension. ZIP containers are
    /// tried first, then raw SQLite files. Anything else returns false without touching the current
    /// database.
    /// </summary>
    public async Task<bool> RestoreDatabaseAsync(string sourcePath)
    {
        Log.Information("Restoring database from: {Path}", sourcePath);
        var localAppData = Path.Combine(AppFolders.LocalApplicationData, AppFolders.AppFolderName);
        var currentDbPath = DatabaseWorkspace.DatabasePath;
        
        var appData = Path.Combine(AppFolders.LocalApplicationData, AppFolders.Branding, AppFolders.Logos);
        var logosTarget = Path.Combine(appData, "logo.png");

        try
        {
            if (!File.Exists(sourcePath))
            {
                Log.Error("Backup file not found: {Path}", sourcePath);
                return false;
            }

            Log.Information("Attempting to read backup at: {Path}", sourcePath);
            
            bool isZip = false;
            try 
            {
                using var fs = File.OpenRead(sourcePath);
                // ZIP files start with the bytes "PK". Files shorter than two bytes, or that
                // cannot be read, leave isZip false and go on to the SQLite header check.
                if (fs.Length >= 2)
                {
                    var signature = new byte[2];
                    fs.ReadExactly(signature, 0, 2);
                    if (signature[0] == 'P' && signature[1] == 'K')
                    {
                        isZip = true;
                    }
                }
                Log.Information("File signature check complete. IsZip: {IsZip}", isZip);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Failed to read file signature.");
            }

            if (isZip)
            {
                Log.Information("Detected ZIP container backup (NEW FORMAT).");
                using (var archive = ZipFile.OpenRead(sourcePath))
                {
                    // A container without the database entry is rejected before any file is
                    // changed.
                    var entry = archive.GetEntry("jalnevik_restored.db");
                    if (entry != null)
                    {
                        var restoredBusinessType = GetBusinessType(archive);
                        var currentBusinessType = DatabaseWorkspace.Active;

                        // Containers without a marker read as None, so they restore only when the
                        // active business type is also None.
                        if (restoredBusinessType != currentBusinessType)
                        {
                            Log.Error("Restore Mismatch: Backup type {BackupType} does not match current app type {AppType}", restoredBusinessType, currentBusinessType);
                            return false;
                        }

                        Log.Information("Business Type match confirmed: {Type}");
                        // Clearing the pools closes idle pooled connections, so their file handles
                        // do not block deleting or overwriting the database below.
                        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
                        await Task.Run(() =>
                        {
                            // Removes the old database's write-ahead log and shared-memory files,
                            // so the restored file does not open next to sidecars from the
                            // previous database.
                            if (File.Exists(currentDbPath + "-wal"))
                            {
                                Log.Information("Deleting existing WAL file.");
                                File.Delete(currentDbPath + "-wal");
                            }
                            if (File.Exists(currentDbPath + "-shm"))
                            {
                                Log.Information("Deleting existing SHM file.");
                                File.Delete(currentDbPath + "-shm");
                            }

                            Log.Information("Extracting database to: {Target}", currentDbPath);
                            // The database is replaced first. If a later logo, license or
                            // signature extraction throws, the database stays replaced while the
                            // method returns false from the outer catch.
                            entry.ExtractToFile(currentDbPath, true);

                            // Extract logo
                            var logoEntry = archive.GetEntry("logo.png");
                            if (logoEntry != null)
                            {
                                Log.Information("Extracting Restored files to: {Target}", logosTarget);
                                Directory.CreateDirectory(appData);
                                logoEntry.ExtractToFile(logosTarget, true);
                            }

                            // 1.7 Extract License (New Format)
                            var licenseEntry = archive.GetEntry(JalneVikConstants.LicenseFileName);
                            if (licenseEntry != null)
                            {
                                var licenseTarget = Path.Combine(localAppData, JalneVikConstants.LicenseFileName);
                                Log.Information("Extracting license to: {Target}", licenseTarget);
                                Directory.CreateDirectory(localAppData);
                                licenseEntry.ExtractToFile(licenseTarget, true);
                            }

                            // 2. Extract Signature Assets (New Format - All Businesses)
                            Log.Information("Extracting signatures to: {Target}");

                            // Only signature entries are extracted by this loop; other entries are
                            // handled above or ignored.
                            foreach (var sigEntry in archive.Entries)
                            {
                                // Accepts both casings and both separators, matching names written
                                // by backup on Windows as well as names using forward slashes.
                                if (sigEntry.FullName.StartsWith("Signatures/") || 
                                    sigEntry.FullName.StartsWith("Signatures\\") ||
                                    sigEntry.FullName.StartsWith("signatures/") ||
                                    sigEntry.FullName.StartsWith("signatures\\"))
                                {
                                    // signaturesRoot is built from the entry's own first ten
                                    // characters, so it keeps the entry's casing. An entry such as
                                    // "Signatures/../x.db" resolves to localAppData\x.db, which
                                    // does not start with localAppData\Signatures plus a
                                    // separator, so it is skipped.
                                    var targetPath = Path.GetFullPath(Path.Combine(localAppData, sigEntry.FullName));
                                    var signaturesRoot = Path.GetFullPath(Path.Combine(localAppData, sigEntry.FullName.Substring(0, "Signatures".Length)));
                                    if (!targetPath.StartsWith(signaturesRoot + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                                    {
                                        Log.Warning("Skipping signature entry outside target folder: {Entry}", sigEntry.FullName);
                                        continue;
                                    }
                                    var targetDir = Path.GetDirectoryName(targetPath);
                                    // Directory entries still get their folder created. Their Name
                                    // is empty, so the check below extracts only file entries.
                                    if (targetDir != null) Directory.CreateDirectory(targetDir);
                                    
                                    if (!string.IsNullOrEmpty(sigEntry.Name))
                                    {
                                        sigEntry.ExtractToFile(targetPath, true);
                                    }
                                }
                            }
                        });
                    }
                    else
                    {
                        Log.Error("Zip does not contain 'jalnevik_restored.db'.");
                        return false;
                    }
                }
                // Reached only after the database entry was extracted; the using block has already
                // disposed the archive.
                Log.Information("Backup container restored successfully.");
                return true;
            }
            else
            {
                // Check for SQLite Header "SQLite format 3\0"
                Log.Information("Checking for SQLite header...");
                bool isSqlite = false;
                try
                {
                    using var fs = File.OpenRead(sourcePath);
                    // A SQLite database begins with the 16-byte header "SQLite format 3" followed
                    // by a NUL byte. Only the first 15 bytes are compared as text.
                    if (fs.Length >= 16)
                    {
                        var header = new byte[16];
                        fs.ReadExactly(header, 0, 16);
                        // Check "SQLite format 3"
                        if (System.Text.Encoding.UTF8.GetString(header, 0, 15) == "SQLite format 3")
                        {
                            isSqlite = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                     Log.Warning(ex, "Failed to read SQLite header.");
                }

                // A raw file has no marker, so no business-type comparison is made, and only the
                // database file is replaced: no logo, license or signatures.
                if (isSqlite) 
                {
                    Log.Information("Detected RAW SQLite backup (Legacy Support).");
                    Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
                    await Task.Run(() =>
                    {
                        if (File.Exists(currentDbPath + "-wal"))
                        {
                            Log.Information("Deleting existing WAL file.");
                            File.Delete(currentDbPath + "-wal");
                        }
                        if (File.Exists(currentDbPath + "-shm"))
                        {
                            Log.Information("Deleting existing SHM file.");
                            File.Delete(currentDbPath + "-shm");
                        }
                        Log.Information("Copying raw database from {Source} to {Target}", sourcePath, currentDbPath);
                        // Overwrites the current database file. The WAL and SHM files were removed
                        // first, so the copied file stands alone.
                        File.Copy(sourcePath, currentDbPath, true);
                    });
                    Log.Information("Raw database copied successfully.");
                    return true;
                }
                else
                {
                    // The current database is left untouched in this branch.
                    Log.Error("File is neither a valid Backup Container nor a Raw SQLite database: {Path}");
                    return false;
                }
            }
        }
        catch (Exception ex)
        {
            // Files replaced before the exception, such as the database or logo, are not rolled
            // back.
            Log.Error(ex, "Restore failed from: {Path}", sourcePath);
            return false;
        }
    }

    /// <summary>
    /// Deletes the active database and its sidecar files, then forgets the workspace choice.
    /// Returns true whether or not a database file existed.
    /// </summary>
    public async Task<bool> ResetDatabaseAsync()
    {
        Log.Information("Resetting database (Clearing Restored Folder)...");
        
        try
        {
            var currentDbPath = DatabaseWorkspace.DatabasePath;

            Log.Information("Clearing database connection pools.");
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            
            if (File.Exists(currentDbPath))
            {
                await Task.Run(() =>
                {
                    Log.Information("Deleting database file: {Path}", currentDbPath);
                    // The main file is deleted before its WAL and SHM files. Sidecar files are
                    // only looked at in this branch, when the main file existed.
                    File.Delete(currentDbPath);
                    if (File.Exists(currentDbPath + "-wal"))
                    {
                        Log.Information("Deleting WAL file.");
                        File.Delete(currentDbPath + "-wal");
                    }
                    if (File.Exists(currentDbPath + "-shm"))
                    {
                        Log.Information("Deleting SHM file.");
                        File.Delete(currentDbPath + "-shm");
                    }
                });

                // Clear selection
                DatabaseWorkspace.ForgetChoice();
                Log.Information("Database restore state reverted successfully.");
                return true;
            }
            else
            {
                // The choice is forgotten on both branches, so an absent database still counts as
                // reset.
                DatabaseWorkspace.ForgetChoice();
                Log.Information("No database file existed. State cleared.");
                return true; // Already reset
            }
        }
        catch (Exception ex)
        {
            // If a delete throws, ForgetChoice is not reached and the workspace choice stays as it
            // was.
            Log.Error(ex, "Reset failed.");
            return false;
        }
    }
}
