/*
 * User account entity with a password hash, JSON-encoded permission and preference strings, and
 * navigation collections. HasPassword is not mapped to the database and can be set explicitly.
 * Without an explicit value, it is derived from the hash. The two Localized properties reach the
 * desktop app's localization service through reflection and fall back to plain text when it cannot
 * be loaded.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace JalneVik.Core.Entities;

public class User
{
    /// <summary>
    /// Null means "derive from the hash". A non-null value is an explicit override.
    /// </summary>
    private bool? _hasPassword;
    private string _passwordHash = string.Empty;

    public int Id { get; set; }

    [JsonIgnore]
    public string PasswordHash
    {
        get => _passwordHash;
        set
        {
            // A null assignment is stored as empty, so HasPassword then reports false.
            _passwordHash = value ?? string.Empty;
            // Clears any explicit HasPassword value, so it is derived again from the new hash.
            _hasPassword = null;
        }
    }

    /// <summary>
    /// PasswordHash is excluded from JSON while this flag is included, so serialized users show
    /// whether a password exists without carrying the hash.
    /// </summary>
    [NotMapped]
    public bool HasPassword
    {
        get => _hasPassword ?? !string.IsNullOrEmpty(_passwordHash);
        set => _hasPassword = value;
    }

    public string FullName { get; set; } = string.Empty;
    public string? Phone { get; set; }
    public string? JobTitle { get; set; }
    public string Permissions { get; set; } = "{}";
    public bool IsAdmin { get; set; } = false;
    public string Preferences { get; set; } = "{}";
    public bool IsActive { get; set; } = true;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? LastLoginAt { get; set; }

    public string LocalizedJobTitle
    {
        get
        {
            // Resolved by name at run time. When the desktop assembly or its services are
            // unavailable, these lookups yield null instead of failing.
            var appType = Type.GetType("JalneVik.Desktop.App, JalneVik.Desktop");
            var services = appType?.GetProperty("Services")?.GetValue(null) as IServiceProvider;
            var locType = Type.GetType("JalneVik.Desktop.Services.ILocalizationService, JalneVik.Desktop");
            
            // If the interface type cannot be loaded, the stored title wins. Only user 1 with no
            // title gets the English fallback.
            if (locType is null) return JobTitle ?? (Id == 1 ? "System administrator" : string.Empty);

            var locService = services?.GetService(locType);
            var getRaw = locService?.GetType().GetMethod("Get", [typeof(string)]);
            // Returns the key itself when the service, its Get method or the result is missing.
            string Get(string key) => (string?)getRaw?.Invoke(locService, [key]) ?? key;

            // User 1 always gets the localized administrator title, whatever JobTitle holds.
            if (Id == 1)
                return Get("FirstRun_Legacy_251");

            if (!string.IsNullOrWhiteSpace(JobTitle))
            {
                var title = JobTitle.Trim().ToLowerInvariant();
                // The comparison happens after trimming and lower-casing, so " Admin " becomes
                // "admin" and also maps to the localized title.
                if (title == "system administrator" || title == "administrateur du système" ||
                    title == "admin" || title == "system manager")
                    return Get("FirstRun_Legacy_251");
                    
                return JobTitle;
            }

            return string.Empty;
        }
    }

    public string LocalizedLastLogin
    {
        get
        {
            if (!LastLoginAt.HasValue)
            {
                var appType = Type.GetType("JalneVik.Desktop.App, JalneVik.Desktop");
                var services = appType?.GetProperty("Services")?.GetValue(null) as IServiceProvider;
                var locType = Type.GetType("JalneVik.Desktop.Services.ILocalizationService, JalneVik.Desktop");
                
                if (locType is null) return "Never logged in";

                var locService = services?.GetService(locType);
                var getRaw = locService?.GetType().GetMethod("Get", [typeof(string)]);
                return (string?)getRaw?.Invoke(locService, ["User_NeverLoggedIn"]) ?? "Never logged in";
            }
            
            // ToLocalTime treats an Unspecified kind as UTC. The "/" in the format is the current
            // culture's date separator.
            return LastLoginAt.Value.ToLocalTime().ToString("yyyy/MM/dd HH:mm");
        }
    }

    public ICollection<Invoice> Invoices { get; set; } = new List<Invoice>();
    public ICollection<CashDrawerSession> CashDrawerSessions { get; set; } = new List<CashDrawerSession>();
    public ICollection<StockMovement> StockMovements { get; set; } = new List<StockMovement>();
}
