/*
 * Backs up, restores and resets the application's local SQLite data under the user's
 * application-data folders. A backup checkpoints the write-ahead log and copies the live database
 * into a temporary file. It then zips that copy together with the images and branding folders and
 * two JSON settings files into one archive, and tries to remove the temporary copy whatever the
 * outcome. Restore reads the first bytes of the source to choose between that archive layout and a
 * bare SQLite file, releases pooled connections, removes stale -shm and -wal files and overwrites
 * the data in place. The automatic path reads AutoBackup_* settings and calls the same backup
 * routine; on success it records the time, writes an audit entry and prunes older archives.
 */
using Microsoft.Data.Sqlite;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Interfaces;
using JalneVik.Core.Enums;
using Serilog;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace JalneVik.Application.Services
{
    /// <summary>
    /// Holds no mutable state of its own; each backup, restore and reset call rebuilds its paths
    /// from the per-user LocalApplicationData and ApplicationData folders, so separate instances
    /// act on the same files.
    /// </summary>
    public class BackupService : IBackupService
    {
        /// <summary>
        /// Used only to fetch the format string for the audit entry written after a successful
        /// automatic backup; that text is always requested in the "en" culture.
        /// </summary>
        private readonly IStringLocalizer _localizer;
        /// <summary>
        /// Source of the AutoBackup_Enabled, _Path, _Interval, _LastDate and _Retention settings,
        /// and the store that the time of the last successful automatic run is written back to.
        /// </summary>
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Receives one entry per successful automatic backup; within this class, manual backups,
        /// restores and resets write no audit entry.
        /// </summary>
        private readonly IAuditService _auditService;

        public BackupService(ISettingsService settingsService, IAuditService auditService, IStringLocalizer localizer)
        {
            _localizer = localizer;
            _settingsService = settingsService;
            _auditService = auditService;
        }

        /// <summary>
        /// Meant to be called repeatedly; it only does work when enabled, when the target folder
        /// exists and when the interval has elapsed. Any exception is logged and swallowed, so the
        /// caller never sees a failure.
        /// </summary>
        public async Task CheckAndPerformAutoBackupAsync()
        {
            try
            {
                var enabled = await _settingsService.GetSettingAsync("AutoBackup_Enabled", false);
                if (!enabled) return;

                var path = await _settingsService.GetSettingAsync("AutoBackup_Path");
                // A missing or unreachable folder skips the run without a log entry, and the last
                // date stays unchanged, so the next call tries again.
                if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) return;

                var intervalDays = await _settingsService.GetSettingAsync("AutoBackup_Interval", 1);
                var lastDateStr = await _settingsService.GetSettingAsync("AutoBackup_LastDate");
                
                // A missing or unparseable date leaves MinValue, because TryParse also sets its
                // output to MinValue on failure, so the elapsed span is huge and a backup runs at
                // once.
                DateTime lastDate = DateTime.MinValue;
                if (!string.IsNullOrEmpty(lastDateStr))
                {
                    DateTime.TryParse(lastDateStr, out lastDate);
                }

                // Compares fractional days against the interval. With an interval of 1, a last run
                // 23 hours ago gives about 0.96 and is skipped, while 25 hours gives about 1.04
                // and runs. A stored date in the future gives a negative span and suppresses
                // backups until that time has passed.
                if ((DateTime.Now - lastDate).TotalDays >= intervalDays)
                {
                    Serilog.Log.Information("[AUTO-BACKUP] Starting automated backup...");
                    // The timestamp is only precise to the minute, so two runs within the same
                    // minute target the same path and the second replaces the first, because
                    // BackupDatabaseAsync deletes an existing destination before writing.
                    var fileName = $"AutoBackup_{DateTime.Now:yyyyMMdd_HHmm}.slbak";
                    var destination = Path.Combine(path, fileName);
                    
                    // A false result leaves the last date untouched, so a failed backup is retried
                    // on the next call rather than after a full interval.
                    if (await BackupDatabaseAsync(destination))
                    {
                        // Stored in the round-trip "O" format, which the TryParse call above reads
                        // back.
                        await _settingsService.SetSettingAsync("AutoBackup_LastDate", DateTime.Now.ToString("O"));
                        Serilog.Log.Information("[AUTO-BACKUP] Automated backup completed: {Path}", destination);
                        
                        // Log to DB
                        await _auditService.LogAsync(AuditActionType.SettingsChanged, "Database", "AutoBackup", string.Format(_localizer.Get("Backup_Legacy_147", "en"), fileName));
                        
                        // Clean up old backups
                        await CleanupOldBackupsAsync(path);
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "[AUTO-BACKUP] Failed to perform automated backup");
            }
        }

        /// <summary>
        /// Keeps the newest matching files, ordered by creation time, and deletes the rest.
        /// Failures only log a warning, so the backup that has just succeeded still counts as
        /// successful.
        /// </summary>
        private async Task CleanupOldBackupsAsync(string path)
        {
            try
            {
                var directoryInfo = new DirectoryInfo(path);
                // The pattern requires the AutoBackup_ prefix and the filter then keeps only
                // .slbak and .db files, so manually named backups and other files in the same
                // folder are never pruned.
                var files = directoryInfo.GetFiles("AutoBackup_*.*")
                                         .Where(f => f.Extension == ".slbak" || f.Extension == ".db")
                                         .OrderByDescending(f => f.CreationTime)
                                         .ToList();

                var retention = await _settingsService.GetSettingAsync("AutoBackup_Retention", 7);

                // Example: ten matching files with a retention of 7 keep indices 0 to 6, the seven
                // newest, and delete indices 7, 8 and 9. A retention of 0 deletes every match,
                // including the archive just written.
                if (files.Count > retention)
                {
                    for (int i = retention; i < files.Count; i++)
                    {
                        // Each delete is awaited before the loop advances, so the captured index
                        // still refers to the same file when the log line reads it. One failing
                        // delete ends the loop through the catch and leaves the remaining old
                        // files for a later run.
                        await Task.Run(() => files[i].Delete());
                        Serilog.Log.Information("[AUTO-BACKUP] Deleted old backup: {Name}", files[i].Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning(ex, "[AUTO-BACKUP] Failed to cleanup old backups");
            }
        }

        /// <summary>
        /// Returns true only when the database file exists and the archive was fully written. False
        /// covers both a missing database and any exception; in the exception case a partly written
        /// destination is removed.
        /// </summary>
        public async Task<bool> BackupDatabaseAsync(string destinationPath)
        {
            Log.Information("Backup: Starting manual database backup process to destination: {Path}", destinationPath);
            // A fresh GUID per call keeps concurrent or leftover temporary copies from colliding;
            // the finally block deletes this file whatever the outcome.
            string tempDbPath = Path.Combine(Path.GetTempPath(), $"jalnevik_backup_{Guid.NewGuid()}.db");
            try
            {
                var appDataLocal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JalneVik");
                var dbPath = Path.Combine(appDataLocal, "jalnevik.db");
                var imagesPath = Path.Combine(appDataLocal, "images");
                var brandingPath = Path.Combine(appDataLocal, "branding");
                
                var appDataRoaming = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "JalneVik");
                var shortcutsPath = Path.Combine(appDataRoaming, "shortcuts.json");

                // When the database is absent nothing is written, and any existing file at the
                // destination is left as it was.
                if (File.Exists(dbPath))
                {
                    // 1. Checkpoint WAL to consolidate changes into the main database file
                    try
                    {
                        Log.Information("Backup: Forcing WAL checkpoint on {DbPath}", dbPath);
                        using (var checkpointConnection = new SqliteConnection($"Data Source={dbPath}"))
                        {
                            checkpointConnection.Open();
                            using (var checkpointCmd = checkpointConnection.CreateCommand())
                            {
                                // TRUNCATE moves committed pages from the -wal file into the main
                                // file and empties the log, so both the online copy below and the
                                // raw file-copy fallback see the latest committed data. A failure,
                                // for example a busy lock, only logs a warning.
                                checkpointCmd.CommandText = "PRAGMA wal_checkpoint(TRUNCATE);";
                                checkpointCmd.ExecuteNonQuery();
                                Log.Information("Backup: WAL checkpoint completed successfully");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, "Backup: Could not checkpoint WAL before backup. Proceeding with backup anyway.");
                    }

                    // 2. Perform a clean, consistent online backup of the SQLite database using BackupDatabase API
                    Log.Information("Backup: Performing SQLite online database copy from {Source} to {Temp}", dbPath, tempDbPath);
                    try
                    {
                        // Pooling is off on both connections so that disposing them really closes
                        // the file handles; a pooled handle on the temporary file could otherwise
                        // block its deletion in the finally block.
                        using (var sourceConnection = new SqliteConnection($"Data Source={dbPath};Pooling=False;"))
                        {
                            await sourceConnection.OpenAsync();
                            using (var destinationConnection = new SqliteConnection($"Data Source={tempDbPath};Pooling=False;"))
                            {
                                await destinationConnection.OpenAsync();
                                // Uses SQLite's online backup API, which copies the database page
                                // by page into the empty temporary file and produces a consistent
                                // image.
                                sourceConnection.BackupDatabase(destinationConnection);
                                Log.Information("Backup: SQLite online database copy completed successfully");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, "Backup: SQLite online backup failed. Falling back to direct file copy.");
                        // The fallback copies the raw file and overwrites any partial temporary
                        // file left by the failed online copy; if this copy also throws, the outer
                        // catch returns false.
                        File.Copy(dbPath, tempDbPath, true);
                    }

                    // 3. Delete target file if it exists (to prevent ERROR_ALREADY_EXISTS when opening ZipFile in Create mode)
                    if (File.Exists(destinationPath))
                    {
                        Log.Information("Backup: Deleting existing file at destination path {DestinationPath}", destinationPath);
                        // Once this runs, an earlier archive at the same path is gone, even if the
                        // rest of the backup then fails.
                        File.Delete(destinationPath);
                    }

                    // 4. Package into a ZIP archive using ZipFile.Open
                    await Task.Run(() =>
                    {
                        Log.Information("Backup: Opening/Creating ZIP archive at {DestinationPath}", destinationPath);
                        // Runs on a thread-pool thread because ZipFile and the file reads are
                        // synchronous. The archive is finished when the using block disposes it,
                        // and an exception there reaches the outer catch, which deletes the
                        // partial file.
                        using (var archive = System.IO.Compression.ZipFile.Open(destinationPath, System.IO.Compression.ZipArchiveMode.Create))
                        {
                            Log.Information("Backup: Packaging jalnevik.db from temp path");
                            // The entry is always named jalnevik.db, the name RestoreDatabaseAsync
                            // looks up, so the GUID-based temporary name never appears in the
                            // archive.
                            archive.CreateEntryFromFile(tempDbPath, "jalnevik.db");

                            if (Directory.Exists(imagesPath))
                            {
                                try
                                {
                                    var imageFiles = Directory.GetFiles(imagesPath, "*.*", SearchOption.AllDirectories);
                                    Log.Information("Backup: Packaging {Count} product images", imageFiles.Length);
                                    foreach (var file in imageFiles)
                                    {
                                        // Entry names are made relative to the local data folder
                                        // and use the platform's separator, so they keep the
                                        // images or branding prefix that restore uses to route
                                        // them back; restore accepts both slash styles for that
                                        // reason.
                                        var relativePath = Path.GetRelativePath(appDataLocal, file);
                                        archive.CreateEntryFromFile(file, relativePath);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure on one image ends this folder's loop, but entries
                                    // already added stay in the archive and the backup still
                                    // reports success.
                                    Log.Warning(ex, "Backup: Failed to archive some product images. Continuing backup.");
                                }
                            }

                            if (Directory.Exists(brandingPath))
                            {
                                try
                                {
                                    var brandingFiles = Directory.GetFiles(brandingPath, "*.*", SearchOption.AllDirectories);
                                    Log.Information("Backup: Packaging {Count} branding files", brandingFiles.Length);
                                    foreach (var file in brandingFiles)
                                    {
                                        var relativePath = Path.GetRelativePath(appDataLocal, file);
                                        archive.CreateEntryFromFile(file, relativePath);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.Warning(ex, "Backup: Failed to archive some branding assets. Continuing backup.");
                                }
                            }

                            if (File.Exists(shortcutsPath))
                            {
                                try
                                {
                                    Log.Information("Backup: Packaging shortcuts.json");
                                    // Read from the roaming folder but stored at the archive root;
                                    // restore writes it back under the roaming folder.
                                    archive.CreateEntryFromFile(shortcutsPath, "shortcuts.json");
                                }
                                catch (Exception ex)
                                {
                                    Log.Warning(ex, "Backup: Failed to archive shortcuts.json. Continuing backup.");
                                }
                            }
                            
                            // Unlike shortcuts.json, this file lives in the local data folder, and
                            // it is stored at the archive root.
                            var startupPath = Path.Combine(appDataLocal, "startup.json");
                            if (File.Exists(startupPath))
                            {
                                try
                                {
                                    Log.Information("Backup: Packaging startup.json");
                                    archive.CreateEntryFromFile(startupPath, "startup.json");
                                }
                                catch (Exception ex)
                                {
                                    Log.Warning(ex, "Backup: Failed to archive startup.json. Continuing backup.");
                                }
                            }
                        }
                    });

                    Log.Information("Backup: Manual database backup completed successfully to {Path}", destinationPath);
                    return true;
                }
                Log.Error("Backup: Source database file not found at {DbPath}", dbPath);
                return false;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Backup: Critical failure during manual database backup to {Path}", destinationPath);
                
                // Cleanup incomplete/failed backup file
                try
                {
                    // Removes the partly written archive so a failed run leaves no truncated file
                    // behind; a failure to delete is only logged and the result stays false.
                    if (File.Exists(destinationPath))
                    {
                        File.Delete(destinationPath);
                        Log.Information("Backup: Deleted incomplete/failed backup file at {Path}", destinationPath);
                    }
                }
                catch (Exception cleanupEx)
                {
                    Log.Warning(cleanupEx, "Backup: Failed to clean up incomplete backup file at {Path}", destinationPath);
                }
                
                return false;
            }
            finally
            {
                // Cleanup temporary database copy securely
                try
                {
                    // Runs after either return and after the catch. The existence check covers the
                    // missing-database path, where no temporary file was ever created.
                    if (File.Exists(tempDbPath))
                    {
                        File.Delete(tempDbPath);
                        Log.Information("Backup: Cleaned up temporary database file {Temp}", tempDbPath);
                    }
                }
                catch (Exception cleanupEx)
                {
                    Log.Warning(cleanupEx, "Backup: Failed to clean up temporary database file {Temp}", tempDbPath);
                }
            }
        }

        /// <summary>
        /// Chooses between a unified archive and a bare SQLite file from the source's leading
        /// bytes, then overwrites the live data in place. Returns true only when that finished; a
        /// missing source, an unknown format, an archive without jalnevik.db or any exception gives
        /// false.
        /// </summary>
        public async Task<bool> RestoreDatabaseAsync(string sourcePath)
        {
            Log.Information("Restore: Starting restore database process from source: {Path}", sourcePath);
            try
            {
                var appDataLocal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JalneVik");
                var dbPath = Path.Combine(appDataLocal, "jalnevik.db");

                var appDataRoaming = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "JalneVik");
                var shortcutsPath = Path.Combine(appDataRoaming, "shortcuts.json");

                if (File.Exists(sourcePath))
                {
                    bool isZip = false;
                    try
                    {
                        using (var fs = File.OpenRead(sourcePath))
                        {
                            // Files shorter than two bytes stay non-ZIP and then fail the 16-byte
                            // SQLite check below, so they are rejected.
                            if (fs.Length >= 2)
                            {
                                var header = new byte[2];
                                fs.ReadExactly(header, 0, 2);
                                // Every ZIP local file header starts with these two bytes, so any
                                // ZIP archive, whatever its extension, takes the unified path.
                                if (header[0] == 0x50 && header[1] == 0x4B) // "PK"
                                {
                                    isZip = true;
                                }
                            }
                        }
                        Log.Information("Restore: Checked source header bytes. IsZipArchive={IsZip}", isZip);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, "Restore: Failed to inspect source file magic bytes. Defaulting to legacy DB restore.");
                    }

                    if (isZip)
                    {
                        Log.Information("Restore: Processing unified backup (.slbak) ZIP archive...");
                        
                        ZipArchiveEntry dbEntry;
                        // The archive stays open across the awaited Task.Run below, because the
                        // entries are read from it during extraction.
                        using (var archive = System.IO.Compression.ZipFile.OpenRead(sourcePath))
                        {
                            dbEntry = archive.GetEntry("jalnevik.db");
                            // Checking for the database entry before anything is deleted means an
                            // archive without it leaves the current data untouched.
                            if (dbEntry == null)
                            {
                                Log.Error("Restore: ZIP archive does not contain the required database file 'jalnevik.db'. Aborting restore.");
                                return false;
                            }
                            
                            Log.Information("Restore: ZIP file verified successfully. Releasing connection pools...");
                            // Releases pooled connections that could still hold the database file
                            // open, so the extraction below can overwrite it.
                            SqliteConnection.ClearAllPools();

                            await Task.Run(() =>
                            {
                                // The -shm and -wal files belong to the database being replaced;
                                // if they were left in place, SQLite could apply the old log's
                                // pages to the restored file on its next open.
                                if (File.Exists(dbPath + "-shm"))
                                {
                                    Log.Information("Restore: Deleting old SHM file");
                                    File.Delete(dbPath + "-shm");
                                }
                                if (File.Exists(dbPath + "-wal"))
                                {
                                    Log.Information("Restore: Deleting old WAL file");
                                    File.Delete(dbPath + "-wal");
                                }

                                Log.Information("Restore: Extracting jalnevik.db from archive to {Dest}", dbPath);
                                // Overwrites the live database. The shortcuts file, the startup
                                // file and the assets are written only when the archive contains
                                // them, so their absence keeps the existing local copies.
                                dbEntry.ExtractToFile(dbPath, true);

                                var shortcutsEntry = archive.GetEntry("shortcuts.json");
                                if (shortcutsEntry != null)
                                {
                                    Log.Information("Restore: Extracting shortcuts.json from archive to {Dest}", shortcutsPath);
                                    Directory.CreateDirectory(appDataRoaming);
                                    shortcutsEntry.ExtractToFile(shortcutsPath, true);
                                }
                                
                                var startupEntry = archive.GetEntry("startup.json");
                                if (startupEntry != null)
                                {
                                    var startupPath = Path.Combine(appDataLocal, "startup.json");
                                    Log.Information("Restore: Extracting startup.json from archive to {Dest}", startupPath);
                                    Directory.CreateDirectory(appDataLocal);
                                    startupEntry.ExtractToFile(startupPath, true);
                                }

                                Log.Information("Restore: Extracting asset folders (images and branding)");
                                // The root is normalized and given a trailing separator, so the
                                // prefix test below cannot accept a sibling folder whose name
                                // merely starts with the same text.
                                var extractionRoot = Path.GetFullPath(appDataLocal);
                                if (!extractionRoot.EndsWith(Path.DirectorySeparatorChar))
                                {
                                    extractionRoot += Path.DirectorySeparatorChar;
                                }
                                foreach (var entry in archive.Entries)
                                {
                                    // Only entries under images or branding are handled here; the
                                    // database and both JSON files were extracted above, and any
                                    // other entries are ignored.
                                    if (entry.FullName.StartsWith("images/") || entry.FullName.StartsWith("images\\") ||
                                        entry.FullName.StartsWith("branding/") || entry.FullName.StartsWith("branding\\"))
                                    {
                                        var destinationPath = Path.GetFullPath(Path.Combine(appDataLocal, entry.FullName));
                                        // An entry such as images/../../other.txt resolves outside
                                        // the data folder after GetFullPath, fails this prefix
                                        // test and is skipped instead of written.
                                        if (!destinationPath.StartsWith(extractionRoot, StringComparison.Ordinal))
                                        {
                                            Log.Warning("Restore: Skipping archive entry outside the data folder: {Entry}", entry.FullName);
                                            continue;
                                        }
                                        var destDir = Path.GetDirectoryName(destinationPath);
                                        if (destDir != null)
                                        {
                                            Directory.CreateDirectory(destDir);
                                        }

                                        // An entry with an empty Name is a folder entry ending in
                                        // a separator, so only its directory is created. Existing
                                        // files at the same path are overwritten, and local files
                                        // missing from the archive are kept.
                                        if (!string.IsNullOrEmpty(entry.Name))
                                        {
                                            entry.ExtractToFile(destinationPath, true);
                                        }
                                    }
                                }
                            });
                        }

                        Log.Information("Restore: Unified database restore completed successfully.");
                        return true;
                    }
                    else
                    {
                        Log.Information("Restore: Processing legacy database backup (.db)...");
                        bool isSQLite = false;
                        try
                        {
                            using (var fs = File.OpenRead(sourcePath))
                            {
                                if (fs.Length >= 16)
                                {
                                    var header = new byte[16];
                                    fs.ReadExactly(header, 0, 16);
                                    // The first 16 bytes of a SQLite 3 file are the text "SQLite
                                    // format 3" followed by a NUL byte; only the 15 text bytes are
                                    // compared.
                                    string headerText = System.Text.Encoding.UTF8.GetString(header, 0, 15);
                                    if (headerText == "SQLite format 3")
                                    {
                                        isSQLite = true;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Warning(ex, "Restore: Failed to verify SQLite database file header.");
                        }

                        // Anything that is neither ZIP nor SQLite is rejected before pools are
                        // cleared or files deleted, so the current data stays intact.
                        if (!isSQLite)
                        {
                            Log.Error("Restore: Source file is not a valid SQLite database or ZIP archive. Aborting restore to prevent corruption.");
                            return false;
                        }

                        Log.Information("Restore: Valid SQLite database verified. Releasing connection pools...");
                        SqliteConnection.ClearAllPools();

                        await Task.Run(() =>
                        {
                            if (File.Exists(dbPath + "-shm"))
                            {
                                Log.Information("Restore: Deleting old SHM file");
                                File.Delete(dbPath + "-shm");
                            }
                            if (File.Exists(dbPath + "-wal"))
                            {
                                Log.Information("Restore: Deleting old WAL file");
                                File.Delete(dbPath + "-wal");
                            }
                            Log.Information("Restore: Copying legacy database file from {Src} to {Dest}", sourcePath, dbPath);
                            // Only the database is replaced in this branch; images, branding and
                            // the two JSON files are left as they are.
                            File.Copy(sourcePath, dbPath, true);
                        });

                        Log.Information("Restore: Legacy database restore completed successfully.");
                        return true;
                    }
                }
                Log.Error("Restore: Source file not found at {Path}", sourcePath);
                return false;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Restore: Critical failure during restore from {Path}", sourcePath);
                return false;
            }
        }
        /// <summary>
        /// Deletes the live database and its -shm and -wal companions. Returns true both after
        /// deleting and when no database existed, and false only when an exception is thrown, for
        /// example when a file is still in use.
        /// </summary>
        public async Task<bool> ResetDatabaseAsync()
        {
            Log.Information("DatabaseReset: Starting database reset process.");
            try
            {
                var appDataLocal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JalneVik");
                var dbPath = Path.Combine(appDataLocal, "jalnevik.db");

                Log.Information("DatabaseReset: Releasing SQLite connection pools...");
                SqliteConnection.ClearAllPools();

                // The companion files are only checked inside this branch, so when the main file
                // is already missing, any leftover -shm or -wal file is kept.
                if (File.Exists(dbPath))
                {
                    await Task.Run(() =>
                    {
                        Log.Information("DatabaseReset: Deleting main database file {DbPath}", dbPath);
                        // The main file is deleted first; if that throws, the companions stay in
                        // place and the method returns false.
                        File.Delete(dbPath);
                        if (File.Exists(dbPath + "-shm"))
                        {
                            Log.Information("DatabaseReset: Deleting SHM file");
                            File.Delete(dbPath + "-shm");
                        }
                        if (File.Exists(dbPath + "-wal"))
                        {
                            Log.Information("DatabaseReset: Deleting WAL file");
                            File.Delete(dbPath + "-wal");
                        }
                    });
                    Log.Information("DatabaseReset: Database reset completed successfully.");
                    return true;
                }

                Log.Information("DatabaseReset: No database file found to delete. Database is already reset.");
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "DatabaseReset: Critical failure. Database reset failed.");
                return false;
            }
        }
    }
}
