using System;
using System.IO;
using System.Text.Json;
using JalneVik.Core.Enums;

namespace JalneVik.Core.Constants;

/// <summary>
/// Resolves which per-business database file should be used.
///
/// - Each business type gets its OWN database file.
/// - The currently active business type is stored in a tiny config file read
///   SYNCHRONOUSLY and cached for the whole process lifetime.
/// </summary>
public static class DatabaseWorkspace
{
    /// <summary>
    /// Filled once per process. Later config writes never refresh it, so a new choice takes effect
    /// at the next launch.
    /// </summary>
    private static BusinessType? _active;
    private static readonly object SyncRoot = new();

    /// <summary>Folder that holds the databases and the config file.</summary>
    public static string AppDataFolder =>
        Environment.GetEnvironmentVariable(AppPaths.DataFolderEnv) is { Length: > 0 } over
            ? over
            : Path.Combine(AppFolders.LocalApplicationData, AppPaths.DataFolderName);

    private static string ConfigPath => Path.Combine(AppDataFolder, AppPaths.ConfigFileName);

    private sealed class Config
    {
        public string BusinessType { get; set; } = string.Empty;
        /// <summary>
        /// Set by ForgetChoice. The stored type still drives Active, but HasExplicitChoice reports
        /// false.
        /// </summary>
        public bool AskAgain { get; set; }
    }

    /// <summary>
    /// The active business type, read synchronously and cached for the whole
    /// process lifetime. Defaults to Supermarket when nothing is configured.
    /// </summary>
    public static BusinessType Active
    {
        get
        {
            // The lock makes concurrent first reads share a single disk read and one cached value.
            lock (SyncRoot)
            {
                return _active ??= ReadActiveFromDisk();
            }
        }
    }

    /// <summary>True when the user already finished the workspace wizard. False for first launch or after Settings requests reconfiguration.</summary>
    public static bool HasExplicitChoice
    {
        get
        {
            try
            {
                // Reads the file on every call, unlike Active, so it sees writes made in this
                // process.
                if (!File.Exists(ConfigPath)) return false;
                var config = JsonSerializer.Deserialize<Config>(File.ReadAllText(ConfigPath));
                // IsDefined is needed because TryParse also accepts numbers: "99" parses but names
                // no business type.
                return config is not null
                    && !config.AskAgain
                    && Enum.TryParse(config.BusinessType, true, out BusinessType parsed)
                    && Enum.IsDefined(parsed);
            }
            catch
            {
                // An unreadable or malformed config counts as no choice.
                return false;
            }
        }
    }

    /// <summary>The database file of the active business type.</summary>
    public static string DatabasePath => DatabasePathFor(Active);

    /// <summary>Database file name for a given business type.</summary>
    public static string DatabaseFileName(BusinessType type) => type switch
    {
        BusinessType.Restaurant => AppPaths.RestaurantDatabaseFile,
        BusinessType.Clothing => AppPaths.ClothingDatabaseFile,
        BusinessType.Services => AppPaths.ServicesDatabaseFile,
        _ => AppPaths.SupermarketDatabaseFile,
    };

    /// <summary>Full database file path for a given business type.</summary>
    public static string DatabasePathFor(BusinessType type) =>
        Path.Combine(AppDataFolder, DatabaseFileName(type));

    /// <summary>
    /// Records the business type to use starting from the NEXT launch.
    /// No data is copied.
    /// </summary>
    public static void SetActiveForNextStart(BusinessType type)
    {
        Directory.CreateDirectory(AppDataFolder);
        // Overwrites the whole file with AskAgain false, ending any pending re-ask. Active in this
        // process is unchanged.
        File.WriteAllText(ConfigPath, JsonSerializer.Serialize(new Config { BusinessType = type.ToString() }));
    }

    /// <summary>
    /// Requests the wizard again without changing the persisted workspace.
    /// </summary>
    public static void ForgetChoice()
    {
        // Failures are swallowed, so the caller gets no sign the request was not saved.
        try
        {
            Directory.CreateDirectory(AppDataFolder);
            // Keeps the business type equal to Active and only sets AskAgain.
            File.WriteAllText(ConfigPath, JsonSerializer.Serialize(new Config
            {
                BusinessType = Active.ToString(),
                AskAgain = true,
            }));
        }
        catch
        {
        }
    }

    // ── internals ──────────────────────────────────────────────────────────

    private static BusinessType ReadActiveFromDisk()
    {
        try
        {
            if (File.Exists(ConfigPath))
            {
                var config = JsonSerializer.Deserialize<Config>(File.ReadAllText(ConfigPath));
                // AskAgain is ignored here, so a pending re-ask still opens the stored type's
                // database.
                if (config is not null
                    && Enum.TryParse(config.BusinessType, true, out BusinessType parsed)
                    && Enum.IsDefined(parsed))
                    return parsed;
            }
        }
        catch
        {
        }
        // A missing, unreadable or unrecognised config falls back to Supermarket.
        return BusinessType.Supermarket;
    }
}
